/*
 * Runs one monitor-service cycle with three steps: lifecycle rules over work orders, then overdue
 * alarm dates, then queued email message notes. ExecuteMonitorCycleCore runs the cycle only when
 * the system From address is valid. ExecuteMonitorCycleInternal then needs non-null credentials
 * and runs the rules pass only if lifecycle policies exist. Candidate lifecycle states are loaded
 * in one session, and each is processed in its own session and transaction, so a failing state
 * rolls back alone. Configuration objects are cached in static fields shared by every instance,
 * and the two email caches are cleared after each cycle. The IsRunning flag from the base class is
 * checked before each work order and each note, so a stop request ends a loop between items.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using BrariVan.Business.Administration;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.Configuration;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Localization;
using BrariVan.Core.Rules;
using BrariVan.Core.ServiceManagement;
using BrariVan.Core.SessionManagement;
using BrariVan.Core.SystemLog;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    /// <summary>
    /// The overrides below give the base class the service name, login name and password, and a
    /// minimum sleep interval. Credentials, IsRunning and IsRequestedMonitorCycle are read from the
    /// base.
    /// </summary>
    public class WorkOrderLifecycleMonitor : MonitorServiceSessionBase
    {
        /// <summary>
        /// Returned by MonitorLoginName.
        /// </summary>
        private static readonly string _loginName = "WorkOrderLifecycleMonitor";
        private static readonly string _loginPassword = "ENCRYPTED_MONITOR_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// These four static caches start null and are filled by their matching properties on first
        /// read. A null cache is read again on the next access.
        /// </summary>
        private static LoggingCategory _workOrderLifecycleMonitorLoggingCategory;
        private static WorkOrderLifecycleConfiguration _workOrderLifecycleConfiguration;
        private static EmailNotificationsConfiguration _emailNotificationsConfiguration;
        private static EmailMonitorSettingsConfiguration _emailMonitorSettingsConfiguration;
        /// <summary>
        /// Adds 1 to PolicyOverdueAlarmDate on every TASKS row of each work order that qualifies,
        /// including that work order's completed tasks, because the outer filter is only on WOID. A
        /// work order qualifies when it has an open task (COMPFLAG and COMPLETED both null) and a
        /// WorkOrderEvent of type 2. Its lifecycle state must also be last monitored after {0} and
        /// after that open task's alarm date. UpdateOverdueAlarmDates fills {0} with the threshold
        /// date.
        /// </summary>
        private static readonly string UpdateOverdueWorkOrdersQueryString = 
            "UPDATE TASKS "
            + "SET PolicyOverdueAlarmDate = PolicyOverdueAlarmDate + 1 "
            + "WHERE WOID IN ( "
            + "SELECT DISTINCT t.WOID "
            + "FROM TASKS t "
            + "JOIN vWorkOrderLifecycleState ls ON ls.WOID = t.WOID "
            + "JOIN WorkOrderEvent woe ON woe.woid = ls.WOID AND woe.WorkOrderEventTypeId = 2 "
            + "WHERE t.COMPFLAG IS NULL AND t.COMPLETED IS NULL "
            + "AND ls.LastMonitoredDate > {0} "
            + "AND ls.LastMonitoredDate > t.PolicyOverdueAlarmDate)"; 

        /// <summary>
        /// Holds the last threshold read from configuration. If configuration cannot be loaded, the
        /// previous value is kept, which is TimeSpan.Zero before any successful read.
        /// </summary>
        private TimeSpan _monitoringThreshold;

        public override string ServiceName => ServicesNames.WorkOrderMonitor;

        /// <summary>
        /// Created lazily on first use and then reused by every log call in this class.
        /// </summary>
        public static LoggingCategory WorkOrderMonitorServiceLoggingCategory
        {
            get
            {
                if (_workOrderLifecycleMonitorLoggingCategory == null)
                {
                    _workOrderLifecycleMonitorLoggingCategory = new LoggingCategory(ServicesNames.WorkOrderMonitor);
                }

                return _workOrderLifecycleMonitorLoggingCategory;
            }
        }

        /// <summary>
        /// On the first successful read the configuration is cached for the life of the process.
        /// ExecuteMonitorCycleCore never clears this cache, unlike the email caches.
        /// </summary>
        public static WorkOrderLifecycleConfiguration WorkOrderLifecycleConfiguration
        {
            get
            {
                try
                {
                    if (_workOrderLifecycleConfiguration == null)
                    {
                        _workOrderLifecycleConfiguration = BrariVan.Business.HelpDesk.ConfigurationManager.WorkOrderLifecycleConfiguration;
                    }
                }
                catch (Exception ex)
                {
                    // On failure this getter logs and writes a system log entry, then returns
                    // null. The field stays null, so the next access tries the load again.
                    Log.Error(WorkOrderMonitorServiceLoggingCategory, ex, "Could not retrieve monitor configuration");

                    SystemLogHelper.Create(Context.System, EventType.Error, SystemLogCodes.HELPDESK_LIFECYCLE_SETTINGS, new string[0], ErrorUtility.GetExceptionReport(ex));
                }

                return _workOrderLifecycleConfiguration;
            }
        }

        /// <summary>
        /// Read by IsSystemFromAddressValid. A failed load is only logged here and returns null,
        /// which makes the From address check fail.
        /// </summary>
        public static EmailNotificationsConfiguration EmailNotificationsConfiguration
        {
            get
            {
                try
                {
                    if (_emailNotificationsConfiguration == null)
                    {
                        _emailNotificationsConfiguration = BrariVan.Business.Administration.Administration.ConfigurationManager.EmailNotificationConfiguration;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(WorkOrderMonitorServiceLoggingCategory, ex, "Could not retrieve EmailNotificationConfiguration configuration");
                }

                return _emailNotificationsConfiguration;
            }
        }

        /// <summary>
        /// Cached only until the end of the current cycle, when ExecuteMonitorCycleCore sets the
        /// field back to null.
        /// </summary>
        public static EmailMonitorSettingsConfiguration EmailMonitorSettingsConfiguration
        {
            get
            {
                try
                {
                    if (_emailMonitorSettingsConfiguration == null)
                    {
                        _emailMonitorSettingsConfiguration = BrariVan.Business.HelpDesk.ConfigurationManager.EmailMonitorConfiguration;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(WorkOrderMonitorServiceLoggingCategory, ex, "Could not retrieve EmailMonitorSettingsConfiguration configuration");
                }

                return _emailMonitorSettingsConfiguration;
            }
        }

        protected override string MonitorLoginName => WorkOrderLifecycleMonitor._loginName;

        protected override string MonitorLoginPassword => WorkOrderLifecycleMonitor._loginPassword;

        /// <summary>
        /// Re-reads the threshold from configuration on every access, so a changed setting takes
        /// effect on the next work order. When the configuration is null, the last stored value is
        /// returned.
        /// </summary>
        protected TimeSpan MonitoringThreshold
        {
            get
            {
                var configuration = WorkOrderLifecycleConfiguration;
                if (configuration != null)
                {
                    this._monitoringThreshold = configuration.MonitoringThreshold;
                }

                return this._monitoringThreshold;
            }
        }

        /// <summary>
        /// Passed to the base class as the shortest pause allowed between cycles.
        /// </summary>
        protected override TimeSpan MinimumMonitorCycleSleepInterval => TimeSpan.FromMinutes(1.0);

        public WorkOrderLifecycleMonitor()
        {
        }

        /// <summary>
        /// When this constructor is not used, Credentials may still be null when a cycle runs, and
        /// ExecuteMonitorCycleInternal then returns without doing anything.
        /// </summary>
        public WorkOrderLifecycleMonitor(BrariVan.Core.Credential.SecurityCredentials credentials) : this()
        {
            base.Credentials = credentials;
        }

        /// <summary>
        /// Skips all monitoring when the From address is missing or invalid. The email caches are
        /// cleared whether or not the cycle ran, so a corrected From address is picked up on the
        /// next cycle.
        /// </summary>
        public override void ExecuteMonitorCycleCore()
        {
            if (this.IsSystemFromAddressValid())
            {
                this.ExecuteMonitorCycleInternal();
            }

            // Clear the config cache data after a monitor loop so new email settings and SMTP configuration
            // don't need a restart of the BrariVan Monitor Service.
            _emailMonitorSettingsConfiguration = null;
            _emailNotificationsConfiguration = null;
        }

        /// <summary>
        /// Runs three steps in order: per-state lifecycle monitoring (only when policies exist),
        /// the overdue alarm update, then sending queued message notes. The last two run even when
        /// no policies exist.
        /// </summary>
        private void ExecuteMonitorCycleInternal()
        {
            if (base.Credentials == null)
            {
                return;
            }

            // The "no policies" warning goes to the system log only when this cycle was explicitly
            // requested. Otherwise every periodic cycle would add a log entry.
            if (this.HavePoliciesBeenCreated(base.IsRequestedMonitorCycle))
            {
                try
                {
                    // Loaded in a session that is closed before the loop, so each state is later
                    // re-saved through its own session.
                    WorkOrderLifecycleStateCollection workOrderLifecycleStates = this.GetWorkOrderLifecycleStatesForMonitoring();

                    Log.Debug("Loaded {0} WorkOrderLifecycleStates to monitor.", workOrderLifecycleStates.Count);

                    // Runs once per cycle, before any state is evaluated, so rule evaluation in
                    // the loop checks the WorkOrderLifecycle policy cache for staleness first.
                    using (var rule = BrariVan.Core.Rules.RulesFactory.GetInstance(this.Credentials))
                    {
                        rule.ForcePolicyCacheStaleCheck("WorkOrderLifecycle");
                    }

                    // One transaction for each Lifecycle state.
                    foreach (WorkOrderLifecycleState workOrderLifecycleState in workOrderLifecycleStates)
                    {
                        // The session is opened after the IsRunning check, so a stop request
                        // breaks out of the loop before the next state's session is opened.
                        if (!base.IsRunning)
                        {
                            break;
                        }

                        // A fresh session per state keeps a failure or rollback for one work order
                        // from touching the others.
                        var dbSession = DBSession.OpenNew(base.Credentials);

                        using (dbSession = dbSession.Connect())
                        {
                            try
                            {
                                try
                                {
                                    // Rule processing and saving the updated state share this
                                    // transaction, so a rule failure also discards the new
                                    // LastMonitoredDate.
                                    dbSession.BeginTransaction();

                                    if (IsWorkOrderWithinMonitoringThreshold(workOrderLifecycleState))
                                    {
                                        this.MonitorWorkOrder(dbSession, workOrderLifecycleState);
                                    }
                                    else
                                    {
                                        Log.Debug(WorkOrderMonitorServiceLoggingCategory, "Work order ID {0} was skipped for rules processing due to falling outside of the monitoring threshold.  However, the last monitor date is being set to the current date/time.", workOrderLifecycleState.Id);
                                    }

                                    // Set even for skipped states. For example, with a 7-day
                                    // threshold, a state last monitored 10 days ago is skipped
                                    // today but saved with today's date. It then falls inside the
                                    // threshold on the next cycle.
                                    workOrderLifecycleState.LastMonitoredDate = DateTime.Now;

                                    using (var helpDesk = Business.HelpDesk.HelpDeskFactory.GetInstance(dbSession.Credentials))
                                    {
                                        helpDesk.PersistWorkOrderLifecycleState(dbSession, workOrderLifecycleState);
                                    }

                                    dbSession.CommitTransaction();
                                }
                                catch (Exception e)
                                {
                                    // Rollback is attempted only when a transaction is open. A
                                    // rollback failure is logged on its own so that the original
                                    // exception is still logged below.
                                    if (dbSession.CurrentTransaction != null)
                                    {
                                        try
                                        {
                                            dbSession.RollbackTransaction();
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.Error(WorkOrderMonitorServiceLoggingCategory, ex, "A problem occurred while rolling back a transaction when processing work order with id {0}", workOrderLifecycleState.Id);
                                        }
                                    }

                                    Log.Error(WorkOrderMonitorServiceLoggingCategory, e, "A problem occurred while monitoring the lifecycle of work order with id {0}", workOrderLifecycleState.Id);

                                    // The work order id is passed as the substitution argument of
                                    // the system log message.
                                    SystemLogHelper.Create(Context.System, EventType.Error, SystemLogCodes.HELPDESK_LIFECYCLE_WORKORDER_FAILURE, new string[] { workOrderLifecycleState.Id.ToString() }, ErrorUtility.GetExceptionReport(e));
                                }
                            }
                            finally
                            {
                                // Runs whether the state succeeded or failed, before the next
                                // state opens its session.
                                if (dbSession != null)
                                {
                                    dbSession.Close();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached when loading states, the policy-cache check, or opening or
                    // connecting a session throws. When this happens in the loop, the remaining
                    // states are not processed this cycle.
                    Log.Error(WorkOrderMonitorServiceLoggingCategory, ex, "A unexpected problem occurred while executing the work order monitor.");

                    SystemLogHelper.Create(Context.System, EventType.Error, SystemLogCodes.HELPDESK_LIFECYCLE_SYSTEM_FAILURE, new string[0], ErrorUtility.GetExceptionReport(ex));
                }
            }

            // Runs even when no lifecycle policies exist; the method decides for itself whether to
            // do anything.
            this.UpdateOverdueAlarmDates();

            try
            {
                // Keep this as a separate transaction than the LifecycleState monitoring.  If it fails because of something
                // in the monitoring that doesn't have to do with this its uneccessary for it to bail.
                var dbSession = DBSession.OpenNew(base.Credentials);
                // The help desk instance is created from the session's credentials before the
                // session connects, and it is disposed after the session is closed.
                using (var helpDesk = HelpDeskFactory.GetInstance(dbSession.Credentials))
                {
                    try
                    {
                        using (dbSession = dbSession.Connect())
                        {
                            // Each queued note is handled in turn on this one connection, with no
                            // transaction.
                            WorkOrderNoteCollection queuedNotes = helpDesk.GetQueuedMessageNotes(dbSession);

                            Log.Debug("Loaded {0} EmailMessageWorkOrderNotes to monitor.", queuedNotes.Count);

                            foreach (EmailMessageWorkOrderNote messageNote in queuedNotes)
                            {
                                if (base.IsRunning == false)
                                {
                                    break;
                                }

                                // Starts as Sent and is switched to SendFailure only by the catch
                                // below, so a note is marked Sent only if the send call returned
                                // without throwing.
                                MessageNoteState noteState = MessageNoteState.Sent;
                                try
                                {
                                    helpDesk.SendWorkOrderMessageNoteNotification(dbSession, messageNote);
                                }
                                catch (Exception ex)
                                {
                                    noteState = MessageNoteState.SendFailure;
                                    String newNote;
                                    LocalizedString errorMessage;
                                    string logMessage;
                                    // The recipient case is chosen by the inner exception's type.
                                    // Any other failure, including one with no inner exception,
                                    // takes the else branch.
                                    if (ex.InnerException is SmtpFailedRecipientException || ex.InnerException is SmtpFailedRecipientsException)
                                    {
                                        // Handles the Failure case where one or more recipients is invalid address or given SMTP Server issue.
                                        String failedRecipients;
                                        // For example, two rejected recipients come back joined
                                        // with "; ", and that string fills {0} in the localized
                                        // prefix.
                                        failedRecipients = GetFailedRecipientsFromException(ex);
                                        newNote = Localization.GetDefaultLocalizer().GetLabelLocalized(8542, "Failed to send message note to one or more recipients: {0}.");
                                        newNote = string.Format(newNote, failedRecipients);
                                        // The failure text is put before the original note text
                                        // with a blank line between, so the saved note shows why
                                        // it was not delivered.
                                        messageNote.Text = newNote + Environment.NewLine + Environment.NewLine + messageNote.Text;

                                        Log.WarnForce(WorkOrderMonitorServiceLoggingCategory, ex.InnerException, "Failed to send a queued message note in Work Order {0} to one or more recipients.  To: {1}, CC: {2}, Subject: {3}, Failed Recipient(s): {4}", messageNote.Parent.Id, messageNote.ToAddress, messageNote.CcAddress, messageNote.MessageSubject, failedRecipients);
                                        // Label 8543 is looked up with the English text as
                                        // fallback, then formatted with the same five values as
                                        // the warning above.
                                        logMessage = Localization.GetDefaultLocalizer().GetLabelLocalized(8543, "Failed to send a queued message note in Work Order {0} to one or more recipients.  To: {1}, CC: {2}, Subject: {3}, Failed Recipient(s): {4}.");
                                        logMessage = String.Format(logMessage, messageNote.Parent.Id, messageNote.ToAddress, messageNote.CcAddress, messageNote.MessageSubject, failedRecipients);
                                        errorMessage = new LocalizedStringWithNoSubstitutions(ErrorUtility.GetExceptionReport(ex.InnerException));
                                    }
                                    else
                                    {
                                        // For failures not caused by recipients, the note gets the
                                        // localized message and the exception message instead of a
                                        // recipient list.
                                        Log.Error(WorkOrderMonitorServiceLoggingCategory, ex, "A problem occurred while sending a queued message note in Work Order {0}.", messageNote.Parent.Id);
                                        logMessage = Localization.GetDefaultLocalizer().GetLabelLocalized(8544, "A problem occurred while sending a queued message note in Work Order {0}.");
                                        logMessage = String.Format(logMessage, messageNote.Parent.Id);
                                        logMessage = logMessage + Environment.NewLine + ex.Message;
                                        messageNote.Text = logMessage + Environment.NewLine + Environment.NewLine + messageNote.Text;
                                        errorMessage = new LocalizedStringWithNoSubstitutions(ErrorUtility.GetExceptionReport(ex));
                                    }
                                    // Both branches end by writing one system log error with the
                                    // formatted message and an exception report.
                                    var logMsg = new LocalizedStringWithNoSubstitutions(logMessage);
                                    SystemLogHelper.Create(Context.System, EventType.Error, logMsg, errorMessage);
                                }

                                // These three assignments run after the try/catch: a sent note is
                                // saved as Sent and a failed one as SendFailure, so neither is
                                // queued again, each with its own SaveChanges call.
                                messageNote.MessageNoteState = noteState;
                                messageNote.MessageSentDate = DateTime.Now;
                                // If SaveChanges throws, the exception leaves the loop for the
                                // outer catch, and the rest of this cycle's notes are not
                                // processed.
                                dbSession.SaveChanges();
                            }
                        }
                    }
                    finally
                    {
                        // Closes the session in every case, including after an early break on a
                        // stop request.
                        dbSession.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(WorkOrderMonitorServiceLoggingCategory, ex, "A unexpected problem occurred while sending queued Work Order message notes.");

                SystemLogHelper.Create(Context.System, EventType.Error, SystemLogCodes.HELPDESK_LIFECYCLE_SYSTEM_FAILURE, new string[0], ErrorUtility.GetExceptionReport(ex));
            }
        }

        /// <summary>
        /// Uses its own session, apart from the lifecycle transactions, and catches and logs its
        /// own failures so note sending still runs afterwards.
        /// </summary>
        private void UpdateOverdueAlarmDates()
        {
            // The alarm dates are moved only when overdue notifications are set to recurring. With
            // any other frequency, or no configuration, nothing is updated.
            if (WorkOrderLifecycleConfiguration?.GetNotificationFrequency(WorkOrderNotificationEventType.TaskOverdue) ==
                WorkOrderNotificationFrequency.Recurring)
            {
                try
                {
                    var dbSession = DBSession.OpenNew(base.Credentials);
                    using (var dao = DataAccessFactory.GetInstance())
                    {
                        try
                        {
                            using (dbSession = dbSession.Connect())
                            {
                                // For example, with a 2-day threshold at noon on the 10th, the
                                // date is noon on the 8th. Only work orders monitored after that
                                // date are updated.
                                var thresholdDate = DateTime.Now - this.MonitoringThreshold;
                                var sql = DatabaseDialectHelper.BuildSqlString(UpdateOverdueWorkOrdersQueryString, thresholdDate);
                                // BatchUpdate returns the number of updated rows, which is only
                                // logged here.
                                var updatedCount = dao.BatchUpdate(dbSession, sql, typeof(WorkOrder));
                                Log.Debug("Successfully updated overdue alarm dates for {0} Work Orders.", updatedCount);
                            }
                        }
                        finally
                        {
                            dbSession.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(WorkOrderMonitorServiceLoggingCategory, ex, "An unexpected problem occurred while updating Work Order overdue alarm dates.");

                    SystemLogHelper.Create(Context.System, EventType.Error, SystemLogCodes.HELPDESK_LIFECYCLE_SYSTEM_FAILURE, new string[0], ErrorUtility.GetExceptionReport(ex));
                }
            }
        }

        /// <summary>
        /// Returns the rejected recipients as one string, or an empty string when the inner
        /// exception is neither SMTP recipient type.
        /// </summary>
        private string GetFailedRecipientsFromException(Exception ex)
        {
            String failedRecipients = string.Empty;
            // The plural type is checked first because SmtpFailedRecipientsException derives from
            // SmtpFailedRecipientException, so the single-recipient test would also match it.
            if (ex.InnerException is SmtpFailedRecipientsException)
            {
                //SmtpFailedRecipientsException is a collection of recipients in the message of Cc,To, BCc recipients some but not all.
                SmtpFailedRecipientsException smtpExBase = ex.InnerException as SmtpFailedRecipientsException;
                // Each inner exception adds one recipient, with "; " inserted only from the second
                // one on. Three failures give "r1; r2; r3".
                for (int i = 0; i < smtpExBase.InnerExceptions.Length; i++)
                {
                    if (string.IsNullOrEmpty(failedRecipients) == false)
                    {
                        failedRecipients += "; ";
                    }
                    failedRecipients += smtpExBase.InnerExceptions[i].FailedRecipient;
                }
            }
            else if (ex.InnerException is SmtpFailedRecipientException)
            {
                //This Exception is a single exception of a recipient that failed.
                SmtpFailedRecipientException smtpRecipException = ex.InnerException as SmtpFailedRecipientException;
                failedRecipients = smtpRecipException.FailedRecipient;
            }

            if (string.IsNullOrEmpty(failedRecipients) == false)
            {
                //Email address start with '<' possibly a bug in .NET Framwork.  This handles both instances.
                failedRecipients = failedRecipients.Replace("<", ""); 
                failedRecipients = failedRecipients.Replace(">", "");
            }

            return failedRecipients;
        }

        /// <summary>
        /// Runs inside the caller's open transaction on the caller's session, so anything the
        /// lifecycle manager writes is committed or rolled back with that state. A new manager is
        /// created for each work order.
        /// </summary>
        private void MonitorWorkOrder(DBSession dbSession, WorkOrderLifecycleState workOrderLifecycleState)
        {
            // The state object itself, not its Id, is passed as the format argument.
            Log.Debug(WorkOrderMonitorServiceLoggingCategory, "Processing work order ID={0}", workOrderLifecycleState);

            var workOrderManager = new BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle.WorkOrderLifecycleManager();
            workOrderManager.MonitorLifecycle(dbSession, workOrderLifecycleState);

            Log.Debug(WorkOrderMonitorServiceLoggingCategory, "Completed processing work order ID={0}", workOrderLifecycleState);
        }

        /// <summary>
        /// The session used for the query is closed before returning, so callers use the collection
        /// after its session has ended.
        /// </summary>
        private WorkOrderLifecycleStateCollection GetWorkOrderLifecycleStatesForMonitoring()
        {
            var dbSession = DBSession.OpenNew(base.Credentials);
            WorkOrderLifecycleStateCollection workOrderLifecycleStates = null;

            try
            {
                var dao = WorkOrderLifecycleStateDAO.Instance();

                using (dbSession = dbSession.Connect())
                {
                    workOrderLifecycleStates = dao.FindMonitoringCandidates(dbSession);
                }
            }
            finally
            {
                if (dbSession != null)
                {
                    dbSession.Close();
                }
            }

            return workOrderLifecycleStates;
        }

        /// <summary>
        /// Opens a short-lived session only for the policy check. The warning is always logged when
        /// no policies exist, and the system log entry is added only when the flag is true.
        /// </summary>
        private bool HavePoliciesBeenCreated(bool createSystemLogMessage)
        {
            bool havePoliciesBeenCreated = false;

            var dbSession = DBSession.OpenNew(base.Credentials);

            using (dbSession = dbSession.Connect())
            using (var rule = Core.Rules.RulesFactory.GetInstance(dbSession.Credentials))
            {
                havePoliciesBeenCreated = rule.HavePoliciesBeenCreated(dbSession, "WorkOrderLifecycle");
            }

            if (!havePoliciesBeenCreated)
            {
                Log.Warn("There are no work order lifecycle policies defined in the system.  This will cause the monitor cycle to be skipped.");

                if (createSystemLogMessage)
                {
                    SystemLogHelper.Create(Context.System, EventType.Warning, SystemLogCodes.HELPDESK_WARN_NO_LIFECYCLE_POLICY);
                }
            }

            return havePoliciesBeenCreated;
        }

        /// <summary>
        /// A null configuration gives a null address and therefore counts as invalid. An empty or
        /// null address logs a warning, and a non-empty invalid one logs an error. Either way, the
        /// system log entry is written only for requested cycles.
        /// </summary>
        private bool IsSystemFromAddressValid()
        {
            bool isValid = false;
            string fromAddress = EmailNotificationsConfiguration?.FromAddress;

            if (fromAddress != null)
            {
                // The address goes in with an empty display name, so only the address itself is
                // validated.
                FromAddress from = new FromAddress(fromAddress, String.Empty);
                isValid = from.IsValidInternetAddress();
            }

            if (!isValid)
            {
                if (ValueUtility.IsEmptyOrNullString(fromAddress))
                {
                    Log.Warn("The system From Address is empty. This will cause the monitor cycle to be skipped.");
                }
                else
                {
                    Log.Error("The system From Address is invalid. This will cause the monitor cycle to be skipped.");
                }

                if (base.IsRequestedMonitorCycle)
                {
                    SystemLogHelper.Create(Context.System, EventType.Error, SystemLogCodes.HELPDESK_LIFECYCLE_INVALID_FROM_ADDRESS);
                }
            }

            return isValid;
        }

        /// <summary>
        /// A state counts as within the threshold when it was last monitored after the threshold
        /// date, or, if never monitored, was created after it. For example, with a 7-day threshold
        /// on the 20th, a state monitored on the 15th passes. A never-monitored state created on
        /// the 10th does not.
        /// </summary>
        private bool IsWorkOrderWithinMonitoringThreshold(WorkOrderLifecycleState workOrderLifecycleState)
        {
            bool result = false;
            var threshold = DateTime.Now - this.MonitoringThreshold;

            // With a zero threshold the threshold date is now, so almost no state passes, but each
            // one still has its LastMonitoredDate set by the caller.
            if (workOrderLifecycleState.LastMonitoredDate != null && workOrderLifecycleState.LastMonitoredDate > threshold)
            {
                result = true;
            }
            else if (workOrderLifecycleState.LastMonitoredDate == null && workOrderLifecycleState.CreatedDate > threshold)
            {
                result = true;
            }

            return result;
        }
    }
}
