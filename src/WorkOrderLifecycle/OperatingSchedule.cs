using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Utility.Common;
using BrariVan.Core.Credential;
using BrariVan.Core.Security;
using BrariVan.Core.Licensing;
using BrariVan.Core.BOM;
using BrariVan.Core.Configuration;
using BrariVan.Business.Administration;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
	/// <summary>
	/// Represents the tracking agency's operating schedule
	/// </summary>
	public class OperatingSchedule
	{		
		/// <summary>
		/// One full day as a TimeSpan, equal to midnight at the end of the day.
		/// </summary>
		private readonly TimeSpan EndOfDay = new TimeSpan(1, 0, 0, 0);

		private IDictionary<int, DateTime> _holidays = new Dictionary<int, DateTime>();
		private ICollection<DayOfWeek> _operatingDaysOfWeek = new List<DayOfWeek>();
		private Range<TimeSpan> _operatingHours;

        /// <summary>
        /// Gets or sets the holidays.
        /// </summary>
        /// <value>The holidays.</value>
		public IDictionary<int, DateTime> Holidays
		{
			get { return _holidays; }				
			set { _holidays = value; }
		}

		/// <summary>
		/// Gets or sets the operating days of week.
		/// </summary>
		/// <value>The operating days of week.</value>
		public ICollection<DayOfWeek> OperatingDaysOfWeek
		{
			get { return _operatingDaysOfWeek; }				
			set { _operatingDaysOfWeek = value; }
		}

		/// <summary>
		/// Gets or sets the operating hours.
		/// </summary>
		/// <value>The operating hours.</value>
		public Range<TimeSpan> OperatingHours
		{
			get { return _operatingHours; }				
			set { _operatingHours = value; }
		}

		/// <summary>
		/// The number of operating minutes per day
		/// </summary>
		public int OperatingMinutesPerDay
		{
			get
			{
				TimeSpan operatingMinutesPerDay = _operatingHours.End - _operatingHours.Start;
				// Hours that end at or before their start run overnight into the next day, as in
				// OperatingDay: 22:00 to 06:00 gives 480 minutes, equal start and end 1440.
				if (_operatingHours.End <= _operatingHours.Start)
				{
					operatingMinutesPerDay += EndOfDay;
				}
				return (int)operatingMinutesPerDay.TotalMinutes;
			}
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="OperatingSchedule"/> class.
        /// </summary>
        /// <param name="credentials">The credentials.</param>
		public OperatingSchedule(SecurityCredentials credentials)
        {
            OperatingScheduleConfiguration operatingScheduleConfiguration = Administration.Administration.ConfigurationManager.GetOperatingScheduleConfiguration(credentials);
            _operatingDaysOfWeek = operatingScheduleConfiguration.OperatingDaysOfWeek;
            _holidays = operatingScheduleConfiguration.Holidays;
            _operatingHours = operatingScheduleConfiguration.OperatingHours;
		}

		/// <summary>
		/// Determines whether the specified dateTime is an operating day.
		/// </summary>
		/// <param name="dateTime">The date time.</param>
		/// <returns>
		/// 	<c>true</c> if the specified dateTime is an operating day, otherwise <c>false</c>.
		/// </returns>
        public bool IsOperatingDay(DateTime dateTime)
        {
            // An empty set of operating weekdays means every day is an operating day, holidays
            // still excluded.
            bool isOperatingDay = (_operatingDaysOfWeek.Contains(dateTime.DayOfWeek) || _operatingDaysOfWeek.Count == 0) && !IsHoliday(dateTime);

            return isOperatingDay;
		}

		/// <summary>
		/// Determines whether the specified dateTime is a holiday.
		/// </summary>
		/// <param name="dateTime">The date time.</param>
		/// <returns>
		/// 	<c>true</c> if the specified dateTime is holiday; otherwise, <c>false</c>.
		/// </returns>
        private bool IsHoliday(DateTime dateTime)
        {
            // Holidays are keyed by day of year, so a holiday matches the same ordinal day in
            // every year and shifts by one date after February in leap years.
            bool isHoliday = _holidays.ContainsKey(dateTime.DayOfYear);

			return isHoliday;
		}

        /// <summary>
        /// A date time is new in the work shift if it comes after the mark that represents the 
        /// beginning of the operating hours - and if it is not the very beginning of the work day
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>
        ///     <c>true</c> if is operating start; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAfterOperatingStart(DateTime dateTime)
        {
            DateTime operatingStart = MergeTimeToDate(_operatingHours.Start, dateTime);
            // Strictly after: a time exactly at operating start is not counted as after it.
            bool isOperatingStart = (dateTime > operatingStart);

            return isOperatingStart;
        }

		/// <summary>
		/// A date time is ending of the work shift if it comes before the mark that represents the end
		/// of the operating hours - and if it is not the very ending of the work day (12am)
		/// </summary>
		/// <param name="dateTime">The date time.</param>
		/// <returns>
		/// 	<c>true</c> if is ending; otherwise, <c>false</c>.
		/// </returns>
	    public bool IsBeforeOperatingEnd(DateTime dateTime)
		{
    		DateTime operatingEnd = MergeTimeToDate(_operatingHours.End, dateTime);
			// Overnight hours end on the next day, as in OperatingDay, so a seed late in the
			// evening is still before the end of the shift begun that day.
			if (_operatingHours.End <= _operatingHours.Start)
			{
				operatingEnd = operatingEnd.AddDays(1);
			}
			// Strictly before: a time exactly at operating end does not count, so it moves to the
			// next day.
			bool isOperatingEnd = (dateTime < operatingEnd);

			return isOperatingEnd;
		}

		private DateTime MergeTimeToDate(TimeSpan timeSpan, DateTime dateTime)
		{
			DateTime currentDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
			// Example: 9 March with a 17:00 span gives 9 March 17:00; a 1-day span gives midnight
			// of the next day.
			currentDate += timeSpan;
			return currentDate;
        }
    }
}
