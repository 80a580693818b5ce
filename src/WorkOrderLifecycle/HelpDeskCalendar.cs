/*
 * Adds or subtracts day, hour and minute amounts to a date, either by plain calendar arithmetic or
 * by counting only time inside the help desk operating schedule. Under the schedule, days are
 * turned into minutes at the schedule's operating minutes per day, and hours are turned into
 * minutes too. Those minutes are then walked across operating days with a navigator. Each day's
 * open window is filled forward or backward until no minutes remain.
 */
using System;
using BrariVan.Core.Credential;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    public class HelpDeskCalendar
    {
        private OperatingSchedule _operatingSchedule;

        public OperatingSchedule OperatingSchedule
        {
            get { return _operatingSchedule; }
            set { _operatingSchedule = value; }
        }

        public HelpDeskCalendar(SecurityCredentials credentials)
        {
            _operatingSchedule = new OperatingSchedule(credentials);
        }

        /// <summary>
        /// Applies days, then hours, then minutes, each step starting from the previous result;
        /// with the schedule on and 480 operating minutes per day, 1 day and 2 hours walk 480 and
        /// then 120 operating minutes.
        /// </summary>
        public DateTime Add(DateTime dateTime, int days, int hours, int minutes, bool shouldObeyOperatingSchedule)
        {
            DateTime addedDays = AddDays(dateTime, days, shouldObeyOperatingSchedule);
            DateTime addedDaysHours = AddHours(addedDays, hours, shouldObeyOperatingSchedule);
            DateTime addedDayshoursMinutes = AddMinutes(addedDaysHours, minutes, shouldObeyOperatingSchedule);
            return addedDayshoursMinutes;
        }

        /// <summary>
        /// Negates all three amounts and reuses Add, so on the scheduled path the walk goes
        /// backward.
        /// </summary>
        public DateTime Subtract(DateTime dateTime, int days, int hours, int minutes, bool shouldObeyOperatingSchedule)
        {
            DateTime subtractAmount = Add(dateTime, (-1 * days), (-1 * hours), (-1 * minutes), shouldObeyOperatingSchedule);
            return subtractAmount;
        }

        private DateTime AddDays(DateTime dateTime, int days, bool shouldObeyOperatingSchedule)
        {
            DateTime dateTimePlusDays;
            if (shouldObeyOperatingSchedule)
            {
                dateTimePlusDays = AddDaysObeyingOperatingSchedule(dateTime, days);
            }
            else
            {
                // Plain calendar days, ignoring the schedule.
                dateTimePlusDays = dateTime.AddDays(days);
            }
            return dateTimePlusDays;
        }

        private DateTime AddHours(DateTime dateTime, int hours, bool shouldObeyOperatingSchedule)
        {
            // Hours are turned into minutes (3 hours becomes 180) so they share the minute logic.
            int minutes = (int)TimeSpan.FromHours(hours).TotalMinutes;
            DateTime dateTimePlusHours = AddMinutes(dateTime, minutes, shouldObeyOperatingSchedule);
            return dateTimePlusHours;
        }

        private DateTime AddMinutes(DateTime dateTime, int minutes, bool shouldObeyOperatingSchedule)
        {
            DateTime dateTimePlusMinutes;
            if (shouldObeyOperatingSchedule)
            {
                dateTimePlusMinutes = AddMinutesObeyingOperatingSchedule(dateTime, minutes);
            }
            else
            {
                dateTimePlusMinutes = dateTime.AddMinutes(minutes);
            }
            return dateTimePlusMinutes;
        }

        private DateTime AddDaysObeyingOperatingSchedule(DateTime dateTime, int days)
        {
            int minutesPerDay = _operatingSchedule.OperatingMinutesPerDay;
            // Two days at 480 operating minutes per day become 960 minutes; negative days give
            // negative minutes and walk backward.
            int minutesToAdd = minutesPerDay * days;
            DateTime dateTimePlusDays = AddMinutes(dateTime, minutesToAdd, true);
            return dateTimePlusDays;
        }

        private DateTime AddMinutesObeyingOperatingSchedule(DateTime dateTime, int minutes)
        {
            DateTime dateTimePlusMinutes = dateTime;
            OperatingDayNavigator navigator = new OperatingDayNavigator(dateTime, _operatingSchedule);

            // Zero minutes takes the subtract branch, whose loop never runs, so the date comes
            // back unchanged.
            if (minutes > 0)
            {
                dateTimePlusMinutes = AddMinutesObeyingOperatingSchedule(dateTime, minutes, navigator);
            }
            else
            {
                dateTimePlusMinutes = SubtractMinutesObeyingOperatingSchedule(dateTime, minutes, navigator);
            }

            return dateTimePlusMinutes;
        }

        private DateTime AddMinutesObeyingOperatingSchedule(DateTime dateTime, int minutes, OperatingDayNavigator operatingDayNavigator)
        {
            DateTime dateTimePlusMinutes = dateTime;
            int minutesRemainingToAdd = minutes;
            // Each pass moves the navigator by one operating day and uses as many minutes as that
            // day's window allows.
            while (minutesRemainingToAdd > 0)
            {
                operatingDayNavigator.MoveNext();
                dateTimePlusMinutes = AddMinutesForOperatingDay(dateTimePlusMinutes, operatingDayNavigator.Current, ref minutesRemainingToAdd);
            }

            return dateTimePlusMinutes;
        }

        private DateTime SubtractMinutesObeyingOperatingSchedule(DateTime dateTime, int minutes, OperatingDayNavigator operatingDayNavigator)
        {
            DateTime dateTimePlusMinutes = dateTime;
            int minutesRemainingToSubtract = minutes * -1;
            while (minutesRemainingToSubtract > 0)
            {
                operatingDayNavigator.MovePrevious();
                dateTimePlusMinutes = SubtractMinutesForOperatingDay(dateTimePlusMinutes, operatingDayNavigator.Current, ref minutesRemainingToSubtract);
            }

            return dateTimePlusMinutes;
        }

        private DateTime AddMinutesForOperatingDay(DateTime dateTime, OperatingDay operatingDay, ref int minutesRemainingToAdd)
        {
            DateTime dateTimePlusMinutes = new DateTime();
            // A time before opening starts counting at opening.
            if (dateTime < operatingDay.BeginOfOperation)
            {
                dateTimePlusMinutes = operatingDay.BeginOfOperation;
            }
            else
            {
                dateTimePlusMinutes = dateTime;
            }

            // Truncated to whole minutes; a start after closing leaves none today, so all the
            // minutes still left carry into the next day.
            int minutesRemainingToEndOfDay = Math.Max(0, (int)operatingDay.EndOfOperation.Subtract(dateTimePlusMinutes).TotalMinutes);
            // For a day open 09:00 to 17:00, starting at 16:00 with 90 minutes left, 60 fit, so
            // the result is 17:00 with 30 carried; if the next day also opens at 09:00, the walk
            // ends there at 09:30.
            if (minutesRemainingToAdd > minutesRemainingToEndOfDay)
            {
                dateTimePlusMinutes = operatingDay.EndOfOperation;
                minutesRemainingToAdd = minutesRemainingToAdd - minutesRemainingToEndOfDay;
            }
            else
            {
                dateTimePlusMinutes = dateTimePlusMinutes.AddMinutes(minutesRemainingToAdd);
                minutesRemainingToAdd = 0;
            }

            return dateTimePlusMinutes;
        }

        private DateTime SubtractMinutesForOperatingDay(DateTime dateTime, OperatingDay operatingDay, ref int minutesRemainingToSubtract)
        {
            DateTime dateTimePlusMinutes;
            // A time after closing is counted back from closing.
            if (dateTime > operatingDay.EndOfOperation)
            {
                dateTimePlusMinutes = operatingDay.EndOfOperation;
            }
            else
            {
                dateTimePlusMinutes = dateTime;
            }

            int minutesRemainingToBeginOfDay = (int)dateTimePlusMinutes.Subtract(operatingDay.BeginOfOperation).TotalMinutes;
            // For a day open 09:00 to 17:00, starting at 10:00 with 90 minutes to remove, 60 fit,
            // giving 09:00 with 30 carried; if the previous day has the same hours, the walk
            // starts from its 17:00 closing and ends at 16:30.
            if (minutesRemainingToSubtract > minutesRemainingToBeginOfDay)
            {
                dateTimePlusMinutes = operatingDay.BeginOfOperation;
                minutesRemainingToSubtract = minutesRemainingToSubtract - minutesRemainingToBeginOfDay;
            }
            else
            {
                dateTimePlusMinutes = dateTimePlusMinutes.AddMinutes(minutesRemainingToSubtract * -1);
                minutesRemainingToSubtract = 0;
            }

            return dateTimePlusMinutes;
        }
    }
}
