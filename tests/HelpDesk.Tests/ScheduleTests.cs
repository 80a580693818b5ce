/*
 * Exercises scheduled work orders against a test database. Schedules are stored through the help
 * desk, and then either the monitor's cycle or a single scheduler turns each due schedule into an
 * incident copied from an incident template. Shared helpers build a template with technician Tess,
 * store a schedule that is due today, run one scheduler under the monitor component's credentials,
 * reread a schedule through a fresh help desk and session, and count incidents in TASKS. Two
 * nested subclasses expose protected members of the monitor and the monthly scheduler. Tests can
 * then drive a cycle, or ask about readiness at a chosen moment, without waiting.
 */
using System;
using System.IO;
using BrariVan.Business.Administration;
using BrariVan.Business.HelpDesk.HelpDeskImpl.ScheduledWorkOrders;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Security;
using BrariVan.Utility.Encryption;
using Xunit;
using HD = BrariVan.Business.HelpDesk.HelpDesk;

namespace HelpDesk.Tests
{
    public class ScheduleTests : TestDatabase
    {
        /// <summary>
        /// Exposes the protected pre-start notification so a test can prepare the monitor by hand
        /// and then run its cycle directly, since Start is refused in the licence test below.
        /// </summary>
        private class Monitor : WorkOrderScheduleMonitor
        {
            public void PreStart() => PreStartNotification();
        }

        private class Monthly : MonthlyWorkOrderScheduler
        {
            /// <summary>
            /// Built with a default-constructed operating schedule configuration, so readiness in
            /// the monthly test depends on the schedule's own frequency, interval and start time.
            /// </summary>
            public Monthly(WorkOrderSchedule schedule) : base(schedule, new OperatingScheduleConfiguration()) { }

            /// <summary>
            /// Returns only whether the scheduler is ready at the given moment; the scheduled time
            /// it also works out is discarded.
            /// </summary>
            public bool IsReadyAt(DateTime dateTime) => IsReadyToRunCore(dateTime, out DateTime? scheduled);
        }

        /// <summary>
        /// Gives a test a help desk and a connected session, disposed in reverse order (connection,
        /// session, help desk) once the test returns or throws.
        /// </summary>
        private void Run(Action<HD, DBSession> test)
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            using (session.Connect())
                test(helpDesk, session);
        }

        /// <summary>
        /// Signs in as the WorkOrderScheduleMonitor component, whose password is derived from its
        /// name; RunScheduler and the hand-driven monitor both use these credentials.
        /// </summary>
        private static SecurityCredentials MonitorCredentials()
        {
            using (Security security = SecurityFactory.GetInstance())
                return security.Authenticate(new ComponentName("WorkOrderScheduleMonitor", ComponentEncryption.CreateComponentPassword("WorkOrderScheduleMonitor")));
        }

        // An incident template (2 hours, one attachment) and technician "Tess" (rate 30).
        private int Template(HD helpDesk, DBSession session, out int technicianId)
        {
            Technician tess = new Technician { Name = "Tess", Rate = 30 };
            session.Save(tess);
            technicianId = tess.Id;
            IncidentTemplate template = new IncidentTemplate { TemplateName = "Backups", Summary = "Check the backups" };
            // Two hours on the first line item: with Tess's rate of 30, an incident built from
            // this template is charged 2 × 30 = 60, as the daily test asserts.
            template.Invoice.LineItems[0].Hours = 2;
            template = helpDesk.CreateIncidentTemplate(session, template);
            // The attachment's bytes are stored against the template id before the template lists
            // the attachment by name and size; each generated incident later gets its own copy of
            // the file.
            helpDesk.AddWorkOrderAttachment(session, template.Id, "steps.txt", new FileContent(new byte[] { 1, 2 }));
            template.Attachments.Add(new WorkOrderAttachment { Name = "steps.txt", Size = 2 });
            // Persisting again records the attachment entry added above; the returned id is what
            // schedules point to.
            helpDesk.PersistIncidentTemplate(session, template);
            return template.Id;
        }

        /// <summary>
        /// Stores a schedule whose window covers all of today, from midnight to 23:59 (1439 minutes
        /// later), with only today's bit in the weekday mask. For example, Wednesday is DayOfWeek
        /// 3, giving 1 &lt;&lt; 3 = 8. The technician is optional.
        /// </summary>
        private static WorkOrderSchedule Schedule(HD helpDesk, DBSession session, WorkOrderScheduleFrequencyType frequency, int interval, int templateId, int? technicianId = null)
        {
            WorkOrderSchedule schedule = new WorkOrderSchedule
            {
                WorkOrderTemplateId = templateId, TechnicianId = technicianId, FrequencyType = frequency, Interval = interval,
                StartTime = DateTime.Today, EndTime = DateTime.Today.AddMinutes(1439), WeekDays = (WorkOrderScheduleWeekDays)(1 << (int)DateTime.Today.DayOfWeek)
            };
            helpDesk.PersistWorkOrderSchedule(session, schedule);
            return schedule;
        }

        /// <summary>
        /// Runs one scheduler for this schedule alone, outside the monitor, with the operating
        /// schedule configuration read under the monitor's credentials. It works on the object
        /// passed in, so unsaved changes to that object take effect.
        /// </summary>
        private void RunScheduler(WorkOrderSchedule schedule)
        {
            SecurityCredentials credentials = MonitorCredentials();
            WorkOrderSchedulerFactory.CreateScheduler(schedule, Administration.ConfigurationManager.GetOperatingScheduleConfiguration(credentials)).Run(credentials);
        }

        /// <summary>
        /// Reads the schedule back through a separate help desk and session, so the result shows
        /// what was stored, such as the last work order the scheduler recorded, rather than the
        /// caller's object.
        /// </summary>
        private WorkOrderSchedule Reread(WorkOrderSchedule schedule)
        {
            WorkOrderSchedule read = null;
            Run((helpDesk, session) => read = helpDesk.GetWorkOrderSchedule(session, schedule.Id));
            return read;
        }

        /// <summary>
        /// Counts work orders of type 0, the type the incident search test reports for incidents.
        /// </summary>
        private static int Incidents(DBSession session)
        {
            return Convert.ToInt32(session.Scalar("SELECT COUNT(*) FROM TASKS WHERE WorkOrderTypeId = 0"));
        }

        [Fact]
        public void SchedulesArePersistedReadListedAndDeleted() => Run((helpDesk, session) =>
        {
            // Template id 5 is never run here: these schedules are only stored, listed, read and
            // deleted.
            WorkOrderSchedule weekly = Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Weekly, 2, 5);
            WorkOrderSchedule disabled = Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Daily, 1, 5);
            // Turned off and saved again, so only the weekly schedule stays enabled.
            disabled.IsEnabled = false;
            helpDesk.PersistWorkOrderSchedule(session, disabled);

            WorkOrderScheduleCollection enabled = helpDesk.GetAllEnabledWorkOrderSchedules(session);
            // Assert.Single also proves that the disabled daily schedule is left out of the
            // enabled list.
            Assert.Equal(weekly.Id, Assert.Single(enabled).Id);
            WorkOrderSchedule read = Reread(weekly);
            Assert.Equal(WorkOrderScheduleFrequencyType.Weekly, read.FrequencyType);
            Assert.Equal(2, read.Interval);

            helpDesk.DeleteWorkOrderSchedule(session, weekly);
            Assert.Empty(helpDesk.GetAllEnabledWorkOrderSchedules(session));
        });

        [Fact]
        public void MonitorIsRefusedByTheLicenceAndRunsNoCycle() => Run((helpDesk, session) =>
        {
            int technicianId;
            // A due daily schedule with a real template exists, so a count of zero shows that no
            // cycle ran, not that nothing was due.
            Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Daily, 1, Template(helpDesk, session, out technicianId));
            WorkOrderScheduleMonitor monitor = new WorkOrderScheduleMonitor();
            // Under the test licence, Start returns false and leaves the monitor stopped.
            Assert.False(monitor.Start());
            Assert.False(monitor.IsRunning);
            Assert.Equal(0, Incidents(session));
        });

        [Fact]
        public void MonitorCycleMakesAnIncidentForEachDueScheduleFromItsTemplate() => Run((helpDesk, session) =>
        {
            int technicianId, templateId = Template(helpDesk, session, out technicianId);
            // Only the daily schedule names a technician, so its incident is the one checked for
            // assignment and charges.
            WorkOrderSchedule daily = Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Daily, 1, templateId, technicianId);
            Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Hourly, 1, templateId);
            Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Weekly, 1, templateId);
            // For a monthly schedule the interval serves as the day of the month, so today's day
            // makes it due today.
            Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Monthly, DateTime.Today.Day, templateId);

            // The cycle is driven by hand after the pre-start step, because Start is refused by
            // the licence.
            Monitor monitor = new Monitor { Credentials = MonitorCredentials() };
            monitor.PreStart();
            monitor.ExecuteMonitorCycleCore();
            // All four schedules are due today: daily and hourly from midnight, weekly through
            // today's weekday bit and monthly through today's day, which gives one incident each.
            Assert.Equal(4, Incidents(session));

            int dailyIncidentId = Reread(daily).LastWorkOrder.Id;
            Incident incident = helpDesk.GetIncident(session, dailyIncidentId);
            Assert.Equal("Check the backups", incident.Summary);
            // The new incident is expected to have an auto log entry of activity type 0 that reads
            // Activities.
            Assert.Equal("Activities", session.Scalar("SELECT ACTIVITY FROM WorkOrderAutoLogEntry WHERE WOID = @p0 AND ACTIVITYTYPE = 0", dailyIncidentId));
            Assert.Equal("Tess", incident.AssignedTechnicianName);
            // 2 hours at Tess's rate of 30 gives 60.
            Assert.Equal(60, incident.Invoice.LineItems[0].Charge);
            Assert.Equal("steps.txt", Assert.Single(incident.Attachments).Name);
            // The template's attachment file was copied into a folder named after the incident's
            // own id.
            Assert.True(File.Exists(Path.Combine(Folder, "files", "IncidentRepository", incident.Id.ToString(), "steps.txt")));

            // The daily one was made now: it is not due again in the next cycle.
            monitor.ExecuteMonitorCycleCore();
            Assert.Equal(dailyIncidentId, Reread(daily).LastWorkOrder.Id);
        });

        [Fact]
        public void ScheduleNotYetDueOrOutsideOperatingHoursMakesNothing() => Run((helpDesk, session) =>
        {
            int technicianId, templateId = Template(helpDesk, session, out technicianId);
            WorkOrderSchedule later = Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Daily, 1, templateId);
            // Set only on the object in memory, which RunScheduler uses, so a start date of
            // tomorrow means this run creates nothing.
            later.StartDate = DateTime.Today.AddDays(1);
            RunScheduler(later);

            // Operating hours are 08:00-17:00 on weekdays: a daily run at midnight is never in them.
            WorkOrderSchedule closed = Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Daily, 1, templateId);
            // Also changed in memory only; the scheduler run below receives this object.
            closed.ObeyOperatingHours = true;
            RunScheduler(closed);
            // Neither the schedule starting tomorrow nor the run outside operating hours made an
            // incident.
            Assert.Equal(0, Incidents(session));
            closed.ObeyOperatingHours = false;
            // The same schedule without the operating-hours rule is due now and makes one
            // incident.
            RunScheduler(closed);
            Assert.Equal(1, Incidents(session));
        });

        [Fact]
        public void ScheduleWaitsForItsLastWorkOrderToBeCompleted() => Run((helpDesk, session) =>
        {
            int technicianId, templateId = Template(helpDesk, session, out technicianId);
            WorkOrderSchedule schedule = Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Hourly, 1, templateId);
            // With this set, a new work order waits until the last one is completed.
            schedule.ExecuteOnWorkOrderCompletion = true;
            helpDesk.PersistWorkOrderSchedule(session, schedule);
            RunScheduler(schedule);
            int first = helpDesk.GetWorkOrderSchedule(session, schedule.Id).LastWorkOrder.Id;
            // Backdating the first incident's open date by a day puts it well past the one-hour
            // interval, so only the completion rule can hold back the next run.
            session.Execute("UPDATE TASKS SET OPENDATE = @p0 WHERE WOID = @p1", DateTime.Today.AddDays(-1), first);

            // Reread so the scheduler sees the last work order recorded by the first run.
            RunScheduler(Reread(schedule));
            // Still one incident, because the first is not completed.
            Assert.Equal(1, Incidents(session));

            // Marking it completed (a completion date and COMPFLAG 'Y') lets the next run create
            // the second incident.
            session.Execute("UPDATE TASKS SET COMPLETED = @p0, COMPFLAG = 'Y' WHERE WOID = @p1", DateTime.Today.AddDays(-1), first);
            RunScheduler(Reread(schedule));
            Assert.Equal(2, Incidents(session));
        });

        [Fact]
        public void WeeklyScheduleRunsOnEachSelectedDayOnce() => Run((helpDesk, session) =>
        {
            int technicianId, templateId = Template(helpDesk, session, out technicianId);
            WorkOrderSchedule schedule = Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Weekly, 1, templateId);
            // 127 sets the seven bits 1 << 0 through 1 << 6, so under the mapping used in Schedule
            // every day of the week is selected.
            schedule.WeekDays = (WorkOrderScheduleWeekDays)127;
            helpDesk.PersistWorkOrderSchedule(session, schedule);
            RunScheduler(schedule);
            // The first incident is backdated to yesterday, so today counts as a selected day with
            // no work order yet.
            session.Execute("UPDATE TASKS SET OPENDATE = @p0 WHERE WOID = @p1", DateTime.Today.AddDays(-1), Reread(schedule).LastWorkOrder.Id);

            RunScheduler(Reread(schedule));
            // This second run follows the incident just made on the same day and creates nothing,
            // leaving two in total.
            RunScheduler(Reread(schedule));
            Assert.Equal(2, Incidents(session));
        });

        [Fact]
        public void MissingTemplateDisablesTheScheduleAndMissingTechnicianIsLogged() => Run((helpDesk, session) =>
        {
            // No template with id 999 is created in this test.
            WorkOrderSchedule orphan = Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Daily, 1, 999);
            RunScheduler(orphan);
            Assert.Equal(0, Incidents(session));
            // Instead of making an incident, the run stores the schedule as disabled.
            Assert.Equal(0, Convert.ToInt32(session.Scalar("SELECT ISENABLED FROM WorkOrderSchedule WHERE WorkOrderScheduleId = @p0", orphan.Id)));

            int technicianId, templateId = Template(helpDesk, session, out technicianId);
            // No technician with id 999 is saved, yet the incident is still created, and exactly
            // one log entry with message id 8481 is written.
            WorkOrderSchedule noTechnician = Schedule(helpDesk, session, WorkOrderScheduleFrequencyType.Daily, 1, templateId, 999);
            RunScheduler(noTechnician);
            Assert.Equal(1, Incidents(session));
            Assert.Equal(1, Convert.ToInt32(session.Scalar("SELECT COUNT(*) FROM SystemLog WHERE MESSAGEID = 8481")));
        });

        [Fact]
        public void MonthlyScheduleForADayAShortMonthLacksRunsOnItsLastDay()
        {
            // Interval 31 asks for the 31st of each month, with a start time of 09:00. February
            // 2023 has 28 days, so the run falls on the 28th and is ready at 10:00, while the 27th
            // is not ready.
            Monthly scheduler = new Monthly(new WorkOrderSchedule { FrequencyType = WorkOrderScheduleFrequencyType.Monthly, Interval = 31, StartTime = new DateTime(2000, 1, 1, 9, 0, 0) });
            Assert.True(scheduler.IsReadyAt(new DateTime(2023, 2, 28, 10, 0, 0)));
            Assert.False(scheduler.IsReadyAt(new DateTime(2023, 2, 27, 10, 0, 0)));
        }
    }
}
