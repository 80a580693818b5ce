/*
 * Tests the help desk's billing and schedule arithmetic against the test database. A line item
 * takes its rate from its technician, and its charge is hours times rate. A saved assignment whose
 * billing changed rewrites its incident's stored charge. Times are added either on the calendar or
 * within operating hours. Each test runs inside Run, which supplies one help desk and one
 * connected session; the save-and-reload test calls Run twice so its second half works with fresh
 * objects.
 */
using System;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;
using Xunit;
using HD = BrariVan.Business.HelpDesk.HelpDesk;

namespace HelpDesk.Tests
{
    public class BillingTests : TestDatabase
    {
        /// <summary>
        /// Opens the help desk, then the session, then the session's connection, and keeps all
        /// three for the whole test body. The using blocks dispose them in reverse order.
        /// </summary>
        private void Run(Action<HD, DBSession> test)
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            using (session.Connect())
                test(helpDesk, session);
        }

        /// <summary>
        /// Saves a technician row with the given hourly rate. It returns only a TechnicianInfo
        /// carrying the name, so the tests rely on the help desk finding the rate by name.
        /// </summary>
        private static TechnicianInfo Technician(DBSession session, string name, double rate)
        {
            session.Save(new Technician { Name = name, Rate = rate });
            return new TechnicianInfo(name);
        }

        /// <summary>
        /// Reads the stored CHARGE of the TASKS row for the work order id straight from the
        /// database. This bypasses the objects held in memory.
        /// </summary>
        private static double Charge(DBSession session, int workOrderId)
        {
            return Convert.ToDouble(session.Scalar("SELECT CHARGE FROM TASKS WHERE WOID = @p0", workOrderId));
        }

        [Fact]
        public void LineItemTakesHoursRateAndChargeFromItsTechnician() => Run((helpDesk, session) =>
        {
            // Ann bills 40 and Bob 50; every charge below is hours times the rate of the
            // technician assigned at that moment.
            TechnicianInfo ann = Technician(session, "Ann", 40), bob = Technician(session, "Bob", 50);
            Assert.Equal(40, helpDesk.GetTechnicianRate(session, ann));
            // A name with no technician row yields null rather than an exception.
            Assert.Null(helpDesk.GetTechnicianRate(session, new TechnicianInfo("Nobody")));

            Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), ann);
            incident.Invoice.LineItems[0].Hours = 2;
            helpDesk.PersistWorkOrder(session, incident);
            incident = helpDesk.GetIncident(session, incident.Id, true);
            // After the save and reload, CalculateBilling fills in the rate from Ann: 2 hours × 40
            // = 80.
            helpDesk.CalculateBilling(session, incident);
            Assert.Equal(40, incident.Invoice.LineItems[0].Rate);
            Assert.Equal(80, incident.Invoice.LineItems[0].Charge);

            incident.Invoice.LineItems[0].Hours = 3;
            // HandleHoursChange recomputes the charge without another CalculateBilling call: 3 ×
            // 40 = 120.
            helpDesk.HandleHoursChange(session, incident);
            Assert.Equal(120, incident.Invoice.LineItems[0].Charge);
            incident.AssignedTechnician = bob;
            // Changing the technician re-reads the rate, so the same 3 hours become 3 × 50 = 150.
            helpDesk.HandleAssignedTechnicianChanged(session, incident);
            Assert.Equal(150, incident.Invoice.LineItems[0].Charge);

            Assignment assignment = (Assignment)helpDesk.BuildWorkOrder(helpDesk.BuildAssignment(incident), ann);
            assignment.Invoice.LineItems[0].Hours = 1.5;
            // CalculateBilling also accepts the policy-fields wrapper; the assignment assigned to
            // Ann gives 1.5 × 40 = 60.
            helpDesk.CalculateBilling(session, assignment.WorkOrderPolicyFieldsWrapper);
            Assert.Equal(60, assignment.Invoice.LineItems[0].Charge);
        });

        [Fact]
        public void SavedAssignmentWithChangedBillingRecalculatesItsIncidentAndUnchangedDoesNot()
        {
            // These ids are captured outside the lambdas so the second Run can reload the rows
            // written by the first.
            int incidentId = 0, assignmentId = 0;
            Run((helpDesk, session) =>
            {
                TechnicianInfo ann = Technician(session, "Ann", 40);
                Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), ann);
                helpDesk.PersistWorkOrder(session, incident);
                Assignment assignment = (Assignment)helpDesk.BuildWorkOrder(helpDesk.BuildAssignment(incident), ann);
                assignment.Invoice.LineItems[0].Hours = 2;
                helpDesk.HandleAssignmentBillingChanged(session, assignment);
                helpDesk.PersistWorkOrder(session, assignment);
                // Persisting the assignment wrote its 2 × 40 = 80 into the owning incident's
                // stored charge.
                Assert.Equal(80, Charge(session, incident.Id));
                // Overwrites the incident's charge with 5 as a marker; any recalculation during
                // the next save would replace it.
                session.Execute("UPDATE TASKS SET CHARGE = 5 WHERE WOID = @p0", incident.Id);
                incidentId = incident.Id;
                assignmentId = assignment.Id;
            });
            Run((helpDesk, session) =>
            {
                Assignment assignment = helpDesk.GetAssignment(session, assignmentId, true);
                assignment.Summary = "No billing change";
                helpDesk.PersistWorkOrder(session, assignment);
                // The marker survives, so saving an assignment whose billing did not change leaves
                // the incident's charge alone.
                Assert.Equal(5, Charge(session, incidentId));

                assignment.Invoice.LineItems[0].Hours = 3;
                helpDesk.HandleHoursChange(session, assignment);
                helpDesk.PersistWorkOrder(session, assignment);
                // After an hours change the save recalculates the incident from the assignment: 3
                // × 40 = 120 replaces the marker.
                Assert.Equal(120, Charge(session, incidentId));
            });
        }

        [Fact]
        public void AssignmentWithoutTechnicianKeepsItsBilling() => Run((helpDesk, session) =>
        {
            Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), Technician(session, "Ann", 12));
            helpDesk.PersistWorkOrder(session, incident);
            // The assignment names Ann through a fresh TechnicianInfo, so her rate of 12 is found
            // by name: 3 × 12 = 36.
            Assignment assignment = (Assignment)helpDesk.BuildWorkOrder(helpDesk.BuildAssignment(incident), new TechnicianInfo("Ann"));
            assignment.Invoice.LineItems[0].Hours = 3;
            helpDesk.HandleAssignmentBillingChanged(session, assignment);
            Assert.Equal(36, assignment.Invoice.LineItems[0].Charge);

            assignment.AssignedTechnician = null;
            // With no technician the handler keeps the last rate and charge (12 and 36) instead of
            // clearing them.
            helpDesk.HandleAssignmentBillingChanged(session, assignment);
            Assert.Equal(12, assignment.Invoice.LineItems[0].Rate);
            Assert.Equal(36, assignment.Invoice.LineItems[0].Charge);
        });

        [Fact]
        public void MasterScheduleGivesOperatingDaysHoursAndHolidays() => Run((helpDesk, session) =>
        {
            OperatingSchedule schedule = helpDesk.GetMasterSchedule(session);
            Assert.Equal("08:00", schedule.OpeningTime);
            Assert.Equal("17:00", schedule.ClosingTime);
            // Masking with Monday|Saturday leaves only Monday, which checks that Monday is an
            // operating day and Saturday is not.
            Assert.Equal(OperatingWeekDays.Monday, schedule.OperatingDays & (OperatingWeekDays.Monday | OperatingWeekDays.Saturday));
            session.Save(new Holiday { OperatingScheduleId = schedule.Id, Name = "Spring", Date = new DateTime(2024, 3, 11) });
            // Exactly one holiday is expected, so the schedule starts with none, and a freshly
            // read schedule includes the new row.
            Assert.Single(helpDesk.GetMasterSchedule(session).Holidays);
        });

        [Fact]
        public void TimeIsAddedStraightThroughOrWithinOperatingHours() => Run((helpDesk, session) =>
        {
            DateTime friday = new DateTime(2024, 3, 8, 16, 0, 0);
            // With the last argument false, days, hours and minutes are added straight through:
            // Friday 16:00 plus 1 day 2:30 is Saturday 18:30.
            Assert.Equal(friday.AddDays(1).AddHours(2).AddMinutes(30), helpDesk.AddTimeToDateTime(session, friday, 1, 2, 30, false));
            // Weekdays 08:00-17:00: Friday 16:00 + 2 hours is Monday 09:00.
            Assert.Equal(new DateTime(2024, 3, 11, 9, 0, 0), helpDesk.AddTimeToDateTime(session, friday, 0, 2, 0, true));

            // Making that Monday a holiday pushes the same 2 hours to Tuesday: one hour on Friday
            // (16:00 to 17:00), then one hour from Tuesday 08:00, ending at 09:00.
            session.Save(new Holiday { OperatingScheduleId = helpDesk.GetMasterSchedule(session).Id, Name = "Monday off", Date = new DateTime(2024, 3, 11) });
            Assert.Equal(new DateTime(2024, 3, 12, 9, 0, 0), helpDesk.AddTimeToDateTime(session, friday, 0, 2, 0, true));
        });
    }
}
