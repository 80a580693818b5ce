using System;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;
using Xunit;

namespace HelpDesk.Tests
{
    public class ComponentTests : TestDatabase
    {
        [Fact]
        public void SignedInCallerReachesTheDatabaseThroughTheFactory()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                WorkOrderStatusCollection statuses = helpDesk.GetAllWorkOrderStatuses(session);
                Assert.True(statuses.Count >= 2);
                Assert.Equal("Open", helpDesk.GetOpenWorkOrderStatus(session).Name);
            }
        }
    }
}
