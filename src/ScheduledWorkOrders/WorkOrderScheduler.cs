/*
 * Base class for the schedulers that decide when a work order schedule fires and then create the
 * work order. Run first calls IsReadyToRun, which applies the start date and completion checks
 * shared by all schedules and then asks the subclass's IsReadyToRunCore. When the schedule is due,
 * Run opens its own session and transaction, attaches the schedule and calls CreateWorkOrder. It
 * then records the new order as LastWorkOrder, commits, and writes info entries, including one
 * when creation ran more than ten minutes late. Failures are rolled back and written to the log
 * and system log, not thrown to the caller. Subclasses share the schedule and operating
 * configuration through the protected fields, and they can use IsBusinessOpen.
 */
using System;

using BrariVan.Business.Administration;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.BOM.SystemLog.Event;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Localization;
using BrariVan.Core.SystemLog;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.ScheduledWorkOrders
{
    /// <summary>
    /// Represents the base class of all work order schedulers.
    /// </summary>
    public abstract class WorkOrderScheduler
    {
        #region Private Constants

        /// <summary>
        /// These ids are passed to SystemLogHelper.Create as summary and details identifiers for
        /// system log entries. The last one is used only by HasDefaultValue.
        /// </summary>
        private const int WorkOrderScheduleEvaluationErrorMetadataId            = 8468;
        private const int ScheduledWorkOrderCreationErrorMetadataId             = 8469;
        private const int ScheduledWorkOrderCreatedInfoSummaryMetadataId        = 8479;
        private const int ScheduledWorkOrderCreatedInfoDetailsMetadataId        = 8494;
        private const int TechnicianNotFoundErrorSummaryMetadataId              = 8481;
        private const int TechnicianNotFoundErrorDetailsMetadataId              = 8482;
        private const int WorkOrderTemplateNotFoundErrorSummaryMetadataId       = 8487;
        private const int WorkOrderTemplateNotFoundErrorDetailsMetadataId       = 8488;
        private const int ScheduledWorkOrderCreationDelayedInfoSummaryMetadataId = 8495;
        private const int ScheduledWorkOrderCreationDelayedInfoDetailsMetadataId = 8496;
        private const int IncidentExpectedCompleteMetadataId                    = 1252;

        #endregion

        #region Protected Fields

        /// <summary>
        /// Represents the work oder schedule to evaluate.
        /// </summary>
        protected WorkOrderSchedule _workOrderSchedule;
        /// <summary>
        /// Represents the configuration of the organization's operating schedule.
        /// </summary>
        protected OperatingScheduleConfiguration _operatingScheduleConfiguration;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkOrderScheduler"/> class for the specified work order schedule.
        /// </summary>
        /// <param name="workOrderSchedule">The work order schedule to evaluate.</param>
        /// <param name="operatingScheduleConfiguration">The organization's operating schedule configuration.</param>
        public WorkOrderScheduler(WorkOrderSchedule workOrderSchedule, OperatingScheduleConfiguration operatingScheduleConfiguration)
        {
            // Run changes the schedule object itself: it sets LastWorkOrder, and CreateWorkOrder
            // may set IsEnabled. Subclasses read the same instance when they evaluate the next
            // pass.
            _workOrderSchedule                  = workOrderSchedule;
            _operatingScheduleConfiguration     = operatingScheduleConfiguration;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs the scheduler to evaluate <see cref="WorkOrderSchedule"/> and creates a new Work Order if the schedule is ready to run.
        /// </summary>
        /// <param name="credentials">The security credentials to use to access the data store.</param>
        public void Run(SecurityCredentials credentials)
        {
            // The scheduled time is set only when the schedule is ready. Run uses it afterwards to
            // detect delayed creation.
            DateTime? scheduledDateTime;
            if (IsReadyToRun(out scheduledDateTime))
            {
                //Each pass gets its own dbSession
                DBSession dbSession = null;
                try
                {
                    // The session returned by Connect replaces the opened one, so the finally
                    // block closes whichever session is current. The null check there covers
                    // OpenNew throwing.
                    dbSession = DBSession.OpenNew(credentials);
                    using (dbSession = dbSession.Connect())
                    {
                        try
                        {
                            dbSession.BeginTransaction();

                            dbSession.Attach(_workOrderSchedule);   //We need to Attach the WorkOrderSchedule object so that changes to LastWorkOrder will take effect. This must be done
                                                                    //AFTER starting the database transaction (above) because Attach is a permanent change.
                            IncidentTemplate incidentTemplate;
                            // A null work order means the template was missing. The commit below
                            // still runs, so changes CreateWorkOrder made to the attached schedule
                            // go through with it.
                            WorkOrder workOrder = CreateWorkOrder(dbSession, out incidentTemplate);

                            if (workOrder != null)
                            {
                                // Recording the new order here, inside the transaction, is what
                                // the subclasses' LastWorkOrder checks see on later passes.
                                _workOrderSchedule.LastWorkOrder = new ScheduledWorkOrderInfo(workOrder.Id);
                            }

                            dbSession.CommitTransaction();

                            // Success is logged only after the commit has succeeded.
                            if (workOrder != null)
                            {
                                Log.Info("Work Order {0} created based on schedule {1} and template {2}", workOrder.Id, _workOrderSchedule.Id, incidentTemplate.Id);
                                SystemLogHelper.Create(
                                    Context.WorkOrder,
                                    EventType.Info,
                                    ScheduledWorkOrderCreatedInfoSummaryMetadataId,
                                    new String[] { workOrder.Id.ToString(), _workOrderSchedule.Id.ToString() },
                                    ScheduledWorkOrderCreatedInfoDetailsMetadataId,
                                    new String[] { workOrder.Id.ToString(), workOrder.Summary, _workOrderSchedule.Id.ToString(), incidentTemplate.TemplateName });

                                DateTime? actualDateTime = workOrder.CreatedDate;
                                DateTime? expectedDateTime = scheduledDateTime;
                                // Example: scheduled at 09:00 and created at 09:12 gives 12
                                // minutes, which is above the 10-minute threshold, so the delayed
                                // entry is written. If either time is null, the difference is null
                                // and the comparison is false, so nothing is logged.
                                TimeSpan? timeDifference = actualDateTime.HasValue && expectedDateTime.HasValue ? actualDateTime.Value - expectedDateTime.Value : (TimeSpan?)null;
                                TimeSpan delayedCreationThreshold = TimeSpan.FromMinutes(10);
                                if (timeDifference > delayedCreationThreshold)
                                {
                                    Log.InfoForce("Scheduled Work Order {0} created on {1} which is more than {2} minutes after the scheduled time of {3}",
                                        workOrder.Id, workOrder.CreatedDate, delayedCreationThreshold.TotalMinutes, scheduledDateTime);
                                    SystemLogHelper.Create(
                                        Context.WorkOrder,
                                        EventType.Info,
                                        ScheduledWorkOrderCreationDelayedInfoSummaryMetadataId,
                                        new String[] { workOrder.Id.ToString() },
                                        ScheduledWorkOrderCreationDelayedInfoDetailsMetadataId,
                                        new String[] { workOrder.Id.ToString(), workOrder.Summary, incidentTemplate.TemplateName,
                                            workOrder.CreatedDate.Value.ToString(), _workOrderSchedule.Id.ToString(), scheduledDateTime.Value.ToString(), delayedCreationThreshold.TotalMinutes.ToString() });
                                }

                            }
                        }
                        catch
                        {
                            // Rethrowing after the rollback lets the outer catch log the failure
                            // once. The schedule changes made in this pass are undone with the
                            // transaction.
                            dbSession.RollbackTransaction();
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every failure from opening, connecting, creating or logging ends here and is
                    // not rethrown, so a caller looping over schedules continues.
                    Log.Error(e, "An error occured while creating a scheduled Work Order (Schedule ID: {0}).", _workOrderSchedule.Id);
                    SystemLogHelper.Create(
                        Context.WorkOrder,
                        EventType.Error,
                        ScheduledWorkOrderCreationErrorMetadataId,
                        new String[] { _workOrderSchedule.Id.ToString() },
                        ErrorUtility.GetExceptionReport(e));
                }
                finally
                {
                    if (dbSession != null)
                        dbSession.Close();
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns true if it is time to evaluate the work order schedule for the specified date and time, false otherwise.
        /// </summary>
        /// <param name="dateTime">The local date and time to evalute.</param>
        /// <param name="scheduledDateTime">The local date and time the scheduler expects to be run.</param>
        /// <returns></returns>
        protected abstract bool IsReadyToRunCore(DateTime dateTime, out DateTime? scheduledDateTime);

        /// <summary>
        /// Returns true if the business is operating at the specified time, false otherwise.
        /// </summary>
        /// <param name="dateTime">The date and time to check.</param>
        /// <returns></returns>
        /// <remarks>Holdidays are handled as being 100% not operating, which may be a problem for holidays that only effect part
        /// of the work day.</remarks>
        protected bool IsBusinessOpen(DateTime dateTime)
        {
            // A null or false ObeyOperatingHours means any time counts as open.
            if (!_workOrderSchedule.ObeyOperatingHours.GetValueOrDefault(false))
                return true;

            // Holidays are looked up by the date's DayOfYear (1 to 366). A matching key makes the
            // whole day closed, whatever the hours.
            if (_operatingScheduleConfiguration.OperatingDaysOfWeek.Contains(dateTime.DayOfWeek)
                && !_operatingScheduleConfiguration.Holidays.ContainsKey(dateTime.DayOfYear))
            {
                // On an operating, non-holiday day, only the time of day decides.
                return _operatingScheduleConfiguration.OperatingHours.Contains(dateTime.TimeOfDay);
            }

            return false;
        }

        /// <summary>
        /// Returns true if the business is operating at the specified time, false otherwise.
        /// </summary>
        /// <param name="date">The date to use (time will be ignored).</param>
        /// <param name="time">The time within the specified data to use.</param>
        /// <returns></returns>
        /// <remarks>Holdidays are handled as being 100% not operating, which may be a problem for holidays that only effect part
        /// of the work day.</remarks>
        protected bool IsBusinessOpen(DateTime date, TimeSpan time)
        {
            // Example: date 2024-03-05 15:30 with time 09:00 is checked as 2024-03-05 09:00.
            return IsBusinessOpen(date.Date.Add(time));
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// The gates run in order: start date not yet reached, then last order still open, then the
        /// subclass test. Only the subclass test can set the scheduled time.
        /// </summary>
        private bool IsReadyToRun(out DateTime? scheduledDateTime)
        {
            scheduledDateTime = null;

            // Local time is used throughout, to match the user-entered start time.
            DateTime now = DateTime.Now;

            //Convert to schedule start date AND time into a single date to compare against.
            //We know that the specified time is local because the setting is user-exposed.
            if (_workOrderSchedule.StartDate.HasValue
                && WorkOrderSchedule.MergeDateAndTime(_workOrderSchedule.StartDate.Value.Date, _workOrderSchedule.StartTime) > now)
            {
                return false;
            }

            // With ExecuteOnWorkOrderCompletion set, a new order waits until the previous one has
            // a completed date. A schedule that has never created an order is not held back.
            if (_workOrderSchedule.ExecuteOnWorkOrderCompletion.GetValueOrDefault(false) && _workOrderSchedule.LastWorkOrder != null)
            {
                if (_workOrderSchedule.LastWorkOrder.CompletedDate == null)
                {
                    return false;
                }
            }

            bool readyToRun = false;

            // Errors in a subclass's evaluation are logged and count as not ready, so Run creates
            // nothing for that pass.
            try
            {
                readyToRun = IsReadyToRunCore(now, out scheduledDateTime);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occured while evaluating Work Order schedule {0}.", _workOrderSchedule.Id);
                SystemLogHelper.Create(
                    Context.WorkOrder,
                    EventType.Error,
                    WorkOrderScheduleEvaluationErrorMetadataId,
                    new String[] { _workOrderSchedule.Id.ToString() },
                    ErrorUtility.GetExceptionReport(e));
            }

            return readyToRun;
        }

        /// <summary>
        /// Returns the persisted new work order together with the template it was built from. It
        /// returns null, with a null template, only when the schedule's template id matches no
        /// template.
        /// </summary>
        private WorkOrder CreateWorkOrder(DBSession dbSession, out IncidentTemplate incidentTemplate)
        {
            incidentTemplate = null;

            IncidentTemplateDAO incidentTemplateDao = IncidentTemplateDAO.Instance();
            // The template is looked up by id inside the caller's transaction. Only the first
            // match is used.
            IncidentTemplateCollection incidentTemplates = incidentTemplateDao.Find(dbSession, new IdCollection() { _workOrderSchedule.WorkOrderTemplateId });
            if (incidentTemplates.Count == 0)
            {
                // The schedule disables itself here. Run still commits, and the schedule is
                // attached, so the change is saved with that transaction.
                _workOrderSchedule.IsEnabled = false;
                Log.Error("Work Order Schedule {0} has been disabled because the associated Work Order Template {1} could not be found.", _workOrderSchedule.Id, _workOrderSchedule.WorkOrderTemplateId);
                SystemLogHelper.Create(
                    Context.WorkOrder,
                    EventType.Error,
                    WorkOrderTemplateNotFoundErrorSummaryMetadataId,
                    new String[] { _workOrderSchedule.Id.ToString() },
                    WorkOrderTemplateNotFoundErrorDetailsMetadataId,
                    new String[] { _workOrderSchedule.Id.ToString(), _workOrderSchedule.WorkOrderTemplateId.ToString() },
                    string.Empty);
                return null;
            }

            incidentTemplate = incidentTemplates[0];

            // The activity logging started here is always ended by the finally block below, even
            // when creation throws.
            dbSession.BeginAutoLogActivity(AutoLogOptions.Activities);
            try
            {
                using (HelpDesk helpDesk = HelpDeskFactory.GetInstance(dbSession.Credentials))
                {
                    // The monitor's login name serves as the creator identity for the new order.
                    // Later, assignments that the template gave to this same identity are cleared.
                    TechnicianInfo scheduler = new TechnicianInfo(WorkOrderScheduleMonitor.LoginName, WorkOrderScheduleMonitor.LoginName);
                    // The order is built empty, stamped with the scheduler identity, then filled
                    // from the template, and its pending assignments are persisted before the copy
                    // below.
                    Incident newIncident = (Incident)helpDesk.BuildWorkOrder(new Incident(), null, true);
                    newIncident.CreatedBy = newIncident.LastModifiedBy = scheduler;
                    helpDesk.ApplyIncidentTemplate(dbSession, newIncident, incidentTemplate, scheduler, true);
                    helpDesk.PersistPendingAssignments(dbSession, newIncident);

                    /* Make a copy of the pending assignments list as we will need the list later for saving any attachments.
                     * They are not persisted at the moment.
                     */
                    AssignmentCollection pendingAssignments = new AssignmentCollection();
                    foreach (Assignment a in newIncident.PendingAssignments)
                        pendingAssignments.Add(a);
                    // Clearing after the copy leaves the incident with no pending assignments for
                    // the calls that follow. The copy is still billed, persisted and used for
                    // attachments further down.
                    newIncident.PendingAssignments.Clear();

                    helpDesk.HandlePolicyMatchingCriteriaChanged(dbSession, newIncident);

                    // An expected completion date is set to now only when that field's metadata
                    // has a non-empty default and the template left the date unset.
                    if (HasDefaultValue(IncidentExpectedCompleteMetadataId))
                        if (newIncident.ExpectedCompletionDate.HasValue == false)
                            newIncident.ExpectedCompletionDate = DateTime.Now;

                    Technician technician = null;
                    // A missing technician is logged, but the order is still created without the
                    // schedule's technician.
                    if (_workOrderSchedule.TechnicianId.HasValue)
                    {
                        TechnicianCollection technicians = TechnicianDAO.Instance().Get(dbSession, new IdCollection() { _workOrderSchedule.TechnicianId.Value });
                        if (technicians.Count == 0)
                        {
                            Log.WarnForce("Scheduled Work Order {0} could not be assigned to a Technician. Technician {1} was not found. Verify schedule {2}.",
                                newIncident.Id, _workOrderSchedule.TechnicianId, _workOrderSchedule.Id);
                            SystemLogHelper.Create(
                                Context.WorkOrder,
                                EventType.Error,
                                TechnicianNotFoundErrorSummaryMetadataId,
                                TechnicianNotFoundErrorDetailsMetadataId,
                                newIncident.Id.ToString(), _workOrderSchedule.TechnicianId.ToString(), _workOrderSchedule.Id.ToString());
                        }
                        else
                        {
                            technician = technicians[0];
                            newIncident.AssignedTechnician = new TechnicianInfo(technician.Name);
                        }
                    }

                    // With a found technician, every assignment is given to that technician.
                    // Otherwise, only assignments held by the scheduler identity are cleared, and
                    // the others keep their technician.
                    foreach (Assignment assignment in pendingAssignments)
                    {
                        if (technician != null)
                        {
                            assignment.AssignedTechnician = new TechnicianInfo(technician.Name);
                        }
                        else if (assignment.AssignedTechnician.Equals(scheduler))
                        {
                            assignment.AssignedTechnician = null;
                        }

#region Time-keeping

                        // Billing is calculated only for technicians who have a rate.
                        Double? rate = helpDesk.GetTechnicianRate(dbSession, assignment.AssignedTechnician);
                        if (rate.HasValue)
                        {
                            helpDesk.CalculateBilling(dbSession, assignment);
                        }

#endregion
                    }

                    // Changes are saved before each assignment is persisted individually.
                    dbSession.SaveChanges();

                    foreach (Assignment assignment in pendingAssignments)
                    {
                        helpDesk.PersistWorkOrder(dbSession, assignment);
                    }

                    // With no assignments, the incident itself is billed, again only if its
                    // technician has a rate.
                    if (pendingAssignments.Count == 0)
                    {
                        Double? rate = helpDesk.GetTechnicianRate(dbSession, newIncident.AssignedTechnician);
                        if (rate.HasValue)
                        {
                            helpDesk.CalculateBilling(dbSession, newIncident);
                        }
                    }

                    helpDesk.PersistWorkOrder(dbSession, newIncident);

                    // Attachments come last, using the copied assignments so template files can go
                    // to both the order and its assignments.
                    helpDesk.StoreAttachmentsFromTemplate(newIncident, pendingAssignments);

                    return newIncident;
                }
            }
            finally
            {
                dbSession.EndAutoLogActivity();
            }
        }

        /// <summary>
        /// True only when the metadata exists and its default value is neither null nor empty.
        /// </summary>
        private bool HasDefaultValue(int metadataId)
        {
            LocalizedMetadata metadata = Localization.GetDefaultLocalizer().GetLocalizedMetadata(metadataId);
            return (metadata != null && string.IsNullOrEmpty(metadata.Metadata.DefaultValue) == false);
        }

        #endregion
    }
}
