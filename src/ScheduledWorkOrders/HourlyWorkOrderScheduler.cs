using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Business.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.ScheduledWorkOrders
{
    /// <summary>
    /// WorkOrderScheduler that will create work orders hourly based on the operating schedule and configured start and end times.
    /// </summary>
    public class HourlyWorkOrderScheduler : WorkOrderScheduler
    {
        public HourlyWorkOrderScheduler(WorkOrderSchedule workOrderSchedule, OperatingScheduleConfiguration operatingScheduleConfiguration)
            : base(workOrderSchedule, operatingScheduleConfiguration)
        { }

        /// <summary>
        /// Returns true/false if the scheduler is ready to run for the provided datetime
        /// </summary>
        /// <param name="dateTime">The datetime used to evaluate whether the scheduler is ready to run</param>
        /// <param name="scheduledDateTime">The datetime the scheduler is ready to run for</param>
        /// <returns>True/False if the scheduler is ready to run for the datetime specified</returns>
        protected override bool IsReadyToRunCore(DateTime dateTime, out DateTime? scheduledDateTime)
        {
            scheduledDateTime = null;
            var isReady = false;

            // Create the start and end times for this date.
            var startTime      = WorkOrderSchedule.MergeDateAndTime(dateTime, _workOrderSchedule.StartTime);
            var endTime        = WorkOrderSchedule.MergeDateAndTime(dateTime, _workOrderSchedule.EndTime);

            // Create a list of time ranges based on the start and the end times.
            // If the start and end time overlap days, split it into two time ranges for the respective days.
            var timeRanges = new List<Range<DateTime>>();
            // A range that ends on or after its start fits in one day; otherwise the times wrap
            // past midnight and are split into two ranges.
            if (startTime <= endTime)
            {
                timeRanges.Add(new Range<DateTime>(startTime, endTime));
            }
            else
            {
                // First day.
                timeRanges.Add(new Range<DateTime>(dateTime.Date.AddMinutes(startTime.Minute), endTime));

                // Second day.
                timeRanges.Add(new Range<DateTime>(startTime, dateTime.Date.AddDays(1).AddMinutes(-1)));
            }

            // Get a list of valid timespans based on the interval and the validity of the date based of the operating schedule.
            var timeSpans = new List<TimeSpan>();
            foreach (var range in timeRanges)
            {
                var timeSpan = range.Start.TimeOfDay;
                // Candidate times step from the range start by the schedule's interval in hours.
                // For example, 08:00 to 12:00 with an interval of 2 gives 08:00, 10:00 and 12:00,
                // and the end is inclusive.
                while (timeSpan <= range.End.TimeOfDay)
                {
                    // A candidate is kept only if the business is open at that time on the
                    // evaluated date, so closed slots never become run times.
                    if (IsBusinessOpen(dateTime.Date, timeSpan))
                    {
                        timeSpans.Add(timeSpan);
                    }

                    timeSpan = timeSpan.Add(TimeSpan.FromHours(_workOrderSchedule.Interval.Value));
                }
            }

            // Determine if this scheduler is ready to run based on the valid date and the previous work orders that this schedule has created.
            if (timeSpans.Count > 0 && dateTime.TimeOfDay >= timeSpans[0])
            {
                // Get the latest timespan that is less than or equal to the current timespan.
                var validTimeSpan = timeSpans.AsEnumerable().Reverse().First(time => time <= dateTime.TimeOfDay);
                
                // Create the datetime based on the valid timespan.
                var newDateTime   = dateTime.Date.Add(validTimeSpan);
                
                // Convert to stored and back to account for possible milliseconds.
                DateTime storedDateTime;
                using (var dataAccess = DataAccessFactory.GetInstance())
                {
                    // The stored round trip brings the slot time to the precision of persisted
                    // dates. Without it, stored creation dates could compare unequal to the slot,
                    // and the same slot could fire twice.
                    storedDateTime = dataAccess.ToStoredDateTime(newDateTime).ToLocalTime();
                }

                // If no work order was created yet, or the last work order that was created is older than the newest datetime, the scheduler is ready to run.
                isReady = _workOrderSchedule.LastWorkOrder == null || _workOrderSchedule.LastWorkOrder.CreatedDate.GetValueOrDefault() < storedDateTime;
                if (isReady)
                {
                    // This is left null whenever the scheduler is not ready.
                    scheduledDateTime = newDateTime;
                }
            }

            return isReady;
        }
    }
}
