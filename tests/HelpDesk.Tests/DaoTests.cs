/*
 * Exercises the data access objects directly, without the help desk component, each reached
 * through its static Instance(). Tests usually write through one session and read back through a
 * second or a later session to see stored state rather than cached objects. They then change or
 * delete the data and check again. They cover work orders with notes and invoice line items,
 * templates and solutions, and e-mail request policies saved through the Rules component. They
 * also cover lifecycle state with its events, and the lock rules of retrieve, unlock, persist and
 * batch lock.
 */
using System;
using System.Linq;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using Xunit;
using RuleAction = BrariVan.Core.BOM.Rules.Action;

namespace HelpDesk.Tests
{
    public class DaoTests : TestDatabase
    {
        [Fact]
        public void WorkOrderRoundTripsWithItsNotesAndLineItemAndIsDeleted()
        {
            int id;
            using (DBSession session = Session())
            {
                Incident incident = new Incident { Summary = "Disk full", Status = WorkOrderStatusDAO.Instance().GetOpenStatus(session) };
                incident.AddNote(new IssueDescriptionWorkOrderNote("Ann") { Text = "No space left" });
                incident.AddNote(new EmailMessageWorkOrderNote("Ann") { Text = "Hello", ToAddress = "bob@example.com", MessageNoteState = MessageNoteState.Queued });
                // A new incident already has an invoice with a first line item, which is edited
                // here without adding one.
                WorkOrderLineItem line = incident.Invoice.LineItems[0];
                line.Hours = 1.5;
                line.Charge = 45;
                line.Location = new BrariVan.Core.BOM.Administration.LocationInfo("Berlin");
                WorkOrderDAO.Instance().Persist(session, incident);
                id = incident.Id;
            }
            using (DBSession session = Session())
            {
                // Retrieving through the generic work order DAO yields the concrete Incident type.
                Incident incident = Assert.IsType<Incident>(WorkOrderDAO.Instance().Retrieve(session, id));
                Assert.Equal("Open", incident.Status.Name);
                Assert.Equal("No space left", incident.IssueDescriptionNotes.Single().Text);
                // After reloading, the e-mail note is the last of all notes.
                Assert.Equal("bob@example.com", ((EmailMessageWorkOrderNote)incident.AllNotes.Last()).ToAddress);
                Assert.Equal(45, incident.Invoice.LineItems[0].Charge);
                Assert.Equal("Berlin", incident.Invoice.LineItems[0].Location.Name);

                incident.Invoice.LineItems[0].Hours = 2;
                incident.AddNote(new TechnicianWorkOrderNote("Bob") { Text = "Cleaned up" });
                // Saving through the incident DAO updates the line item and adds the new
                // technician note to the reloaded incident.
                IncidentDAO.Instance().Persist(session, incident);
            }
            using (DBSession session = Session())
            {
                Incident incident = IncidentDAO.Instance().Retrieve(session, id);
                Assert.Equal(2, incident.Invoice.LineItems[0].Hours);
                Assert.Equal("Cleaned up", incident.TechnicianNotes.Single().Text);
                IncidentDAO.Instance().Delete(session, incident);
                // Once the incident is deleted, retrieving it throws ObjectNotFoundException.
                Assert.Throws<ObjectNotFoundException>(() => WorkOrderDAO.Instance().Retrieve(session, id));
                // The scalar comes back as a long, so the expected value is 0L; no note rows
                // survive the delete.
                Assert.Equal(0L, session.Scalar("SELECT COUNT(*) FROM TASKNOTE"));
            }
        }

        [Fact]
        public void TemplateAndSolutionRoundTrip()
        {
            using (DBSession session = Session())
            {
                IncidentTemplate template = new IncidentTemplate { TemplateName = "Printer", Summary = "Printer broken" };
                IncidentTemplateDAO.Instance().Persist(session, template);
                // The assignment template is linked through the Id that persisting the incident
                // template assigned.
                AssignmentTemplateDAO.Instance().Persist(session, new AssignmentTemplate { Summary = "Replace toner", ParentIncidentTemplateId = template.Id });
                Solution solution = new Solution { Title = "Toner", Text = "Shake it", State = SolutionStateType.Public };
                SolutionDAO.Instance().Persist(session, solution);
                // Persisting a solution fills in LastUpdatedDate.
                Assert.NotNull(solution.LastUpdatedDate);

                using (DBSession other = Session())
                {
                    // A separate session reads from the database, not from the first session's
                    // objects.
                    Assert.Equal("Printer broken", IncidentTemplateDAO.Instance().Retrieve(other, template.Id).Summary);
                    Assert.Equal("Replace toner", AssignmentTemplateDAO.Instance().FindAllAssignmentTemplates(other, template.Id).Single().Summary);
                    Assert.Equal("Shake it", SolutionDAO.Instance().Retrieve(other, solution.Id).Text);
                    IncidentTemplateDAO.Instance().Delete(other, IncidentTemplateDAO.Instance().Retrieve(other, template.Id));
                    Assert.Equal(0L, other.Scalar("SELECT COUNT(*) FROM TASKS"));
                }
            }
        }

        [Fact]
        public void PolicyRoundTripsWithItsCriteriaRulesPropertiesAndActions()
        {
            using (DBSession session = Session())
            using (Rules rules = RulesFactory.GetInstance(session.Credentials))
            {
                // The policy is saved through the Rules component with two criteria and one rule.
                EmailRequestPolicy policy = new EmailRequestPolicy { Name = "Printers", MatchingOrdinal = 1, TemplateId = 7, SendAutoResponse = true };
                policy.MatchCriteria.Add(new RegExMatchCriteriaElement("Subject", true, "printer"));
                // This criterion is built without a value; after reading it back, HasValue is
                // false.
                policy.MatchCriteria.Add(new EmailAddressMatchCriteriaElement("ToAddress"));
                // The rule is keyed by the name "Created", under which it is fetched later with
                // Get.
                Rule rule = new Rule("Created");
                rule.Properties.SetPropertyValue("AlarmOffset", "01:00:00");
                rule.Actions.Add(new RuleAction("Escalate"));
                policy.Rules.Add(rule);
                rules.PersistPolicy(session, policy);

                // The name is looked up in upper case and still finds "Printers".
                EmailRequestPolicy read = EmailRequestPolicyDAO.Instance().FindEmailRequestPoliciesByName(session, "PRINTERS").Single();
                // Id and template id are compared together as nullable ints.
                Assert.Equal(new int?[] { policy.Id, 7 }, new[] { (int?)read.Id, read.TemplateId });
                Assert.IsType<RegExMatchCriteriaElement>(read.MatchCriteria[0]);
                Assert.Equal("printer", read.MatchCriteria[0].Value);
                Assert.False(read.MatchCriteria[1].HasValue);
                Assert.Equal("01:00:00", read.Rules.Get("Created").Properties.GetPropertyValue("AlarmOffset"));
                Assert.Equal("Escalate", read.Rules.Get("Created").Actions.Single().Name);

                read.Rules.Clear();
                // Persisting the policy with its rules cleared removes the rules.
                rules.PersistPolicy(session, read);
                Assert.Empty(EmailRequestPolicyDAO.Instance().Retrieve(session, policy.Id).Rules);
                // The rules' properties and actions are removed as well, so both tables are empty.
                Assert.Equal(0L, (long)session.Scalar("SELECT COUNT(*) FROM RuleProperty") + (long)session.Scalar("SELECT COUNT(*) FROM RuleAction"));
            }
        }

        [Fact]
        public void LifecycleStateRoundTripsWithItsEvents()
        {
            using (DBSession session = Session())
            {
                Incident incident = new Incident { Summary = "Watched", PolicyId = 3, StatusId = 1 };
                WorkOrderDAO.Instance().Persist(session, incident);
                // A state can be retrieved right after the work order is persisted, with no
                // monitored date yet.
                WorkOrderLifecycleState state = WorkOrderLifecycleStateDAO.Instance().Retrieve(session, incident.Id);
                Assert.Null(state.LastMonitoredDate);
                state.LastMonitoredDate = DateTime.Now;
                state.WorkOrderEvents.Add(new WorkOrderEvent(WorkOrderEventType.PolicyDue, DateTime.Now));
                WorkOrderLifecycleStateDAO.Instance().Persist(session, state);

                using (DBSession other = Session())
                {
                    WorkOrderLifecycleState read = WorkOrderLifecycleStateDAO.Instance().Retrieve(other, incident.Id);
                    Assert.NotNull(read.LastMonitoredDate);
                    // The policy and status ids set on the incident reappear as the monitored ids
                    // on its state.
                    Assert.Equal(new int?[] { 3, 1 }, new[] { read.MonitoredPolicyId, read.MonitoredStatusId });
                    read.WorkOrderEvents.Add(new WorkOrderEvent(WorkOrderEventType.Escalated, DateTime.Now));
                    // The event added in the second session is written by SaveChanges on that
                    // session.
                    other.SaveChanges();
                }
                // Both sessions' events are stored for the work order, in the order they were
                // added.
                Assert.Equal(new[] { 2L, 1L }, session.Select("SELECT WorkOrderEventTypeId FROM WorkOrderEvent WHERE WOID = @p0 ORDER BY WorkOrderEventId", incident.Id)
                    .Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt64(r[0])));
            }
        }

        [Fact]
        public void LockRulesOfRetrieveLockUnlockUpdateAndBatchLock()
        {
            using (DBSession session = Session())
            {
                SolutionDAO dao = SolutionDAO.Instance();
                // Reads the stored lock owner directly, bypassing the DAO.
                Func<int, object> holder = solutionId => session.Scalar("SELECT LOCKEDBY FROM SOLUTION WHERE SOLUTIONID = @p0", solutionId);
                Solution mine = new Solution { Title = "Mine" }, held = new Solution { Title = "Held" };
                dao.Persist(session, mine);
                dao.Persist(session, held);
                // Marks the second solution as locked by a foreign owner.
                session.Execute("UPDATE SOLUTION SET LOCKEDBY = 'other@host' WHERE SOLUTIONID = @p0", held.Id);

                Solution locked = dao.Retrieve(session, mine.Id, true);
                // The first locking retrieve takes the lock, so it was not already held by this
                // session.
                Assert.True(locked.WasLocked && !locked.WasAlreadyLockedBySelf);
                Assert.Equal(session.LockOwner, locked.LockedBy);
                // Locking again from the same session reports that the lock was already this
                // session's.
                Assert.True(dao.Retrieve(session, mine.Id, true).WasAlreadyLockedBySelf);

                Solution refused = dao.Retrieve(session, held.Id, true);
                // A row held by another owner is not locked; LockedBy reports that owner, and
                // Unlock returns false.
                Assert.False(refused.WasLocked);
                Assert.Equal("other@host", refused.LockedBy);
                Assert.False(dao.Unlock(session, refused));

                refused.LockedBy = null;
                refused.Title = "Changed";
                // Clearing LockedBy in memory and persisting does not release the foreign lock
                // stored in the row.
                dao.Persist(session, refused);
                Assert.Equal("other@host", holder(held.Id));

                Assert.True(dao.Unlock(session, locked));
                Assert.Equal(DBNull.Value, holder(mine.Id));
                // BatchLock returns the ids it could not lock: the foreign-held row and 999, which
                // has no row.
                Assert.Equal(new[] { held.Id, 999 }, dao.BatchLock(session, new IdCollection { mine.Id, held.Id, 999 }));
                Assert.Equal(session.LockOwner, holder(mine.Id));

                Incident incident = new Incident { Summary = "Locked" };
                WorkOrderDAO.Instance().Persist(session, incident);
                WorkOrderDAO.Instance().Retrieve(session, incident.Id, true);
                WorkOrder again = WorkOrderDAO.Instance().Retrieve(session, incident.Id, true);
                Assert.True(again.WasLocked && again.WasAlreadyLockedBySelf);
                again.LockedBy = "other@host";
                again.Summary = "Saved";
                // Overwriting LockedBy in memory does not replace the lock stored for this session
                // when the work order is persisted.
                WorkOrderDAO.Instance().Persist(session, again);
                Assert.Equal(session.LockOwner, session.Scalar("SELECT LOCKEDBY FROM TASKS WHERE WOID = @p0", incident.Id));
                Assert.True(WorkOrderDAO.Instance().Unlock(session, again));
            }
        }
    }
}
