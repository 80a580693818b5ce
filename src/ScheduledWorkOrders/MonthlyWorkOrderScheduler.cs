using System;

using BrariVan.Business.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.SystemLog;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.ScheduledWorkOrders
{
    /// <summary>
    /// Represents a specalized work order scheduler that evaluates monthly schedules.
    /// </summary>
    public class MonthlyWorkOrderScheduler : WorkOrderScheduler
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MonthlyWorkOrderScheduler"/> class.
        /// </summary>
        /// <param name="workOrderSchedule">The work order schedule to evaluate.</param>
        /// <param name="operatingScheduleConfiguration">The organization's operating schedule configuration.</param>
        public MonthlyWorkOrderScheduler(WorkOrderSchedule workOrderSchedule, OperatingScheduleConfiguration operatingScheduleConfiguration)
            : base(workOrderSchedule, operatingScheduleConfiguration)
        {
        }

        #endregion

        #region Protected Methods
    

        /// <summary>
        /// Returns true if it is time to evaluate the work order schedule for the specified date and time, false otherwise.
        /// </summary>
        /// <param name="dateTime">The local date and time to evalute.</param>
        /// <param name="scheduledDateTime">The local date and time the scheduler expects to be run.</param>
        /// <returns></returns>
        protected override bool IsReadyToRunCore(DateTime dateTime, out DateTime? scheduledDateTime)
        {
            scheduledDateTime = null;

            bool readyToRun = false;

            int daysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
            int interval = _workOrderSchedule.Interval.Value;
            // Interval is the day of the month; a day past the end of the month runs on the last
            // day, e.g. 31 runs on 30 April and on 28 or 29 February.
            if (interval == dateTime.Day || (interval > daysInMonth && dateTime.Day == daysInMonth))
            {
                DateTime scheduledTime = WorkOrderSchedule.MergeDateAndTime(dateTime, _workOrderSchedule.StartTime);
                DateTime lastWorkOrderCreatedDateTime;
                using (var dataAccess = DataAccessFactory.GetInstance())
                    lastWorkOrderCreatedDateTime = dataAccess.ToStoredDateTime(scheduledTime).ToLocalTime();

                // At most one run a month: it runs only once the scheduled time is reached and the
                // last work order was created before the stored form of that time.
                readyToRun = (dateTime >= scheduledTime && (_workOrderSchedule.LastWorkOrder == null || _workOrderSchedule.LastWorkOrder.CreatedDate.GetValueOrDefault() < lastWorkOrderCreatedDateTime));
                if (readyToRun)
                {
                    scheduledDateTime = scheduledTime;
                }
            }

            return readyToRun;
        }

        #endregion
    }
}
