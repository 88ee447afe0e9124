using System;
using System.Collections.Generic;
using System.Linq;
using Evlatia.Scheduling;
using Xunit;

namespace Moneylender.Tests.Evlatia
{
    public class ScheduleManagerTests
    {
        static Schedule Make(ScheduleTypes type, string first, int count)
        {
            return new Schedule { ScheduleType = type, FirstInstance = DateTime.Parse(first), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = count };
        }

        static string[] Text(IEnumerable<DateTime> dates) => dates.Select(d => d.ToString("yyyy-MM-dd")).ToArray();

        [Theory]
        [InlineData(ScheduleTypes.Monthly, "2024-01-31", "2024-01-31 2024-02-29 2024-03-31 2024-04-30")]
        [InlineData(ScheduleTypes.Bimonthly, "2023-12-31", "2023-12-31 2024-02-29 2024-04-30 2024-06-30")]
        [InlineData(ScheduleTypes.Quarterly, "2023-11-30", "2023-11-30 2024-02-29 2024-05-30 2024-08-30")]
        [InlineData(ScheduleTypes.Semiannually, "2023-08-31", "2023-08-31 2024-02-29 2024-08-31 2025-02-28")]
        [InlineData(ScheduleTypes.Annually, "2024-02-29", "2024-02-29 2025-02-28 2026-02-28 2027-02-28 2028-02-29")]
        [InlineData(ScheduleTypes.Biennially, "2024-02-29", "2024-02-29 2026-02-28 2028-02-29")]
        [InlineData(ScheduleTypes.Semimonthly, "2024-01-05", "2024-01-05 2024-01-20 2024-02-05 2024-02-20")]
        [InlineData(ScheduleTypes.Semimonthly, "2024-01-31", "2024-01-31 2024-02-15 2024-02-29 2024-03-15")]
        [InlineData(ScheduleTypes.Biweekly, "2024-12-20", "2024-12-20 2025-01-03 2025-01-17")]
        [InlineData(ScheduleTypes.Weekly, "2024-12-30", "2024-12-30 2025-01-06")]
        [InlineData(ScheduleTypes.Daily, "2024-02-28", "2024-02-28 2024-02-29 2024-03-01")]
        [InlineData(ScheduleTypes.Once, "2024-05-01", "2024-05-01")]
        public void EachTypeStepsFromItsFirstInstance(ScheduleTypes type, string first, string expected)
        {
            Assert.Equal(expected.Split(' '), Text(ScheduleManager.GetOccurrences(Make(type, first, expected.Split(' ').Length))));
        }

        [Fact]
        public void QuantitiesSkipPeriodsAndDaysSelectOrSkipWeekdays()
        {
            var everyThirdMonth = Make(ScheduleTypes.Monthly, "2024-01-15", 3);
            everyThirdMonth.MonthQuantity = 2;
            Assert.Equal(new[] { "2024-01-15", "2024-04-15", "2024-07-15" }, Text(ScheduleManager.GetOccurrences(everyThirdMonth)));
            Assert.Equal("Every 3 Months", ScheduleManager.GetScheduleAsText(everyThirdMonth));

            var businessDays = Make(ScheduleTypes.Daily, "2024-01-05", 3);
            businessDays.Days = Days.Monday | Days.Tuesday | Days.Wednesday | Days.Thursday | Days.Friday;
            Assert.Equal(new[] { "2024-01-05", "2024-01-08", "2024-01-09" }, Text(ScheduleManager.GetOccurrences(businessDays)));

            var monFri = Make(ScheduleTypes.Biweekly, "2024-12-25", 4);
            monFri.Days = Days.Monday | Days.Friday;
            Assert.Equal(new[] { "2024-12-27", "2025-01-06", "2025-01-10", "2025-01-20" }, Text(ScheduleManager.GetOccurrences(monFri)));

            // A monthly date on a left-out day moves forward: Jun 15 2024 is a Saturday.
            var weekdaysOnly = Make(ScheduleTypes.Monthly, "2024-05-15", 2);
            weekdaysOnly.Days = businessDays.Days;
            Assert.Equal(new[] { "2024-05-15", "2024-06-17" }, Text(ScheduleManager.GetOccurrences(weekdaysOnly)));
        }

        [Theory]
        [InlineData(MonthlyScheduleTypes.LastDay, "2024-01-10", "2024-01-31 2024-02-29 2024-03-31")]
        [InlineData(MonthlyScheduleTypes.FirstDay, "2024-01-10", "2024-02-01 2024-03-01 2024-04-01")]
        [InlineData(MonthlyScheduleTypes.LastWeekday, "2024-03-01", "2024-03-29 2024-04-30 2024-05-31")]
        [InlineData(MonthlyScheduleTypes.Weekday, "2024-06-01", "2024-06-03 2024-07-01 2024-08-01")]
        [InlineData(MonthlyScheduleTypes.Tuesday, "2024-01-09", "2024-01-09 2024-02-13 2024-03-12")]
        [InlineData(MonthlyScheduleTypes.Friday, "2024-01-30", "2024-02-23 2024-03-29 2024-04-26")]
        public void MonthlyDayRulesPlaceEachDate(MonthlyScheduleTypes rule, string first, string expected)
        {
            var s = Make(ScheduleTypes.Monthly, first, 3);
            s.MonthlySchedule = rule;
            Assert.Equal(expected.Split(' '), Text(ScheduleManager.GetOccurrences(s)));
        }

        [Fact]
        public void EndTypesBoundTheDates()
        {
            var until = Make(ScheduleTypes.Monthly, "2024-01-15", 0);
            until.NoEnd = ScheduleEndTypes.EndingDate;
            until.LastInstance = new DateTime(2024, 4, 15);
            Assert.Equal(new[] { "2024-01-15", "2024-02-15", "2024-03-15", "2024-04-15" }, Text(ScheduleManager.GetOccurrences(until)));
            Assert.Equal(2, ScheduleManager.RecurringDates(until, new DateTime(2024, 3, 1)).Count);

            var count = Make(ScheduleTypes.Weekly, "2024-01-01", 3);
            Assert.Equal(2, ScheduleManager.GetOccurrences(count, new DateTime(2024, 1, 8)).Count);

            var open = Make(ScheduleTypes.Monthly, DateTime.Today.ToString("yyyy-MM-dd"), 0);
            open.NoEnd = ScheduleEndTypes.NoEnd;
            Assert.Equal(DateTime.Today.AddYears(ScheduleManager.OpenEndYears), ScheduleManager.GetOccurrences(open).Last());
        }

        [Fact]
        public void EmptyScheduleGivesNoDates()
        {
            Assert.Empty(ScheduleManager.GetOccurrences(Make(ScheduleTypes.Monthly, "2024-01-15", 0)));
            Assert.Empty(ScheduleManager.GetOccurrences(new List<ISchedule>()));
            Assert.Single(ScheduleManager.GetOccurrences(Make(ScheduleTypes.Once, "2024-01-15", 0)));
        }

        [Fact]
        public void LaterScheduleReplacesDatesFromItsStart()
        {
            var first = Make(ScheduleTypes.Monthly, "2024-01-01", 12);
            var second = Make(ScheduleTypes.Semimonthly, "2024-03-10", 3);
            var dates = ScheduleManager.GetOccurrences(new List<ISchedule> { first, second }, new DateTime(2024, 12, 31));
            Assert.Equal(new[] { "2024-01-01", "2024-02-01", "2024-03-01", "2024-03-10", "2024-03-25", "2024-04-10" }, Text(dates));

            ScheduleManager.TrimDates(dates, new DateTime(2024, 2, 1), new DateTime(2024, 3, 25));
            Assert.Equal(new[] { "2024-02-01", "2024-03-01", "2024-03-10", "2024-03-25" }, Text(dates));
        }

        [Theory]
        [InlineData(ScheduleTypes.Monthly, "2024-01-10", "2024-03-15", 2, 5)]
        [InlineData(ScheduleTypes.Semimonthly, "2024-01-10", "2024-03-15", 4, 5)]
        [InlineData(ScheduleTypes.Semimonthly, "2024-01-01", "2024-03-20", 5, 4)]
        [InlineData(ScheduleTypes.Biweekly, "2024-12-20", "2025-01-20", 2, 3)]
        [InlineData(ScheduleTypes.Annually, "2023-03-01", "2024-02-29", 0, 365)]
        public void PeriodsBetweenCountBackFromTheLaterDate(ScheduleTypes type, string start, string end, int periods, int odd)
        {
            int oddDays = -1;
            Assert.Equal(periods, ScheduleManager.GetDaysBetween(DateTime.Parse(start), DateTime.Parse(end), type, ref oddDays));
            Assert.Equal(odd, oddDays);
        }
    }
}
