/*
 * Picks the scheduler subclass that matches a schedule's frequency type and builds it with the
 * schedule and the operating schedule configuration. Both arguments are checked for null before
 * the choice is made. Hourly, daily, weekly and monthly schedules each map to their own scheduler.
 * Any other frequency type is refused with NotSupportedException, so callers get a scheduler only
 * for these four kinds.
 */
using System;

using BrariVan.Business.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Utility.Common;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.ScheduledWorkOrders
{
    /// <summary>
    /// Represents a factory object for creating a <see cref="WorkOrderScheduler"/> implementation.
    /// </summary>
    public static class WorkOrderSchedulerFactory
    {
        /// <summary>
        /// Creates a <see cref="WorkOrderScheduler"/> implementation for the specified work order schedule.
        /// </summary>
        /// <param name="workOrderSchedule">The work order schedule to evalutate</param>
        /// <param name="operatingScheduleConfiguration">The organization's operating schedule configiration.</param>
        /// <returns></returns>
		public static WorkOrderScheduler CreateScheduler(WorkOrderSchedule workOrderSchedule, OperatingScheduleConfiguration operatingScheduleConfiguration)
        {
            // Null checks run first, so a missing argument fails here rather than later inside a
            // scheduler's Run.
            ValueUtility.AssertNotNullObject("workOrderSchedule", workOrderSchedule);
            ValueUtility.AssertNotNullObject("operatingScheduleConfiguration", operatingScheduleConfiguration);

            WorkOrderScheduler workOrderScheduler;

            // Each case passes both arguments straight to the matching scheduler's constructor.
            switch (workOrderSchedule.FrequencyType)
            {
                case WorkOrderScheduleFrequencyType.Hourly:
                    workOrderScheduler = new HourlyWorkOrderScheduler(workOrderSchedule, operatingScheduleConfiguration);
                    break;
                case WorkOrderScheduleFrequencyType.Daily:
                    workOrderScheduler = new DailyWorkOrderScheduler(workOrderSchedule, operatingScheduleConfiguration);
                    break;
                case WorkOrderScheduleFrequencyType.Weekly:
                    workOrderScheduler = new WeeklyWorkOrderScheduler(workOrderSchedule, operatingScheduleConfiguration);
                    break;
                case WorkOrderScheduleFrequencyType.Monthly:
                    workOrderScheduler = new MonthlyWorkOrderScheduler(workOrderSchedule, operatingScheduleConfiguration);
                    break;
                default:
                    // A frequency type outside the four handled cases is rejected rather than
                    // mapped to a default scheduler.
                    throw new NotSupportedException();
            }

            return workOrderScheduler;
        }
    }
}
