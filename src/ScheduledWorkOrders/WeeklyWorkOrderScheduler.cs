using System;

using BrariVan.Business.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.SystemLog;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.ScheduledWorkOrders
{
    /// <summary>
    /// Represents a specialized work order scheduler that evalutes weekly schedules.
    /// </summary>
    public class WeeklyWorkOrderScheduler : WorkOrderScheduler
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WeeklyWorkOrderScheduler"/> class.
        /// </summary>
        /// <param name="workOrderSchedule">The work order schedule to evaluate.</param>
        /// <param name="operatingScheduleConfiguration">The organization's operating schedule configuration.</param>
        public WeeklyWorkOrderScheduler(WorkOrderSchedule workOrderSchedule, OperatingScheduleConfiguration operatingScheduleConfiguration)
            : base(workOrderSchedule, operatingScheduleConfiguration)
        {
        }

        #endregion

        #region Protexted Methods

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

            // The schedule's WeekDays flags must include today's day; with no flags set it never
            // runs.
            if ((_workOrderSchedule.WeekDays & ConvertToWeekDays(dateTime.DayOfWeek)) != default(WorkOrderScheduleWeekDays))
            {
                DateTime scheduledTime = WorkOrderSchedule.MergeDateAndTime(dateTime, _workOrderSchedule.StartTime);

                DateTime lastWorkOrderCreatedDateTime;
                // The scheduled time is rounded through the stored date format and back to local
                // time so it compares like a saved creation date.
                using (DataAccess dataAccess = DataAccessFactory.GetInstance())
                    lastWorkOrderCreatedDateTime = dataAccess.ToStoredDateTime(scheduledTime).ToLocalTime();

                // The interval is counted in whole weeks (Sunday to Saturday) from the last work
                // order's week, and each selected day of that week runs once: with an interval of 2,
                // Monday and Wednesday run and then the Monday two weeks later.
                DateTime lastWorkOrderDate = (_workOrderSchedule.LastWorkOrder == null ? DateTime.MinValue : _workOrderSchedule.LastWorkOrder.CreatedDate.GetValueOrDefault().Date);
                int weeks = ((lastWorkOrderCreatedDateTime.Date - lastWorkOrderDate).Days + (int)lastWorkOrderDate.DayOfWeek) / 7;
                readyToRun = (dateTime >= scheduledTime
                    && (_workOrderSchedule.LastWorkOrder == null || weeks >= _workOrderSchedule.Interval.Value || (weeks == 0 && lastWorkOrderDate < lastWorkOrderCreatedDateTime.Date)));

                if (readyToRun)
                {
                    scheduledDateTime = scheduledTime;
                }
            }

            return readyToRun;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Maps DayOfWeek onto the schedule's flag values; any other value throws.
        /// </summary>
        private static WorkOrderScheduleWeekDays ConvertToWeekDays(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday: return WorkOrderScheduleWeekDays.Sunday;
                case DayOfWeek.Monday: return WorkOrderScheduleWeekDays.Monday;
                case DayOfWeek.Tuesday: return WorkOrderScheduleWeekDays.Tuesday;
                case DayOfWeek.Wednesday: return WorkOrderScheduleWeekDays.Wednesday;
                case DayOfWeek.Thursday: return WorkOrderScheduleWeekDays.Thursday;
                case DayOfWeek.Friday: return WorkOrderScheduleWeekDays.Friday;
                case DayOfWeek.Saturday: return WorkOrderScheduleWeekDays.Saturday;
                default:
                    throw new ArgumentOutOfRangeException("dayOfWeek");
            }
        }

        #endregion
    }
}
