/*
 * Turns an OperatingSchedule's time-of-day range into concrete start and end DateTimes anchored on
 * a seed date, and exposes boundary checks against that window. When the range's end is not later
 * than its start, the window ends on the following day.
 */
using System;

using BrariVan.Core.BOM.Administration;
using BrariVan.Utility.Common;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    public class OperatingDay
    {
        /// <summary>
        /// Copied from the schedule's own per-day figure rather than computed from the begin and
        /// end times, so it can differ from the actual length of the window.
        /// </summary>
        private int _operatingMinutes;
        private DateTime _beginOfOperation;
        private DateTime _endOfOperation;

        public int OperatingMinutes
        {
            get { return _operatingMinutes; }
        }

        public DateTime BeginOfOperation
        {
            get { return _beginOfOperation; }
        }

        public DateTime EndOfOperation
        {
            get { return _endOfOperation; }
        }


        /// <summary>
        /// Creates an OperatingDay which is representative of an OperatingSchedule. The timestring 
        /// of the operatingschedule takes on the seed datetime date.
        /// Handles Overnight style jobs.
        /// </summary>
        /// <param name="seedDateTime"></param>
        /// <param name="operatingSchedule"></param>
        public OperatingDay(DateTime seedDateTime, OperatingSchedule operatingSchedule)
        {
            _operatingMinutes = operatingSchedule.OperatingMinutesPerDay;
            Range<TimeSpan> opHours = operatingSchedule.OperatingHours;

            // A strictly later end is a same-day window; for example, 08:00–17:00 on seed day D
            // runs from D 08:00 to D 17:00.
            if (opHours.End > operatingSchedule.OperatingHours.Start) //normal
            {
                _beginOfOperation = MergeTimeToDate(operatingSchedule.OperatingHours.Start, seedDateTime);
                _endOfOperation = MergeTimeToDate(operatingSchedule.OperatingHours.End, seedDateTime);
            }
            else //overnight
            {
                // For an overnight range such as 22:00–06:00 on day D, the window runs from D
                // 22:00 to D+1 06:00; an end equal to the start also takes this branch, which
                // gives a 24-hour window.
                _beginOfOperation = MergeTimeToDate(operatingSchedule.OperatingHours.Start, seedDateTime);
                seedDateTime = seedDateTime.AddDays(1);
                _endOfOperation = MergeTimeToDate(operatingSchedule.OperatingHours.End, seedDateTime);
            }
        }

        public bool IsBeforeEndOfOperation(DateTime dateTime)
        {
            bool returnValue;

            // Strict comparison, so a time exactly equal to the end of operation does not count as
            // before it.
            returnValue = dateTime < _endOfOperation;

            return returnValue;
        }

        public bool IsAfterBeginOfOperation(DateTime dateTime)
        {
            bool returnValue;

            // Strict comparison, so a time exactly equal to the start of operation does not count
            // as after it.
            returnValue = dateTime > _beginOfOperation;

            return returnValue;
        }

        /// <summary>
        /// Merges a timespan with a date
        /// </summary>
        /// <param name="timeSpan"></param>
        /// <param name="seedDateTime"></param>
        /// <returns></returns>
        private DateTime MergeTimeToDate(TimeSpan timeSpan, DateTime seedDateTime)
        {
            DateTime mergedDateTime;

            // Only the date part of the seed is kept, and the resulting DateTime has an
            // Unspecified Kind; a time span of 24 hours or more rolls over into a later day.
            mergedDateTime = new DateTime(seedDateTime.Year, seedDateTime.Month, seedDateTime.Day);
            mergedDateTime = mergedDateTime + timeSpan;

            return mergedDateTime;
        }
    }
}
