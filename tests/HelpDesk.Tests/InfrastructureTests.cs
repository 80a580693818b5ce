/*
 * Each calendar test builds its calendar through Calendar(), which first adds a holiday on the
 * Monday after Friday to the master schedule, so every expected calendar date assumes that
 * holiday; the tree and configuration tests need no database rows.
 */
using System;
using System.Collections.Generic;
using BrariVan.Business.HelpDesk.HelpDeskImpl;
using BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle;
using BrariVan.Core.Configuration;
using BrariVan.Core.Configuration.Section;
using BrariVan.Core.DataAccess;
using Xunit;

namespace HelpDesk.Tests
{
    /// <summary>
    /// The rules of the first-commit files that came in with the foundation: calendar arithmetic over the master
    /// operating schedule (Monday to Friday 08:00-17:00 in schema.sql), the work order id tree and the component
    /// configuration's defaults.
    /// </summary>
    public class InfrastructureTests : TestDatabase
    {
        // Friday 7 March 2025; the Monday after (10 March) is made a holiday.
        private static readonly DateTime Friday = new DateTime(2025, 3, 7);

        private HelpDeskCalendar Calendar()
        {
            using (DBSession session = Session())
            {
                // The holiday row is written before the HelpDeskCalendar is created, so it is
                // already in the schedule when the calendar is built.
                session.Execute("INSERT INTO Holiday (OperatingScheduleId, NAME, HOLIDAYDATE) SELECT OperatingScheduleId, 'Spring', @p0 FROM OperatingSchedule WHERE ISMASTER = 1",
                    Friday.AddDays(3));
            }
            return new HelpDeskCalendar(SignIn());
        }

        [Fact]
        public void CalendarCountsOnlyOperatingMinutesOfTheMasterSchedule()
        {
            HelpDeskCalendar calendar = Calendar();

            // 30 minutes on Friday, then past the weekend and the Monday holiday to Tuesday.
            Assert.Equal(Friday.AddDays(4).AddHours(8.5), calendar.Add(Friday.AddHours(16.5), 0, 1, 0, true));
            // Subtract undoes Add: one operating hour back from Tuesday 08:30 gives Friday 16:30,
            // skipping the holiday and the weekend in the same way.
            Assert.Equal(Friday.AddHours(16.5), calendar.Subtract(Friday.AddDays(4).AddHours(8.5), 0, 1, 0, true));
            // A day is one day's operating minutes (540): Wednesday 10:00 + 420 + 120 = Thursday 10:00.
            Assert.Equal(Friday.AddDays(-1).AddHours(10), calendar.Add(Friday.AddDays(-2).AddHours(10), 1, 0, 0, true));
            // By the clock.
            Assert.Equal(Friday.AddHours(17.5), calendar.Add(Friday.AddHours(16.5), 0, 1, 0, false));
        }

        [Fact]
        public void CalendarStartsCountingAtTheNextOpening()
        {
            HelpDeskCalendar calendar = Calendar();
            DateTime thursday = Friday.AddDays(-1);

            // A 07:00 start is before the 08:00 opening, so counting starts at 08:00 and 30
            // minutes gives 08:30; an 18:00 start is after the 17:00 close, so counting starts at
            // Friday's opening.
            Assert.Equal(thursday.AddHours(8.5), calendar.Add(thursday.AddHours(7), 0, 0, 30, true));
            Assert.Equal(Friday.AddHours(8.5), calendar.Add(thursday.AddHours(18), 0, 0, 30, true));
        }

        [Fact]
        public void OvernightHoursRunIntoTheNextDay()
        {
            // Every OperatingSchedule row is set to 22:00-06:00 before Calendar() builds the
            // calendar, so each shift runs past midnight.
            using (DBSession session = Session())
                session.Execute("UPDATE OperatingSchedule SET OPENINGTIME = '22:00', CLOSINGTIME = '06:00'");
            HelpDeskCalendar calendar = Calendar();
            DateTime thursday = Friday.AddDays(-1);

            // An evening start counts in the shift begun that day; a day is its 480 minutes.
            Assert.Equal(Friday, calendar.Add(thursday.AddHours(23), 0, 1, 0, true));
            // Worked: thursday minus one hour is Wednesday 23:00, and one day of 480 minutes
            // (22:00 to 06:00) lands on Thursday 23:00.
            Assert.Equal(thursday.AddHours(23), calendar.Add(thursday.AddHours(-1), 1, 0, 0, true));
        }

        [Fact]
        public void ScheduleWithoutWeekdaysOperatesEveryDayButHolidays()
        {
            HelpDeskCalendar calendar = Calendar();
            // Clearing the weekdays on the already built calendar's schedule makes Saturday and
            // Sunday operating days, while the Monday holiday is still skipped.
            calendar.OperatingSchedule.OperatingDaysOfWeek.Clear();

            Assert.Equal(Friday.AddDays(1).AddHours(8.5), calendar.Add(Friday.AddHours(16.5), 0, 1, 0, true));
            // Sunday 16:30 plus 30 minutes reaches the 17:00 close; Monday is the holiday, so the
            // other 30 minutes end on Tuesday at 08:30.
            Assert.Equal(Friday.AddDays(4).AddHours(8.5), calendar.Add(Friday.AddDays(2).AddHours(16.5), 0, 1, 0, true));
        }

        [Fact]
        public void WorkOrderIdTreeFindsTheParentOfAnAssignment()
        {
            WorkOrderIdTree tree = new WorkOrderIdTree();
            tree.AddAssignment(1, 10);
            tree.AddAssignment(1, 11);
            tree.AddAssignment(2, 20);

            Assert.Equal(new[] { 10, 11 }, tree[1]);
            // FindParent returns the work order an assignment was added under, and -1 for an id
            // that was never added.
            Assert.Equal(1, tree.FindParent(11));
            Assert.Equal(2, tree.FindParent(20));
            Assert.Equal(-1, tree.FindParent(99));
        }

        [Fact]
        public void ConfigurationKeepsItsDefaultsForMissingOrNonPositiveValues()
        {
            // Activator with nonPublic set to true can also reach a non-public parameterless
            // constructor.
            HelpDeskConfiguration configuration = (HelpDeskConfiguration)Activator.CreateInstance(typeof(HelpDeskConfiguration), true);
            List<ConfigurationParameter> parameters = new List<ConfigurationParameter>
            {
                new ConfigurationParameter("WorkOrderCopyRangeMax", "-4", new List<ConfigurationParameterAttribute>())
            };

            // Only WorkOrderCopyRangeMax is given, and its value is -4, so the asserts expect its
            // default of 10; NumberOfWorkOrdersForBatchOperation is not given and keeps 100.
            configuration.Initialize(new ConfigurationSection("HelpDesk", parameters));

            Assert.Equal(10, configuration.WorkOrderCopyRangeMax);
            Assert.Equal(100, configuration.NumberOfWorkOrdersForBatchOperation);
        }
    }
}
