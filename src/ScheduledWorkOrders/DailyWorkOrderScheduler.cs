using System;

using BrariVan.Business.Administration;
using BrariVan.Core.BOM.HelpDesk;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.ScheduledWorkOrders
{
    /// <summary>
    /// Represents a specalized work order scheduler that evaluates daily schedules.
    /// </summary>
    public class DailyWorkOrderScheduler : WorkOrderScheduler
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DailyWorkOrderScheduler"/> class.
        /// </summary>
        /// <param name="workOrderSchedule">The work order schedule to evaluate.</param>
        /// <param name="operatingScheduleConfiguration">The organization's operating schedule configuration.</param>
        public DailyWorkOrderScheduler(WorkOrderSchedule workOrderSchedule, OperatingScheduleConfiguration operatingScheduleConfiguration)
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
            //SQL Server's DateTime datatype resolves DateTime values to the nearest .000, .003 or .007 millisecond value, depending on the value. We must account for this discrepancy, otherwise
            //a schedule could be thrown off by just a few milliseconds, enough to mean that a daily event won't be created in at least a year.
            TimeSpan rounding = TimeSpan.FromMilliseconds(500);

            // Today's date combined with the schedule's start time.
            DateTime scheduledTime = WorkOrderSchedule.MergeDateAndTime(dateTime, _workOrderSchedule.StartTime);
            DateTime lastWorkOrderCreatedDateTime;
            using (BrariVan.Core.DataAccess.DataAccess dataAccess = BrariVan.Core.DataAccess.DataAccessFactory.GetInstance())
            {
                DateTime storedDateTime = dataAccess.ToStoredDateTime(scheduledTime);
                lastWorkOrderCreatedDateTime = storedDateTime.ToLocalTime();

                //It's possible that the GregorianCalendar was used to construct the incoming value (dateTime). When that value is stored in the database, it may roll
                //into a new year, especially in January and December. When that happens, the stored value will report back a time like 12/31/9999 24:00:00.000
                //which causes equality tests to fail. This result is detected by checking if the Date property has changed, but the time is still within the rounding value
                //above.
                if (lastWorkOrderCreatedDateTime.Date != scheduledTime.Date)
                {
                    if ((lastWorkOrderCreatedDateTime - scheduledTime).Duration() < rounding)
                        lastWorkOrderCreatedDateTime = scheduledTime;
                }
            }

            // Unlike the weekly and monthly rules, the daily rule also needs the business to be
            // open at the scheduled time.
            bool readyToRun = (IsBusinessOpen(scheduledTime) && dateTime >= scheduledTime
                && (_workOrderSchedule.LastWorkOrder == null || (lastWorkOrderCreatedDateTime.Date - _workOrderSchedule.LastWorkOrder.CreatedDate.GetValueOrDefault().Date >= TimeSpan.FromDays(_workOrderSchedule.Interval.Value))));

            // Set only when ready; otherwise null.
            scheduledDateTime = (readyToRun ? scheduledTime : (DateTime?)null);
            return readyToRun;
        }

        #endregion
    }
}
