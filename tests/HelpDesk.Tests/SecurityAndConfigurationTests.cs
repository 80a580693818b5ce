/*
 * Tests sign-in and rights, component parameters and the system log against the test database. One
 * helper builds work orders as the administrator with the open status; they are then saved or
 * changed under a user's credentials to show which rights each call checks. Configuration values
 * are set in system settings, read through the help desk configuration and cleared in a finally
 * block. The log test uses two sessions so that one can see what the other's transaction does or
 * does not affect.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using BrariVan.Business.HelpDesk;
using BrariVan.Business.HelpDesk.HelpDeskImpl;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Licensing;
using BrariVan.Core.Security;
using BrariVan.Core.SystemLog;
using BrariVan.Utility.Encryption;
using Xunit;
using HD = BrariVan.Business.HelpDesk.HelpDesk;

namespace HelpDesk.Tests
{
    /// <summary>
    /// Sign-in, rights, licence, component parameters and the system log.
    /// </summary>
    public class SecurityAndConfigurationTests : TestDatabase
    {
        /// <summary>
        /// Used both to build work orders and as the technician passed to status changes.
        /// </summary>
        private static readonly TechnicianInfo Admin = new TechnicianInfo("Administrator", "admin");

        private static Incident NewIncident(HD helpDesk, DBSession session)
        {
            // BuildWorkOrder fills in a new incident for the administrator; the summary and open
            // status are set afterwards.
            Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), Admin);
            incident.Summary = "Printer jammed";
            incident.Status = helpDesk.GetOpenWorkOrderStatus(session);
            return incident;
        }

        [Fact]
        public void UserWithoutARightIsRefusedWhereTheComponentChecksIt()
        {
            // With no rights at all, even saving a new incident is refused.
            SecurityCredentials clerk = AddUser("clerk");
            using (HD helpDesk = HelpDesk(clerk))
            using (DBSession session = Session(clerk))
            {
                Assert.Throws<AuthorizationException>(() => helpDesk.PersistWorkOrder(session, NewIncident(helpDesk, session)));
            }

            // Credentials for clerk with the AddWorkOrder right only.
            clerk = AddUser("clerk", "AddWorkOrder");
            using (HD helpDesk = HelpDesk(clerk))
            using (DBSession session = Session(clerk))
            {
                Incident incident = NewIncident(helpDesk, session);
                helpDesk.PersistWorkOrder(session, incident);
                // Adding succeeds, and the incident receives an id.
                Assert.True(incident.Id > 0);

                // Changing a saved work order needs ModifyWorkOrder, saving it again too.
                Assert.Throws<AuthorizationException>(() => helpDesk.PersistWorkOrder(session, incident));
                AuthorizationException refused = Assert.Throws<AuthorizationException>(() => helpDesk.ChangeWorkOrderStatus(session, incident,
                    Admin, helpDesk.GetClosedWorkOrderStatus(session), null, null));
                // The exception carries the user name and the missing right.
                Assert.Equal(new object[] { "clerk", "ModifyWorkOrder" }, refused.Arguments);
                // Refused by id, the work order is not left locked.
                Assert.Throws<AuthorizationException>(() => helpDesk.ChangeWorkOrderStatus(session, incident.Id,
                    Admin, helpDesk.GetClosedWorkOrderStatus(session), null, null));
                Assert.Equal(DBNull.Value, session.Scalar("SELECT LOCKEDBY FROM TASKS WHERE WOID = @p0", incident.Id));
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Assert.Throws<AuthenticationException>(() => SignIn("admin", "wrong"));
            using (Security security = SecurityFactory.GetInstance())
            {
                // A component is refused with a wrong password and accepted with the one derived
                // from its name, and the result is marked as a component.
                Assert.Throws<AuthenticationException>(() => security.Authenticate(new ComponentName("HelpDesk", "wrong")));
                Assert.True(security.Authenticate(new ComponentName("HelpDesk", ComponentEncryption.CreateComponentPassword("HelpDesk"))).IsComponent);
            }
        }

        [Fact]
        public void ComponentParametersFromSystemConfigReachTheConfiguration()
        {
            // Set before the help desk is created, so the configuration read below carries 3 and
            // 7.
            SystemSettings.Set("HelpDesk/WorkOrderCopyRangeMax", "3");
            SystemSettings.Set("HelpDesk/NumberOfWorkOrdersForBatchOperation", "7");
            try
            {
                using (HD helpDesk = HelpDesk())
                using (DBSession session = Session())
                {
                    Assert.Equal(3, HelpDeskConfiguration.GetInstance().WorkOrderCopyRangeMax);
                    Assert.Equal(7, HelpDeskConfiguration.GetInstance().NumberOfWorkOrdersForBatchOperation);

                    Incident incident = NewIncident(helpDesk, session);
                    helpDesk.PersistWorkOrder(session, incident);
                    IdCollection copies;
                    CopyWorkOrderResult result;
                    // Four copies exceed the maximum of 3, and the range error comes back wrapped
                    // in a HelpDeskException.
                    HelpDeskException refused = Assert.Throws<HelpDeskException>(() => helpDesk.TryCopyWorkOrder(session, incident.Id, 4, false, false, out copies, out result));
                    Assert.IsType<ArgumentOutOfRangeException>(refused.InnerException);
                }
            }
            finally
            {
                // Cleared in finally so that a failed assertion does not leave these values
                // behind. A help desk is then built and disposed again, the same step that
                // preceded reading the set values above.
                SystemSettings.Set("HelpDesk/WorkOrderCopyRangeMax", null);
                SystemSettings.Set("HelpDesk/NumberOfWorkOrdersForBatchOperation", null);
                HelpDesk().Dispose();
            }
        }

        [Fact]
        public void SystemLogEntryNeitherStallsACallerInATransactionNorIsLostWithItsRollback()
        {
            using (DBSession session = Session())
            using (DBSession other = Session())
            {
                // With no transaction open, the entry is visible to the other session at once; the
                // count is compared as a long.
                SystemLogHelper.Create(Context.System, EventType.Information, SystemLogCodes.HELPDESK_LIFECYCLE_SETTINGS);
                Assert.Equal(1L, other.Scalar("SELECT COUNT(*) FROM SystemLog WHERE MESSAGEID = @p0", SystemLogCodes.HELPDESK_LIFECYCLE_SETTINGS));

                session.BeginTransaction();
                // Leaves an uncommitted change open in the first session while the next log entry
                // is written.
                session.Execute("UPDATE WorkOrderStatus SET NAME = 'Opened' WHERE WorkOrderStatusId = 1");
                Stopwatch watch = Stopwatch.StartNew();
                SystemLogHelper.Create(Context.System, EventType.Error, SystemLogCodes.HELPDESK_LIFECYCLE_SYSTEM_FAILURE);
                // The log write must return within five seconds despite the open transaction.
                Assert.True(watch.ElapsedMilliseconds < 5000, watch.ElapsedMilliseconds + " ms");
                session.RollbackTransaction();

                // After the rollback the error entry is still there while the status name is back
                // to Open, so the entry was not part of the rolled-back transaction.
                Assert.Equal(1L, other.Scalar("SELECT COUNT(*) FROM SystemLog WHERE MESSAGEID = @p0", SystemLogCodes.HELPDESK_LIFECYCLE_SYSTEM_FAILURE));
                Assert.Equal("Open", other.Scalar("SELECT NAME FROM WorkOrderStatus WHERE WorkOrderStatusId = 1"));
            }
        }
    }
}
