/*
 * Tests skill routing: a policy matching category Printers names a technician, and the help desk
 * looks that technician up, decides whether the policy applies and assigns the technician to
 * incidents. Each test instance gets its own help desk and session from the constructor and
 * releases them in Dispose, before the inherited cleanup. The two query helpers pass only a
 * category and write the technician found into a shared field that the assertions read.
 */
using System;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;
using Xunit;
using HD = BrariVan.Business.HelpDesk.HelpDesk;

namespace HelpDesk.Tests
{
    public class SkillRoutingTests : TestDatabase, IDisposable
    {
        private readonly HD helpDesk;
        private readonly DBSession session;
        /// <summary>
        /// Set through the out argument of TryGet and ShouldApply; it is null when no technician is
        /// found.
        /// </summary>
        private string technician;

        public SkillRoutingTests()
        {
            helpDesk = HelpDesk();
            session = Session();
        }

        /// <summary>
        /// Releases the session and help desk first, then calls the inherited Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            session.Dispose();
            helpDesk.Dispose();
            Dispose();
        }

        /// <summary>Stores a policy that routes category Printers to the technician with that id (a new one "Pat" when null).</summary>
        private SkillRoutingPolicy AddPrinterPolicy(int? technicianId = null)
        {
            // Pat is saved even when an id is passed, so with an id such as 999 the policy points
            // to a technician other than the one just saved.
            Technician pat = new Technician { Name = "Pat" };
            session.Save(pat);
            SkillRoutingPolicy policy = new SkillRoutingPolicy { Name = "Printers", TechnicianId = technicianId ?? pat.Id };
            // The single criterion is a Category equal to Printers.
            policy.MatchCriteria.Add(new ExactMatchCriteriaElement("Category", true, "Printers"));
            helpDesk.PersistSkillRoutingPolicy(session, policy);
            return policy;
        }

        private Incident NewIncident(string category, TechnicianInfo assigned)
        {
            Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), assigned);
            incident.Summary = "Paper jam";
            incident.Status = helpDesk.GetOpenWorkOrderStatus(session);
            incident.Category = new WorkOrderTypeInfo(category);
            return incident;
        }

        private bool TryGet(string category = "Printers")
        {
            // Only the category is given; every other criterion is null.
            return helpDesk.TryGetSkillRoutingTechnician(session, null, null, null, null, null, category, null, out technician);
        }

        private bool ShouldApply(bool isNew, bool hasExecuted, string last, string assigned, string category = "Printers")
        {
            // The same lookup as TryGet plus the work order's routing state; any technician found
            // lands in the shared field.
            return helpDesk.ShouldApplySkillRoutingPolicy(session, null, null, null, null, null, category, null, isNew, hasExecuted, last, assigned, out technician);
        }

        [Fact]
        public void PolicyRoutesANewWorkOrderToItsTechnician()
        {
            SkillRoutingPolicy policy = AddPrinterPolicy();
            Assert.Equal(policy.TechnicianId, helpDesk.GetSkillRoutingPolicy(session, policy.Id).TechnicianId);
            // Lowercase printers still matches the policy's Printers.
            Assert.True(TryGet("printers"));
            Assert.Equal("Pat", technician);
            Assert.True(ShouldApply(true, false, null, null));
            Assert.Equal("Pat", technician);

            Incident incident = NewIncident("Printers", null);
            // Executing the policy assigns Pat and records which policy ran.
            helpDesk.ExecuteSkillRoutingPolicy(session, incident);
            Assert.Equal("Pat", incident.AssignedTechnician.Name);
            Assert.Equal(policy.Id, incident.SkillRoutingPolicyId);
            Assert.True(incident.HasSkillRoutingExecuted);
            helpDesk.PersistWorkOrder(session, incident);
            // Read through a new session, the stored incident names Pat as its skill routing
            // technician.
            Assert.Equal("Pat", helpDesk.GetIncident(Session(), incident.Id).SkillRoutingTechnician);

            helpDesk.DeleteSkillRoutingPolicy(session, policy);
            // Once the policy is deleted, nothing matches.
            Assert.False(TryGet());
        }

        [Fact]
        public void ExistingWorkOrderIsRoutedOnlyWhenSkillRoutingMayApply()
        {
            AddPrinterPolicy();
            // For an existing work order that was already routed, the policy applies when the
            // current technician is the one routing gave or there is none. It does not apply when
            // someone else is assigned.
            Assert.True(ShouldApply(false, true, "Pat", "Pat"));
            Assert.True(ShouldApply(false, true, "Pat", null));
            Assert.False(ShouldApply(false, true, "Pat", "Administrator"));
            Assert.False(ShouldApply(false, false, null, "Administrator"));

            // a saved work order given to a technician by hand keeps him
            Incident incident = NewIncident("Other", new TechnicianInfo("Administrator"));
            helpDesk.PersistWorkOrder(session, incident);
            incident.Category = new WorkOrderTypeInfo("Printers");
            // Switching a saved, hand-assigned incident to a matching category records Pat as the
            // routing choice but does not reassign the incident.
            helpDesk.HandleCategoryChanged(session, incident);
            Assert.Equal("Administrator", incident.AssignedTechnician.Name);
            Assert.Equal("Pat", incident.SkillRoutingTechnician);
        }

        [Fact]
        public void WithoutAMatchingPolicyTheTechnicianStays()
        {
            AddPrinterPolicy();
            Incident incident = NewIncident("Network", new TechnicianInfo("Administrator"));
            helpDesk.ExecuteSkillRoutingPolicy(session, incident);
            Assert.Equal("Administrator", incident.AssignedTechnician.Name);
            // No policy matched, so none is recorded.
            Assert.Null(incident.SkillRoutingPolicyId);
            Assert.False(TryGet("Network"));
            Assert.False(ShouldApply(true, false, null, null, "Network"));
            Assert.Null(technician);
        }

        [Fact]
        public void PolicyWhoseTechnicianNoLongerExistsRoutesNothing()
        {
            // The policy points to technician 999 instead of Pat.
            AddPrinterPolicy(999);
            Assert.False(TryGet());
            Assert.False(ShouldApply(true, false, null, null));
            Assert.Null(technician);
            Incident incident = NewIncident("Printers", new TechnicianInfo("Administrator"));
            helpDesk.ExecuteSkillRoutingPolicy(session, incident);
            Assert.Equal("Administrator", incident.AssignedTechnician.Name);
            // No routing technician is recorded either.
            Assert.Null(incident.SkillRoutingTechnician);
        }
    }
}
