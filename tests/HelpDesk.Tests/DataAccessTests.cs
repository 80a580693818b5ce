/*
 * Covers child sessions that share their parent's transaction, and one user's lock refusing
 * another user across two help desk components. It also covers the lifecycle monitor moving
 * overdue alarm dates written by raw SQL. Results are read through a separate or a fresh session,
 * so only stored state counts.
 */
using System;
using System.Reflection;
using BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;
using BrariVan.Utility.Encryption;
using Xunit;
using HD = BrariVan.Business.HelpDesk.HelpDesk;

namespace HelpDesk.Tests
{
    /// <summary>
    /// The data access rules the jobs rest on: child sessions, locks, and dates in the given SQL.
    /// </summary>
    public class DataAccessTests : TestDatabase
    {
        [Fact]
        public void ChildSessionChangesCommitAndRollBackWithTheParent()
        {
            using (DBSession session = Session())
            using (DBSession other = Session())
            {
                session.BeginTransaction();
                // The child is opened after the parent's BeginTransaction, and its change to
                // status 1 is committed by the parent's commit.
                DBSession child = session.OpenChild();
                child.Get<WorkOrderStatus>(1).Name = "Opened";
                session.CommitTransaction();
                Assert.Equal("Opened", other.Scalar("SELECT NAME FROM WorkOrderStatus WHERE WorkOrderStatusId = 1"));

                session.BeginTransaction();
                child = session.OpenChild();
                WorkOrderStatus status = new WorkOrderStatus { Name = "Waiting", SystemStatus = WorkOrderSystemStatus.Open };
                child.Save(status);
                // Saving through the child assigns an id before the parent decides.
                Assert.True(status.Id > 0);
                session.RollbackTransaction();
                // Rolling back the parent discards the child's insert, so the other session finds
                // no such row.
                Assert.Equal(0L, other.Scalar("SELECT COUNT(*) FROM WorkOrderStatus WHERE NAME = 'Waiting'"));
            }
        }

        [Fact]
        public void LockHeldByOneOwnerRefusesAnotherUntilReleased()
        {
            SecurityCredentials clerk = AddUser("clerk");
            using (HD helpDesk = HelpDesk())
            using (HD clerkDesk = HelpDesk(clerk))
            using (DBSession session = Session())
            using (DBSession clerkSession = Session(clerk))
            {
                // BuildWorkOrder returns a WorkOrder, so the result is cast back to Incident.
                Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), new TechnicianInfo("Administrator", "admin"));
                incident.Summary = "Locked";
                incident.Status = helpDesk.GetOpenWorkOrderStatus(session);
                helpDesk.PersistWorkOrder(session, incident);

                Assert.True(helpDesk.GetWorkOrder(session, incident.Id, true).WasLocked);
                WorkOrder theirs = clerkDesk.GetWorkOrder(clerkSession, incident.Id, true);
                Assert.False(theirs.WasLocked);
                // The clerk's retrieve fails to lock and reports the first session's lock owner.
                Assert.Equal(session.LockOwner, theirs.LockedBy);
                Assert.False(clerkDesk.LockWorkOrder(clerkSession, theirs));

                Assert.True(helpDesk.UnlockWorkOrder(session, incident));
                // Once the first owner unlocks, the clerk can lock the same loaded object, and the
                // owner becomes the clerk session's.
                Assert.True(clerkDesk.LockWorkOrder(clerkSession, theirs));
                Assert.Equal(clerkSession.LockOwner, theirs.LockedBy);
            }
        }

        [Fact]
        public void LifecycleMonitorMovesTheOverdueAlarmDateByExactlyOneDay()
        {
            DateTime now = DateTime.Now;
            // Truncates to whole seconds, for example 12:00:00.750 becomes 12:00:00, so the exact
            // equality checks after the round trip through the database compare whole-second
            // values.
            now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            int due, outsideThreshold, notYetDue;
            using (DBSession session = Session())
            {
                // Overdue two days ago and monitored an hour ago: the one cycle moves the alarm
                // forward by exactly one day, to one day ago.
                due = OverdueWorkOrder(session, now.AddDays(-2), now.AddHours(-1));
                // Alarm 50 days ago and last monitored 40 days ago: the alarm is left unchanged.
                outsideThreshold = OverdueWorkOrder(session, now.AddDays(-50), now.AddDays(-40));
                // Alarm an hour ahead is not yet due and stays put.
                notYetDue = OverdueWorkOrder(session, now.AddHours(1), now.AddHours(-1));
            }

            SecurityCredentials monitorCredentials;
            using (Security security = SecurityFactory.GetInstance())
            {
                // The monitor signs in as a component, using the password built for its component
                // name.
                monitorCredentials = security.Authenticate(new ComponentName("WorkOrderLifecycleMonitor",
                    ComponentEncryption.CreateComponentPassword("WorkOrderLifecycleMonitor")));
            }
            // The monitor caches its configuration in this private static field. Clearing it
            // through reflection makes the next cycle read the recurring setting, and clearing it
            // again in finally makes later runs read the restored value.
            FieldInfo cachedConfiguration = typeof(WorkOrderLifecycleMonitor).GetField("_workOrderLifecycleConfiguration", BindingFlags.NonPublic | BindingFlags.Static);
            SystemSettings.Set("HelpDesk.WorkOrderLifecycle/NotificationFrequency.TaskOverdue", "Recurring");
            cachedConfiguration.SetValue(null, null);
            try
            {
                // Runs one monitor cycle synchronously on this thread.
                new WorkOrderLifecycleMonitor(monitorCredentials).ExecuteMonitorCycleCore();
            }
            finally
            {
                SystemSettings.Set("HelpDesk.WorkOrderLifecycle/NotificationFrequency.TaskOverdue", null);
                cachedConfiguration.SetValue(null, null);
            }

            using (DBSession session = Session())
            {
                Assert.Equal(now.AddDays(-1), AlarmDate(session, due));
                Assert.Equal(now.AddDays(-50), AlarmDate(session, outsideThreshold));
                Assert.Equal(now.AddHours(1), AlarmDate(session, notYetDue));
            }
        }

        private static int OverdueWorkOrder(DBSession session, DateTime alarmDate, DateTime lastMonitoredDate)
        {
            session.Execute("INSERT INTO TASKS (WorkOrderTypeId, SUMMARY, PolicyOverdueAlarmDate) VALUES (0, 'Overdue', @p0)", alarmDate);
            // last_insert_rowid() is SQLite's id of the row just inserted on this connection.
            int id = Convert.ToInt32(session.Scalar("SELECT last_insert_rowid()"));
            session.Execute("INSERT INTO WorkOrderLifecycleState (WOID, LastMonitoredDate) VALUES (@p0, @p1)", id, lastMonitoredDate);
            // Adds an event for the work order, dated at its alarm date.
            session.Execute("INSERT INTO WorkOrderEvent (WOID, WorkOrderEventTypeId, DATEOCCURRED) VALUES (@p0, 2, @p1)", id, alarmDate);
            return id;
        }

        private static DateTime AlarmDate(DBSession session, int id)
        {
            // The stored date is a Julian day number read as a double and converted back to a
            // DateTime.
            return DatabaseDialectHelper.FromJulian((double)session.Scalar("SELECT PolicyOverdueAlarmDate FROM TASKS WHERE WOID = @p0", id));
        }
    }
}
