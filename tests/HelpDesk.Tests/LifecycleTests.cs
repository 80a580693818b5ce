/*
 * Exercises work-order lifecycle policies against a test database: storing, finding and checking
 * policies for duplicates, applying a matching policy to an incident with its due and alarm dates,
 * change handlers that reapply or clear the policy, and the background monitor that fires rules,
 * escalates, records events and sends queued email notes. Each test instance owns one HelpDesk and
 * one DBSession, made in the constructor and disposed through IDisposable, and xUnit builds a new
 * instance for every test. Helpers build policies with fixed times and one-hour alarm offsets,
 * incidents with a given priority and creation time, and an incident already overdue under a
 * one-hour policy. Checks of persisted values often read through a fresh Session().
 */
using System;
using DataRow = System.Data.DataRow;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.DataAccess;
using Xunit;
using HD = BrariVan.Business.HelpDesk.HelpDesk;

namespace HelpDesk.Tests
{
    public class LifecycleTests : TestDatabase, IDisposable
    {
        private static readonly TechnicianInfo Admin = new TechnicianInfo("Administrator", "admin");
        private readonly HD helpDesk;
        private readonly DBSession session;

        public LifecycleTests()
        {
            helpDesk = HelpDesk();
            session = Session();
        }

        /// <summary>
        /// The session is disposed before the help desk, and the base TestDatabase Dispose runs
        /// last, after both.
        /// </summary>
        void IDisposable.Dispose()
        {
            session.Dispose();
            helpDesk.Dispose();
            Dispose();
        }

        /// <summary>Required 8 hours, expected 4; each alarm one hour off the date; the event rules escalate.</summary>
        private static WorkOrderLifecyclePolicy NewPolicy(string name, string priority, ServiceLevelAgreement sla = null, bool obeySchedule = false, params string[] escalatingRules)
        {
            var policy = new WorkOrderLifecyclePolicy { Name = name, ServiceLevelAgreement = sla, ShouldObeyOperatingSchedule = obeySchedule,
                RequiredTimeToResolution = TimeSpan.FromHours(8), ExpectedTimeToResolution = TimeSpan.FromHours(4) };
            // A null priority adds no priority criterion, so the caller can match on something
            // else, as the department test does.
            if (priority != null)
                policy.MatchCriteria.Add(new ExactMatchCriteriaElement("Priority", true, priority));
            foreach (string alarm in new[] { "PolicyPendingDue", "PolicyOverdue", "ExpectedCompletionPendingDue", "ExpectedCompletionOverdue" })
            {
                policy.Rules.Add(new Rule(alarm));
                // An offset of one hour puts each pending-due alarm one hour before its date and
                // each overdue alarm one hour after, as the date assertions below show.
                policy.Rules.Get(alarm).Properties.SetPropertyValue("AlarmOffset", "01:00:00");
            }
            foreach (string name2 in escalatingRules)
            {
                policy.Rules.Add(new Rule(name2));
                // Every rule named by the caller gets an Escalate action, which the monitor tests
                // rely on to reassign the work order.
                policy.Rules.Get(name2).Actions.Add(new BrariVan.Core.BOM.Rules.Action("Escalate"));
            }
            return policy;
        }

        private Incident NewIncident(string priority, DateTime created, TechnicianInfo technician = null)
        {
            // BuildWorkOrder prepares the new incident for the given technician, Admin when none
            // is passed; it is then given the open status, the creation time and the priority the
            // policies match on.
            Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), technician ?? Admin);
            incident.Summary = "Server down";
            incident.Status = helpDesk.GetOpenWorkOrderStatus(session);
            incident.CreatedDate = created;
            incident.Priority = new PriorityInfo(priority);
            return incident;
        }

        /// <summary>The work order itself, or its policy fields: the argument of a handler's other form.</summary>
        private static dynamic Form(WorkOrder workOrder, bool fieldsForm)
        {
            // The cast to object gives both branches one type; because the result is dynamic, each
            // handler call binds at run time to the overload for either a WorkOrder or its
            // policy-fields wrapper.
            return fieldsForm ? (object)workOrder.WorkOrderPolicyFieldsWrapper : workOrder;
        }

        [Fact]
        public void PoliciesAreStoredFoundCheckedForDuplicatesAndDeleted()
        {
            ServiceLevelAgreement sla = helpDesk.CreateServiceLevelAgreement(session, new ServiceLevelAgreement { IdentifierName = "Gold", Name = "Gold" });
            WorkOrderLifecyclePolicy urgent = NewPolicy("Urgent", "High", sla, true);
            helpDesk.PersistWorkOrderLifecyclePolicy(session, urgent);
            helpDesk.PersistWorkOrderLifecyclePolicy(session, NewPolicy("Normal", "Low"));

            Assert.Equal(new[] { "Normal", "Urgent" }, helpDesk.GetAllWorkOrderLifecyclePolicies(session).Select(p => p.Name).OrderBy(n => n));
            WorkOrderLifecyclePolicy read = helpDesk.GetWorkOrderLifecyclePolicy(session, urgent.Id);
            Assert.Equal("Gold", read.ServiceLevelAgreement.IdentifierName);
            Assert.Equal("01:00:00", read.Rules.Get("PolicyOverdue").Properties.GetPropertyValue("AlarmOffset"));
            // Searching with the lowercase text "urgent" still finds the policy named Urgent.
            Assert.Equal(urgent.Id, Assert.Single(helpDesk.FindRulesPolicies(session, "WorkOrderLifecycle", "urgent")).Id);

            Incident incident = NewIncident("High", DateTime.Now);
            incident.PolicyId = urgent.Id;
            // The text is the policy name followed by the SLA name in parentheses; once the policy
            // is deleted, the same incident yields an empty string.
            Assert.Equal("Urgent (Gold)", helpDesk.GetEventPolicyAndSlaName(session, incident));

            RulesPolicy duplicate;
            // "URGENT" counts as a duplicate of "Urgent", yet the stored policy is not a duplicate
            // of itself; likewise criterion "high" collides with "High" and returns the existing
            // policy through the out argument, while "Medium" does not.
            Assert.True(helpDesk.IsDuplicatePolicyName(session, NewPolicy("URGENT", "Low")));
            Assert.False(helpDesk.IsDuplicatePolicyName(session, urgent));
            Assert.True(helpDesk.IsDuplicatePolicyCriteria(session, NewPolicy("Other", "high"), out duplicate));
            Assert.Equal(urgent.Id, duplicate.Id);
            Assert.False(helpDesk.IsDuplicatePolicyCriteria(session, NewPolicy("Other", "Medium"), out duplicate));

            helpDesk.DeleteWorkOrderLifecyclePolicy(session, urgent);
            Assert.Equal("Normal", Assert.Single(helpDesk.GetAllWorkOrderLifecyclePolicies(session)).Name);
            Assert.Equal(string.Empty, helpDesk.GetEventPolicyAndSlaName(session, incident));
        }

        [Fact]
        public void MatchingPolicyLandsOnTheWorkOrderInBusinessHours()
        {
            ServiceLevelAgreement sla = helpDesk.CreateServiceLevelAgreement(session, new ServiceLevelAgreement { IdentifierName = "Gold", Name = "Gold" });
            WorkOrderLifecyclePolicy urgent = NewPolicy("Urgent", "High", sla, true);
            helpDesk.PersistWorkOrderLifecyclePolicy(session, urgent);
            helpDesk.PersistWorkOrderLifecyclePolicy(session, NewPolicy("Normal", "Low"));

            // Friday 15:00; the master schedule runs Monday-Friday 08:00-17:00
            Incident incident = NewIncident("High", new DateTime(2024, 1, 5, 15, 0, 0));
            // The High incident matches Urgent, which obeys the schedule: of its 8 required hours,
            // 2 fall on Friday until 17:00 and 6 on Monday from 08:00, giving 14:00. The 4
            // expected hours give 2 on Friday and 2 on Monday, so 10:00.
            helpDesk.ExecuteWorkOrderLifecyclePolicy(session, incident);
            helpDesk.PersistWorkOrder(session, incident);

            // A fresh session reads what PersistWorkOrder stored, so the policy id, policy name
            // and SLA name are checked as saved values.
            Incident read = helpDesk.GetIncident(Session(), incident.Id);
            Assert.Equal(new object[] { urgent.Id, "Urgent", "Gold" }, new object[] { read.PolicyId, read.WorkOrderLifecyclePolicyName, read.SLAName });
            Func<int, DateTime?> monday = hour => new DateTime(2024, 1, 8, hour, 0, 0);
            // Each alarm lies one hour around its date: policy due 14:00 with alarms at 13:00 and
            // 15:00, expected completion 10:00 with alarms at 09:00 and 11:00.
            Assert.Equal(new[] { monday(14), monday(13), monday(15), monday(10), monday(9), monday(11) }, new[] { read.PolicyDueDate,
                read.PolicyPendingDueAlarmDate, read.PolicyOverdueAlarmDate, read.ExpectedCompletionDate, read.ExpectedCompletionPendingDueAlarmDate, read.ExpectedCompletionOverdueAlarmDate });

            // a policy that does not obey the schedule counts calendar hours
            Incident low = NewIncident("Low", new DateTime(2024, 1, 5, 15, 0, 0));
            helpDesk.ExecuteWorkOrderLifecyclePolicy(session, low);
            // Without the schedule, 15:00 plus 8 calendar hours gives 23:00 on the same day.
            Assert.Equal(new DateTime(2024, 1, 5, 23, 0, 0), low.PolicyDueDate);
        }

        [Fact]
        public void CriteriaHandlersApplyOrClearThePolicyInBothForms()
        {
            WorkOrderLifecyclePolicy urgent = NewPolicy("Urgent", "High");
            helpDesk.PersistWorkOrderLifecyclePolicy(session, urgent);
            // All six handlers are tried with both the work order and its policy-fields wrapper,
            // twelve runs in all, each on a new incident.
            Action<dynamic>[] handlers =
            {
                w => helpDesk.HandlePriorityChanged(session, w), w => helpDesk.HandleCategoryChanged(session, w),
                w => helpDesk.HandleTypeChanged(session, w), w => helpDesk.HandleSubTypeChanged(session, w),
                w => helpDesk.HandleLocationChanged(session, w), w => helpDesk.HandlePolicyMatchingCriteriaChanged(session, w)
            };
            foreach (bool fieldsForm in new[] { false, true })
            foreach (Action<dynamic> handle in handlers)
            {
                Incident incident = NewIncident("High", DateTime.Now);
                handle(Form(incident, fieldsForm));
                Assert.Equal(urgent.Id, incident.PolicyId);
                Assert.Equal("Urgent", incident.WorkOrderLifecyclePolicyName);
                Assert.NotNull(incident.ExpectedCompletionOverdueAlarmDate);

                // when no policy matches any more, the policy fields are cleared
                incident.Priority = new PriorityInfo("Low");
                handle(Form(incident, fieldsForm));
                // new object[4] holds four nulls, so this one assertion checks that all four
                // policy fields were cleared.
                Assert.Equal(new object[4], new object[] { incident.PolicyId, incident.WorkOrderLifecyclePolicyName, incident.PolicyDueDate, incident.ExpectedCompletionOverdueAlarmDate });
            }
        }

        [Fact]
        public void RequestorDepartmentAndAssetHandlersFillTheWorkOrder()
        {
            WorkOrderLifecyclePolicy sales = NewPolicy("Sales", null);
            sales.MatchCriteria.Add(new ExactMatchCriteriaElement("Department", true, "Sales"));
            helpDesk.PersistWorkOrderLifecyclePolicy(session, sales);
            session.Save(new Department { Name = "Sales", Number = "42" });
            User user = new User { FullName = "Ann Smith", DepartmentName = "Sales", LocationName = "Paris", PhoneNumber = "555" };
            session.Save(user);
            // The asset row is inserted with raw SQL, with id 7, owned by the user and marked
            // primary, so the requestor handler can pick it up.
            session.Execute("INSERT INTO ASSET (ASSETID, NAME, USERID, ISPRIMARY) VALUES (7, 'Laptop', @p0, 1)", user.Id);
            var departments = new DepartmentInfoCollection();
            var numbers = new DepartmentNumberInfoCollection();

            foreach (bool fieldsForm in new[] { false, true })
            {
                // requestor, department: the fields that follow them, then the policy; department number, asset: the fields only
                Incident incident = NewIncident("Low", DateTime.Now);
                incident.Requestor.User = user;
                helpDesk.HandleWorkOrderRequestorChanged(session, Form(incident, fieldsForm));
                // A requestor change copies the user's location and phone, the number of the
                // user's department (Sales, number 42), and the user's primary asset 7, and then
                // the Sales policy matches on Department.
                Assert.Equal(new object[] { "Paris", "42", "555", 7, sales.Id },
                    new object[] { incident.LineItemLocationName, incident.LineItemDepartmentNumber, incident.RequestorPhoneNumber, incident.AssetId, incident.PolicyId });

                incident = NewIncident("Low", DateTime.Now);
                // The department handler fills both name and number from the DepartmentInfo and
                // then applies the matching policy.
                helpDesk.HandleWorkOrderDepartmentChanged(session, Form(incident, fieldsForm), new DepartmentInfo("Sales", "42"), departments, numbers);
                Assert.Equal(new object[] { "Sales", "42", sales.Id }, new object[] { incident.LineItemDepartmentName, incident.LineItemDepartmentNumber, incident.PolicyId });

                incident = NewIncident("Low", DateTime.Now);
                // Given only number 42, the handler looks up the stored department and fills in
                // its name, Sales.
                helpDesk.HandleWorkOrderDepartmentNumberChanged(session, Form(incident, fieldsForm), new DepartmentNumberInfo("42"), departments, numbers);
                Assert.Equal(new[] { "42", "Sales" }, new[] { incident.LineItemDepartmentNumber, incident.LineItemDepartmentName });

                incident = NewIncident("Low", DateTime.Now);
                incident.AssetId = 7;
                // Setting asset 7 and calling the asset handler makes the asset's owner the
                // requestor.
                helpDesk.HandleWorkOrderAssetChanged(session, Form(incident, fieldsForm));
                Assert.Equal("Ann Smith", incident.Requestor.User.FullName);
            }
        }

        [Fact]
        public void ExpectedCompletionDateChangeMovesItsAlarms()
        {
            helpDesk.PersistWorkOrderLifecyclePolicy(session, NewPolicy("Urgent", "High"));
            foreach (bool fieldsForm in new[] { false, true })
            {
                Incident incident = NewIncident("High", DateTime.Now);
                // The policy is applied first, so a policy is in place when the expected
                // completion date is changed by hand.
                helpDesk.HandlePriorityChanged(session, incident);
                incident.ExpectedCompletionDate = new DateTime(2030, 3, 1, 12, 0, 0);
                helpDesk.HandleExpectedCompletionDateChanged(session, Form(incident, fieldsForm));
                // The alarms move with the new date under the one-hour offset: 12:00 gives 11:00
                // for pending-due and 13:00 for overdue.
                Assert.Equal(new DateTime(2030, 3, 1, 11, 0, 0), incident.ExpectedCompletionPendingDueAlarmDate);
                Assert.Equal(new DateTime(2030, 3, 1, 13, 0, 0), incident.ExpectedCompletionOverdueAlarmDate);
            }
        }

        [Fact]
        public void LifecycleStateIsStoredAndRulesFireOnTheirEvents()
        {
            WorkOrderLifecyclePolicy policy = NewPolicy("Urgent", "High");
            // These rules have no actions; their names are what the monitor result reports when
            // they fire.
            foreach (string name in new[] { "Created", "Completed", "StatusModified" })
                policy.Rules.Add(new Rule(name));
            helpDesk.PersistWorkOrderLifecyclePolicy(session, policy);
            Incident incident = NewIncident("High", DateTime.Now);
            helpDesk.HandlePriorityChanged(session, incident);
            helpDesk.PersistWorkOrder(session, incident);

            // the rules that fire when the state is monitored, then stored as visited
            Func<string[]> monitor = () =>
            {
                using (DBSession s = Session())
                {
                    WorkOrderLifecycleState state = helpDesk.GetWorkOrderLifecycleState(s, incident.Id);
                    // MonitorLifecycle returns a result whose ChildResults name the rules that
                    // fired; storing LastMonitoredDate afterwards means the next call reports only
                    // events after this visit.
                    var result = new WorkOrderLifecycleManager().MonitorLifecycle(s, state);
                    state.LastMonitoredDate = DateTime.Now;
                    helpDesk.PersistWorkOrderLifecycleState(s, state);
                    // A short pause separates the stored visit time from the changes the test
                    // makes next.
                    Thread.Sleep(20);
                    return result.ChildResults.Select(r => r.Name).ToArray();
                }
            };
            // julianday('now', 'localtime') is SQLite's current local time as a Julian day number,
            // so the named alarm column on the TASKS row becomes due now.
            Action<string> alarmNow = column => session.Execute("UPDATE TASKS SET " + column + " = julianday('now', 'localtime') WHERE WOID = @p0", incident.Id);

            // The first visit fires only Created, and an immediate second visit fires nothing.
            Assert.Equal(new[] { "Created" }, monitor());
            WorkOrderLifecycleState stored = helpDesk.GetWorkOrderLifecycleState(session, incident.Id);
            Assert.Equal(policy.Id, stored.MonitoredPolicyId);
            Assert.NotNull(stored.LastMonitoredDate);
            Assert.Empty(monitor());

            incident.Status = helpDesk.CreateWorkOrderStatus(session, new WorkOrderStatus { Name = "Working", SystemStatus = WorkOrderSystemStatus.Open });
            helpDesk.PersistWorkOrder(session, incident);
            // Saving a different status fires StatusModified alone.
            Assert.Equal(new[] { "StatusModified" }, monitor());
            alarmNow("ExpectedCompletionPendingDueAlarmDate");
            Assert.Equal(new[] { "ExpectedCompletionPendingDue" }, monitor());
            alarmNow("ExpectedCompletionPendingDueAlarmDate");
            alarmNow("ExpectedCompletionOverdueAlarmDate");
            // Setting the pending-due alarm to now a second time does not fire it again; only the
            // newly due overdue alarm fires.
            Assert.Equal(new[] { "ExpectedCompletionOverdue" }, monitor());
            helpDesk.CloseIncident(session, incident.Id, helpDesk.GetClosedWorkOrderStatus(session), null, Admin, null);
            session.SaveChanges();
            // Closing the incident fires Completed on the next visit.
            Assert.Equal(new[] { "Completed" }, monitor());
        }

        [Fact]
        public void VisitDateSetByTheCallerIsStoredAsGiven()
        {
            helpDesk.PersistWorkOrderLifecyclePolicy(session, NewPolicy("Urgent", "High"));
            Incident incident = NewIncident("High", new DateTime(2026, 3, 9, 9, 0, 0));
            helpDesk.HandlePriorityChanged(session, incident);
            helpDesk.PersistWorkOrder(session, incident);
            WorkOrderLifecycleState state = helpDesk.GetWorkOrderLifecycleState(session, incident.Id);
            // The visit time, three hours after the 09:00 creation, is chosen by the caller, and
            // the assertions below read it back unchanged through a fresh session.
            state.LastMonitoredDate = new DateTime(2026, 3, 9, 12, 0, 0);
            helpDesk.PersistWorkOrderLifecycleState(session, state);
            session.SaveChanges();
            WorkOrderLifecycleState stored = helpDesk.GetWorkOrderLifecycleState(Session(), incident.Id);
            Assert.Equal(new DateTime(2026, 3, 9, 12, 0, 0), stored.LastMonitoredDate);
            // The stored state is expected to report that expected completion falls since the last
            // monitor.
            Assert.True(stored.IsExpectedCompletionSinceLastMonitor);
        }

        private static void RunMonitorCycle()
        {
            // Passing true runs one full cycle; the helper fails the test unless the cycle reports
            // success.
            Assert.True(new WorkOrderLifecycleMonitor().RunMonitorCycle(true));
        }

        /// <summary>An incident of Tech A (escalated to Tech B, or the given technician), three hours old, under a one-hour policy whose Created rule escalates.</summary>
        private Incident NewOverdueIncident(Technician escalation = null)
        {
            // Tech A is saved naming its escalation technician, Tech B unless the caller passes
            // another; that technician is saved too.
            escalation = escalation ?? new Technician { Name = "Tech B" };
            session.Save(new Technician { Name = "Tech A", EscalationTechnicianName = escalation.Name });
            session.Save(escalation);
            WorkOrderLifecyclePolicy policy = NewPolicy("Urgent", "High", null, false, "Created");
            // With both times at one hour and creation three hours ago, the due date is two hours
            // past and the overdue alarm one hour past, so the first monitor cycle finds the
            // incident overdue.
            policy.RequiredTimeToResolution = policy.ExpectedTimeToResolution = TimeSpan.FromHours(1);
            helpDesk.PersistWorkOrderLifecyclePolicy(session, policy);
            Incident incident = NewIncident("High", DateTime.Now.AddHours(-3), new TechnicianInfo("Tech A"));
            helpDesk.HandlePriorityChanged(session, incident);
            helpDesk.PersistWorkOrder(session, incident);
            return incident;
        }

        [Fact]
        public void MonitorCycleEscalatesRecordsInfractionsAndSendsQueuedNotes()
        {
            Incident incident = NewOverdueIncident();
            // One note has a well-formed address and one does not, so a single cycle both sends a
            // note and records a failure.
            foreach (string to in new[] { "requestor@example.com", "not an address" })
                incident.AddNote(new EmailMessageWorkOrderNote("admin") { ToAddress = to, MessageSubject = "Update", Text = "On it", MessageNoteState = MessageNoteState.Queued });
            helpDesk.PersistWorkOrder(session, incident);

            // Two cycles run, so the checks also prove the second cycle neither escalates again
            // nor resends.
            RunMonitorCycle();
            RunMonitorCycle();

            using (DBSession read = Session())
            {
                Incident escalated = helpDesk.GetIncident(read, incident.Id);
                Assert.Equal("Tech B", escalated.AssignedTechnician.Name);
                // overdue notifications are sent once: the alarm stays
                Assert.Equal(incident.PolicyOverdueAlarmDate.Value, escalated.PolicyOverdueAlarmDate.Value, TimeSpan.FromSeconds(1));
                // The note to the valid address is marked Sent, the other SendFailure, and only
                // one message file reaches MailFolder.
                Assert.Equal(new[] { MessageNoteState.Sent, MessageNoteState.SendFailure }, escalated.MessageNotes.Select(n => n.MessageNoteState));
                Assert.Single(Directory.GetFiles(MailFolder));
                // Three work-order events are stored for the incident, with type ids 1, 2 and 3,
                // each once.
                Assert.Equal(new object[] { 1, 2, 3 }, read.Select("SELECT WorkOrderEventTypeId FROM WorkOrderEvent WHERE WOID = @p0 ORDER BY 1", incident.Id).Rows.Cast<DataRow>().Select(r => r[0]));
                Assert.Contains(read.Select("SELECT MESSAGE FROM SystemLog").Rows.Cast<DataRow>(), r => ((string)r[0]).Contains("from technician Tech A to technician Tech B"));
            }
        }

        [Fact]
        public void MonitorDoesNotEscalateItsOwnEscalationAgain()
        {
            session.Save(new Technician { Name = "Xena" });
            // Tech A escalates to Walt, and Walt in turn escalates to Xena. After two cycles the
            // incident stays with Walt and only one type-1 event is stored.
            Incident incident = NewOverdueIncident(new Technician { Name = "Walt", EscalationTechnicianName = "Xena" });

            RunMonitorCycle();
            RunMonitorCycle();

            Assert.Equal("Walt", helpDesk.GetIncident(Session(), incident.Id).AssignedTechnician.Name);
            Assert.Equal(1L, session.Scalar("SELECT COUNT(*) FROM WorkOrderEvent WHERE WorkOrderEventTypeId = 1 AND WOID = @p0", incident.Id));
        }

        [Fact]
        public void InvalidFromAddressSkipsTheCycle()
        {
            // The setting is cleared again in finally so later tests keep a usable From address.
            SystemSettings.Set("EmailNotification/FromAddress", "not an address");
            try
            {
                Incident incident = NewOverdueIncident();
                RunMonitorCycle();
                Assert.Equal("Tech A", helpDesk.GetIncident(Session(), incident.Id).AssignedTechnician.Name);
                // With an invalid From address the cycle neither escalates nor records a visit,
                // since LastMonitoredDate stays null.
                Assert.Null(helpDesk.GetWorkOrderLifecycleState(Session(), incident.Id).LastMonitoredDate);
            }
            finally
            {
                SystemSettings.Set("EmailNotification/FromAddress", null);
            }
        }

        [Fact]
        public void UnreadableLifecycleSettingsStillLetTheCycleSendQueuedNotes()
        {
            Incident incident = NewIncident("High", DateTime.Now);
            incident.AddNote(new EmailMessageWorkOrderNote("admin") { ToAddress = "requestor@example.com", Text = "On it", MessageNoteState = MessageNoteState.Queued });
            helpDesk.PersistWorkOrder(session, incident);
            // The monitor keeps its configuration in a private static field; setting it to null
            // makes the next cycle read the unreadable threshold "soon", and the finally block
            // clears it again so later cycles reread the restored setting.
            FieldInfo cached = typeof(WorkOrderLifecycleMonitor).GetField("_workOrderLifecycleConfiguration", BindingFlags.NonPublic | BindingFlags.Static);
            SystemSettings.Set("HelpDesk.WorkOrderLifecycle/MonitoringThreshold", "soon");
            cached.SetValue(null, null);
            try
            {
                RunMonitorCycle();
            }
            finally
            {
                SystemSettings.Set("HelpDesk.WorkOrderLifecycle/MonitoringThreshold", null);
                cached.SetValue(null, null);
            }
            // Even with that setting unreadable, the cycle still sends the queued note.
            Assert.Equal(MessageNoteState.Sent, helpDesk.GetIncident(Session(), incident.Id).MessageNotes.Single().MessageNoteState);
        }

        [Fact]
        public void WorkOrderLockedByAnotherOwnerIsNotEscalated()
        {
            Incident incident = NewOverdueIncident();
            // The lock is held by this test's help desk, so the monitor does not reassign the
            // incident, yet it still records its visit.
            Assert.True(helpDesk.LockIncident(session, incident));
            RunMonitorCycle();
            Assert.Equal("Tech A", helpDesk.GetIncident(Session(), incident.Id).AssignedTechnician.Name);
            Assert.NotNull(helpDesk.GetWorkOrderLifecycleState(Session(), incident.Id).LastMonitoredDate);
        }
    }
}
