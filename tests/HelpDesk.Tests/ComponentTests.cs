/*
 * Checks the help desk component against the test database. A component from the factory reads
 * work order statuses through a session. An observer assigned to the component records the hooks
 * fired around a call. An exception from below comes out wrapped, and instance information
 * describes a local instance. Every test disposes the component and any session through using
 * blocks.
 */
using System;
using System.Collections.Generic;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.Component;
using Xunit;

namespace HelpDesk.Tests
{
    public class ComponentTests : TestDatabase
    {
        /// <summary>
        /// Appends "Pre" and "Post" in the order the hooks run, so a test can assert both the count
        /// and the order of hook calls; every other hook keeps the abstract base's behaviour.
        /// </summary>
        private sealed class RecordingObserver : AbstractHelpDeskObserver
        {
            public readonly List<string> Calls = new List<string>();

            public override void PreGetAllWorkOrderStatuses(DBSession session) { Calls.Add("Pre"); }

            public override void PostGetAllWorkOrderStatuses(DBSession session) { Calls.Add("Post"); }
        }

        [Fact]
        public void SignedInCallerReachesTheDatabaseThroughTheFactory()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                WorkOrderStatusCollection statuses = helpDesk.GetAllWorkOrderStatuses(session);
                // Only a lower bound is checked, so any seeded set of two or more statuses passes.
                Assert.True(statuses.Count >= 2);
                Assert.Equal("Open", helpDesk.GetOpenWorkOrderStatus(session).Name);
            }
        }

        [Fact]
        public void ObserverSeesThePreAndPostHooksOfACall()
        {
            RecordingObserver observer = new RecordingObserver();
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                helpDesk.Observer = observer;
                helpDesk.GetAllWorkOrderStatuses(session);
            }
            // The exact sequence proves one pre hook and one post hook ran, with the pre hook
            // first.
            Assert.Equal(new[] { "Pre", "Post" }, observer.Calls);
        }

        [Fact]
        public void AnExceptionFromBelowThatIsNoBaseExceptionComesOutAsHelpDeskException()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            {
                // A null session makes the call fail below the component with an
                // ArgumentNullException, which must arrive as the inner exception of a
                // HelpDeskException.
                HelpDeskException e = Assert.Throws<HelpDeskException>(() => helpDesk.SearchHelpDesk(null, "printer"));
                Assert.IsType<ArgumentNullException>(e.InnerException);
            }
        }

        [Fact]
        public void InstanceInformationDescribesTheLocalInstance()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            {
                InstanceInformation info = helpDesk.GetInstanceInformation();
                Assert.Equal("HelpDesk", info.ComponentName);
                Assert.Equal(ComponentInstanceType.Local.ToString(), info.InstanceType);
                // Contains rather than Equal, so a namespace-qualified implementation class name
                // still matches.
                Assert.Contains("HelpDeskImpl", info.ImplementationClass);
            }
        }
    }
}
