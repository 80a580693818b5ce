using System;
using BrariVan.Business.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Licensing;
using BrariVan.Core.ServiceManagement;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.ScheduledWorkOrders
{
    /// <summary>
    /// Work Order Schedule Monitor that reads Work Order Schedules and creates work orders
    /// </summary>
    public class WorkOrderScheduleMonitor : MonitorServiceSessionBase
    {
        /// <summary>
        /// Initializes a new instance of the WorkOrderScheduleMonitor class.
        /// </summary>
        public WorkOrderScheduleMonitor()
        {
            // The license key names the feature this monitor is licensed under.
            LicenseKey = LicenseItemName.ScheduledWorkOrders.Name;
        }

        #region Members

        #region Constants
        /// <summary>
        /// The login name to use in checking the monitor frequency and in associating with work orders.
        /// </summary>
        internal static readonly string LoginName          = "WorkOrderScheduleMonitor";

        /// <summary>
        /// The sleep time in minutes must be at least 1 minute, so default to 1 if the value is invalid.
        /// </summary>
        private const int MinimumMonitorCycleSleepMinutesValue = 1;
        #endregion

        #region Static Fields

        /// <summary>
        /// The encrypted password to use to authenticate the MonitorServices.WorkOrderScheduleMonitor.
        /// </summary>
        static readonly string _loginPassword = "ENCRYPTED_PASSWORD_PLACEHOLDER";

        #endregion
        #region Fields

        /// <summary>
        /// The operating schedule configuration to use for the work order schedules.
        /// </summary>
        OperatingScheduleConfiguration _operatingScheduleConfiguration;

        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the monitoring service.
        /// </summary>
        public override string ServiceName
        {
            get
            {
                return Core.ServiceManagement.ServicesNames.WorkOrderScheduleMonitor;
            }
        }

        /// <summary>
        /// Gets the login name of the monitoring service.
        /// </summary>
        protected override string MonitorLoginName
        {
            get { return LoginName; }
        }

        /// <summary>
        /// Gets the password of the monitoring service.
        /// </summary>
        protected override string MonitorLoginPassword
        {
            get { return _loginPassword; }
        }

        /// <summary>
        /// Gets the sleep interval (in time)
        /// </summary>
        protected override TimeSpan MinimumMonitorCycleSleepInterval
        {
            // The cycle sleep interval is one minute. This is finer than hourly slots, so a slot
            // is picked up within about a minute of becoming due.
            get { return TimeSpan.FromMinutes(MinimumMonitorCycleSleepMinutesValue); }
        }

        #endregion

        #region Methods

        #region Protected

        /// <summary>
        /// Method that capture information before starting the monitor.
        /// This method is intended to be override by the real implementation monitor service.
        /// </summary>
        protected override void PreStartNotification()
        {
            base.PreStartNotification();
            // The operating schedule is read once at start. Later changes to opening hours reach
            // the schedulers only after the monitor restarts.
            _operatingScheduleConfiguration = Administration.Administration.ConfigurationManager.GetOperatingScheduleConfiguration(Credentials);
        }

        /// <summary>
        /// Execute the monitor cycle core operation.
        /// </summary>
        public override void ExecuteMonitorCycleCore()
        {
            // First, get all active WorkOrderSchedules.
            var schedules = GetWorkOrderSchedules();

            // Then, iterate through the schedules to create and run the schedulers appropriately.
            foreach (var schedule in schedules)
            {
                // Each schedule gets a fresh scheduler from the factory, which picks the concrete
                // scheduler type. Every scheduler shares the same operating schedule configuration
                // and the monitor's credentials.
                var scheduler = WorkOrderSchedulerFactory.CreateScheduler(schedule, _operatingScheduleConfiguration);
                scheduler.Run(Credentials);
            }
        }

        /// <summary>
        /// Gets all enabled Work Order Schedules
        /// </summary>
        /// <returns>Enabled Work Order Schedules</returns>
        WorkOrderScheduleCollection GetWorkOrderSchedules()
        {
            WorkOrderScheduleCollection schedules = null;

            Log.Debug("Retrieving Work Order Schedules.");
            using (var helpdesk = HelpDeskFactory.GetInstance(Credentials))
            {
                // The session is opened before the try block so the finally clause can close it.
                // The using statement rebinds it to the connected session, and that connected
                // session is the one the finally clause closes.
                var session = DBSession.OpenNew(Credentials);
                try
                {
                    using (session = session.Connect())
                    {
                        schedules = helpdesk.GetAllEnabledWorkOrderSchedules(session);
                    }
                }
                finally
                {
                    if (session != null)
                    {
                        session.Close();
                    }
                }
            }
            Log.Debug("{0} Work Order Schedules found.", schedules.Count);

            return schedules;
        }
        #endregion
        #endregion
    }
}
