/*
 * Tests the help desk's catalogue operations for work-order statuses, the three-level type tree
 * and service level agreements. For each catalogue it covers create, lookup by id, name and info,
 * persist of a change, and delete. It also checks status selection by name, the rule that trims an
 * incident's type combination back to what the tree allows, and a security refusal on deleting a
 * type. Each test uses one help desk and one session. Tree and WithTypes build the unsaved type
 * trees and incidents the tests start from.
 */
using System.Linq;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;
using Xunit;

namespace HelpDesk.Tests
{
    public class CatalogueTests : TestDatabase
    {
        [Fact]
        public void StatusesAreCreatedFoundChangedAndDeleted()
        {
            // The type is written in full because, inside the HelpDesk.Tests namespace, the bare
            // name HelpDesk resolves to the namespace.
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                WorkOrderStatus pending = helpDesk.CreateWorkOrderStatus(session,
                    new WorkOrderStatus { Name = "Pending", SystemStatus = WorkOrderSystemStatus.Open, ParentStatusId = 1 });
                // CreateWorkOrderStatus returns the status with a positive id assigned by the
                // save.
                Assert.True(pending.Id > 0);
                Assert.Equal("Pending", helpDesk.GetWorkOrderStatus(session, pending.Id).Name);
                WorkOrderStatusInfo info = helpDesk.GetWorkOrderStatusInfo(session, pending.Id);
                Assert.Equal("Pending", info.Name);
                // Converting the info returns the very object that was created, not an equal copy,
                // within the same help desk and session.
                Assert.Same(pending, helpDesk.Convert(session, info));
                Assert.Contains(helpDesk.GetAllWorkOrderStatuses(session), s => s.Id == pending.Id);
                Assert.Contains(helpDesk.GetAllWorkOrderStatusInfos(session), s => s.Id == pending.Id);
                // Pending has a parent status, so it is not listed among the statuses that can act
                // as parents.
                Assert.DoesNotContain(helpDesk.GetAllWorkOrderStatusParents(session), s => s.Id == pending.Id);
                // The open and closed system statuses are expected to exist before the test adds
                // anything.
                Assert.Equal(WorkOrderSystemStatus.Open, helpDesk.GetOpenWorkOrderStatus(session).SystemStatus);
                Assert.Equal(WorkOrderSystemStatus.Closed, helpDesk.GetClosedWorkOrderStatus(session).SystemStatus);

                pending.Name = "Waiting";
                helpDesk.PersistWorkOrderStatus(session, pending);
                // The lowercase query still finds "Waiting", so the name search ignores case, and
                // the persisted rename is visible.
                Assert.Single(helpDesk.FindWorkOrderStatusByName(session, "waiting"));

                helpDesk.DeleteWorkOrderStatus(session, pending);
                Assert.Empty(helpDesk.FindWorkOrderStatusByName(session, "Waiting"));
            }
        }

        [Fact]
        public void StatusIsSetByItsLocalizedName()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                WorkOrderStatus waiting = helpDesk.CreateWorkOrderStatus(session,
                    new WorkOrderStatus { Name = "Waiting", SystemStatus = WorkOrderSystemStatus.Open });
                Incident incident = new Incident { Summary = "Printer jams" };
                helpDesk.PersistWorkOrder(session, incident);
                incident = helpDesk.GetIncident(session, incident.Id, true);

                // A known status name returns true and sets the status on the incident in memory.
                // The change reaches the store only with the following SaveChanges, which the
                // separate session then confirms.
                Assert.True(helpDesk.TrySetWorkOrderStatusByLocalizedName(session, incident, "Waiting"));
                session.SaveChanges();
                using (DBSession other = Session())
                {
                    Assert.Equal(waiting.Id, helpDesk.GetIncident(other, incident.Id).StatusId);
                }
                // An unknown name returns false instead of throwing.
                Assert.False(helpDesk.TrySetWorkOrderStatusByLocalizedName(session, incident, "No such status"));
            }
        }

        [Fact]
        public void TypeTreeIsCreatedReadChangedAndDeleted()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // One call saves the whole unsaved tree, so all three levels exist afterwards.
                WorkOrderType hardware = helpDesk.CreateWorkOrderType(session, Tree("Hardware", "PC", "Disk"));
                WorkOrderType pc = hardware.Refinements.Single();

                // Lookup by name ignores case and reaches the category level too.
                Assert.Equal("Disk", helpDesk.GetWorkOrderType(session, "disk").Name);
                WorkOrderTypeInfo info = helpDesk.GetWorkOrderTypeInfo(session, pc.Id);
                Assert.Equal("PC", info.Name);
                Assert.Same(pc, helpDesk.Convert(session, info));
                // The complete list counts all three levels, while the calls below return one
                // level each: top-level types, sub-types and categories.
                Assert.Equal(3, helpDesk.GetAllWorkOrderTypes(session).Count);
                Assert.Equal(3, helpDesk.GetAllWorkOrderTypeInfos(session).Count);
                Assert.Equal("Hardware", helpDesk.GetAllTypes(session).Single().Name);
                Assert.Equal("Hardware", helpDesk.GetAllParentWorkOrderTypeInfos(session).Single().Name);
                Assert.Equal("PC", helpDesk.GetAllWorkOrderSubTypeInfos(session).Single().Name);
                Assert.Equal("Disk", helpDesk.GetAllWorkOrderCategoryInfos(session).Single().Name);
                // The sub-type is found under its parent, and the top-level type is found by name
                // with no parent.
                Assert.Single(helpDesk.FindWorkOrderTypesByNameAndParent(session, "PC", hardware));
                Assert.Single(helpDesk.FindWorkOrderTypesByNameAndNullParent(session, "Hardware"));

                pc.Name = "Laptop";
                helpDesk.PersistWorkOrderType(session, pc);
                Assert.Equal("Laptop", helpDesk.GetAllWorkOrderSubTypeInfos(session).Single().Name);

                // Deleting the top-level type removes its refinements as well, leaving no types at
                // all.
                helpDesk.DeleteWorkOrderType(session, hardware);
                Assert.Empty(helpDesk.GetAllWorkOrderTypes(session));
            }
        }

        [Fact]
        public void TypeCombinationDropsSubTypeOrCategoryThatDoesNotBelong()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                helpDesk.CreateWorkOrderType(session, Tree("Hardware", "PC", "Disk"));
                helpDesk.CreateWorkOrderType(session, Tree("Software", "Office", "Excel"));

                // Each of these incidents carries only names; the combination check resolves them
                // against the two trees saved above.
                Incident valid = WithTypes("Hardware", "PC", "Disk");
                Assert.True(helpDesk.IsValidTypeCombination(session, valid));

                Incident wrongSubType = WithTypes("Hardware", "Office", "Excel");
                // A sub-type from the other tree fails the check, and the check clears both the
                // sub-type and the category while keeping the type.
                Assert.False(helpDesk.IsValidTypeCombination(session, wrongSubType));
                Assert.Equal("Hardware", wrongSubType.TypeName);
                Assert.Null(wrongSubType.SubType);
                Assert.Null(wrongSubType.Category);

                Incident wrongCategory = WithTypes("Hardware", "PC", "Excel");
                // A valid sub-type with a category from the other tree keeps the sub-type and
                // clears only the category.
                Assert.False(helpDesk.IsValidTypeCombination(session, wrongCategory));
                Assert.Equal("PC", wrongCategory.SubTypeName);
                Assert.Null(wrongCategory.Category);
            }
        }

        [Fact]
        public void DeletingATypeNeedsAdministratorSecurity()
        {
            // The clerk holds ModifyWorkOrder, which is enough to create a type but not to delete
            // one.
            SecurityCredentials clerk = AddUser("clerk", "ModifyWorkOrder");
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk(clerk))
            using (DBSession session = Session(clerk))
            {
                WorkOrderType hardware = helpDesk.CreateWorkOrderType(session, new WorkOrderType { Name = "Hardware" });
                // The refused delete throws AuthorizationException and leaves the type in place.
                Assert.Throws<AuthorizationException>(() => helpDesk.DeleteWorkOrderType(session, hardware));
                Assert.Single(helpDesk.GetAllWorkOrderTypes(session));
            }
        }

        [Fact]
        public void ServiceLevelAgreementsAreCreatedFoundChangedAndDeleted()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // The agreement carries both a display name and an identifier name; the info built
                // from it exposes the identifier name.
                ServiceLevelAgreement gold = helpDesk.CreateServiceLevelAgreement(session,
                    new ServiceLevelAgreement { Name = "Gold", IdentifierName = "GOLD-1" });
                Assert.Equal("Gold", helpDesk.GetServiceLevelAgreement(session, gold.Id).Name);
                ServiceLevelAgreementInfo info = helpDesk.GetServiceLevelAgreementInfo(session, gold.Id);
                Assert.Equal("GOLD-1", info.IdentifierName);
                Assert.Same(gold, helpDesk.Convert(session, info));
                // Exactly one agreement is expected, so the test database starts with none.
                Assert.Single(helpDesk.GetAllServiceLevelAgreements(session));
                Assert.Single(helpDesk.GetAllServiceLevelAgreementInfos(session));

                gold.Name = "Platinum";
                helpDesk.PersistServiceLevelAgreement(session, gold);
                // The rename is persisted, and the name search finds it regardless of case.
                Assert.Single(helpDesk.FindSlaByName(session, "platinum"));

                helpDesk.DeleteServiceLevelAgreement(session, gold);
                Assert.Empty(helpDesk.GetAllServiceLevelAgreements(session));
            }
        }

        /// <summary>
        /// Builds an unsaved three-level tree: the type holds one sub-type, which holds one
        /// category.
        /// </summary>
        private static WorkOrderType Tree(string type, string subType, string category)
        {
            WorkOrderType top = new WorkOrderType { Name = type };
            WorkOrderType sub = new WorkOrderType { Name = subType };
            sub.Refinements.Add(new WorkOrderType { Name = category });
            top.Refinements.Add(sub);
            return top;
        }

        /// <summary>
        /// Builds an incident that sets its types by name only, so IsValidTypeCombination must
        /// resolve the names itself.
        /// </summary>
        private static Incident WithTypes(string type, string subType, string category)
        {
            return new Incident { TypeName = type, SubTypeName = subType, CategoryName = category };
        }
    }
}
