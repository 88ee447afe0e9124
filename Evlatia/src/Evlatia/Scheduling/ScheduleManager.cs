using System;
using System.Collections.Generic;

namespace Evlatia.Scheduling
{
    /// <summary>
    /// Turns schedules into dates. Every step is counted from the first instance, so a schedule
    /// that starts on a month end keeps it: monthly from Jan 31 gives Feb 28 (29), Mar 31, Apr 30.
    /// </summary>
    public static class ScheduleManager
    {
        /// <summary>
        /// A schedule without an end, asked for without an end date, runs this many years past the
        /// later of today and its first instance.
        /// </summary>
        public const int OpenEndYears = 2;

        /// <summary>
        /// The dates of a schedule from its first instance to its own end.
        /// </summary>
        public static List<DateTime> GetOccurrences(ISchedule schedule)
        {
            return GetOccurrences(schedule, DefaultEnd(schedule));
        }

        /// <summary>
        /// The dates of a schedule from its first instance to its own end or the given end date,
        /// whichever comes first; both ends are inclusive. Once gives the first instance alone,
        /// Unknown gives nothing, and an occurrence count of 0 gives nothing.
        /// </summary>
        public static List<DateTime> GetOccurrences(ISchedule schedule, DateTime end)
        {
            var dates = new List<DateTime>();
            if (schedule.NoEnd == ScheduleEndTypes.EndingDate && schedule.LastInstance < end)
                end = schedule.LastInstance;
            // Once ignores the count, as the labels of the payment and fee settings do.
            int count = schedule.ScheduleType == ScheduleTypes.Once ? 1
                : schedule.NoEnd == ScheduleEndTypes.OccurrenceCount ? schedule.OccurrenceCount : int.MaxValue;
            foreach (DateTime d in Candidates(schedule))
            {
                if (dates.Count >= count || d > end)
                    break;
                // Day rules can place a candidate before the first instance (FirstDay from the
                // 20th, for example); such dates are not occurrences and are not counted.
                if (d >= schedule.FirstInstance)
                    dates.Add(d);
            }
            return dates;
        }

        /// <summary>
        /// The dates of several schedules, each to its own end. A later schedule replaces every
        /// date on or after its first instance, so the schedules are expected in date order.
        /// </summary>
        public static List<DateTime> GetOccurrences(List<ISchedule> schedules)
        {
            return Combine(schedules, null);
        }

        /// <summary>
        /// As GetOccurrences(List&lt;ISchedule&gt;), with no date after end.
        /// </summary>
        public static List<DateTime> GetOccurrences(List<ISchedule> schedules, DateTime end)
        {
            return Combine(schedules, end);
        }

        /// <summary>Same as GetOccurrences(schedule).</summary>
        public static List<DateTime> GetDates(ISchedule schedule) { return GetOccurrences(schedule); }

        /// <summary>Same as GetOccurrences(schedule).</summary>
        public static List<DateTime> Schedule(ISchedule schedule) { return GetOccurrences(schedule); }

        /// <summary>Same as GetOccurrences(schedule).</summary>
        public static List<DateTime> GetAllDateTimes(ISchedule schedule) { return GetOccurrences(schedule); }

        /// <summary>Same as GetOccurrences(schedule).</summary>
        public static List<DateTime> getAllPaymentDates(ISchedule schedule) { return GetOccurrences(schedule); }

        /// <summary>Same as GetOccurrences(schedule); index 0 is the first instance.</summary>
        public static List<DateTime> GetInstanceDates(ISchedule schedule) { return GetOccurrences(schedule); }

        /// <summary>Same as GetOccurrences(schedule).</summary>
        public static List<DateTime> ConstructInstances(ISchedule schedule) { return GetOccurrences(schedule); }

        /// <summary>Same as GetOccurrences(schedule).</summary>
        public static List<DateTime> CalculateSchedule(ISchedule schedule) { return GetOccurrences(schedule); }

        /// <summary>Same as GetOccurrences(schedule, end).</summary>
        public static List<DateTime> RecurringDates(ISchedule schedule, DateTime end) { return GetOccurrences(schedule, end); }

        /// <summary>Same as GetOccurrences(schedule, end).</summary>
        public static List<DateTime> GetScheduleDates(ISchedule schedule, DateTime end) { return GetOccurrences(schedule, end); }

        /// <summary>Same as GetOccurrences(schedule, end).</summary>
        public static List<DateTime> GetOccurrencesUntil(ISchedule schedule, DateTime end) { return GetOccurrences(schedule, end); }

        /// <summary>
        /// Removes from the list every date before min or after max; both bounds are kept.
        /// </summary>
        public static void TrimDates(List<DateTime> dates, DateTime min, DateTime max)
        {
            dates.RemoveAll(d => d < min || d > max);
        }

        /// <summary>Same as TrimDates.</summary>
        public static void FilterDates(List<DateTime> dates, DateTime min, DateTime max) { TrimDates(dates, min, max); }

        /// <summary>Same as TrimDates.</summary>
        public static void KeepDatesBetween(List<DateTime> dates, DateTime min, DateTime max) { TrimDates(dates, min, max); }

        /// <summary>
        /// The frequency of a schedule in words: the type's name ("Monthly", "Semimonthly"), or
        /// "Every 3 Months" and the like where a quantity skips periods. Empty for no schedule.
        /// </summary>
        public static string GetScheduleAsText(ISchedule schedule)
        {
            if (schedule == null)
                return "";
            int n = Repeat(schedule);
            if (n == 1)
                return schedule.ScheduleType.ToString();
            string[] units = { "Days", "Weeks", "Months", "Quarters", "Years" };
            ScheduleTypes[] types = { ScheduleTypes.Daily, ScheduleTypes.Weekly, ScheduleTypes.Monthly, ScheduleTypes.Quarterly, ScheduleTypes.Annually };
            return "Every " + n + " " + units[Array.IndexOf(types, schedule.ScheduleType)];
        }

        /// <summary>Same as GetScheduleAsText.</summary>
        public static string DescribeFrequency(ISchedule schedule) { return GetScheduleAsText(schedule); }

        /// <summary>
        /// The number of whole unit periods of the schedule type between two dates, counted back
        /// from the later date as for an APR; the days left over go to oddDays. Daily, weekly and
        /// bi-weekly periods are 1, 7 and 14 days, a semi-monthly period is half a month (15 days
        /// or a month), Once is a year and Unknown a month. Jan 10 to Mar 15, monthly: 2 periods
        /// and 5 odd days.
        /// </summary>
        public static int GetDaysBetween(DateTime start, DateTime end, ScheduleTypes type, ref int oddDays)
        {
            start = start.Date;
            end = end.Date;
            int days = (end - start).Days;
            int unit = type == ScheduleTypes.Daily ? 1 : type == ScheduleTypes.Weekly ? 7 : type == ScheduleTypes.Biweekly ? 14 : 0;
            if (unit > 0)
            {
                oddDays = days % unit;
                return days / unit;
            }
            bool halves = type == ScheduleTypes.Semimonthly;
            int months = halves ? 1 : type == ScheduleTypes.Once ? 12 : Math.Max(MonthsPer(type), 1);
            int monthsApart = (end.Year - start.Year) * 12 + end.Month - start.Month;
            int k = Math.Max(halves ? monthsApart * 2 + 2 : monthsApart / months + 1, 0);
            while (k > 0 && Back(end, k, months, halves) < start)
                k--;
            oddDays = (Back(end, k, months, halves) - start).Days;
            return k;
        }

        /// <summary>Same as GetDaysBetween, with the odd days as an out argument.</summary>
        public static int GetDelta(DateTime start, DateTime end, ScheduleTypes type, out int oddDays)
        {
            oddDays = 0;
            return GetDaysBetween(start, end, type, ref oddDays);
        }

        /// <summary>
        /// Moves a date onto the schedule's day rules: for the month-based types the day within the
        /// month that MonthlySchedule names, then forward past any weekday that Days leaves out.
        /// With neither rule set the date stands.
        /// </summary>
        public static DateTime Adjust(ISchedule schedule, DateTime date)
        {
            if (MonthsPer(schedule.ScheduleType) > 0)
                date = PlaceInMonth(schedule.MonthlySchedule, schedule.FirstInstance, date);
            while (!IsAllowed(schedule.Days, date))
                date = date.AddDays(1);
            return date;
        }

        private static List<DateTime> Combine(List<ISchedule> schedules, DateTime? end)
        {
            var dates = new List<DateTime>();
            foreach (ISchedule s in schedules)
            {
                dates.RemoveAll(d => d >= s.FirstInstance);
                dates.AddRange(GetOccurrences(s, end ?? DefaultEnd(s)));
            }
            return dates;
        }

        private static DateTime DefaultEnd(ISchedule schedule)
        {
            if (schedule.NoEnd == ScheduleEndTypes.EndingDate || schedule.NoEnd == ScheduleEndTypes.OccurrenceCount)
                return DateTime.MaxValue;
            DateTime from = schedule.FirstInstance > DateTime.Today ? schedule.FirstInstance : DateTime.Today;
            return from.Year > 9999 - OpenEndYears ? DateTime.MaxValue : from.AddYears(OpenEndYears);
        }

        /// <summary>
        /// Candidate dates in ascending order, before the end rules; they stop at the calendar's
        /// end. Daily drops days that Days leaves out; weekly and bi-weekly give every day in Days
        /// of each active week (the weekday of the first instance when Days is empty).
        /// </summary>
        private static IEnumerable<DateTime> Candidates(ISchedule s)
        {
            DateTime first = s.FirstInstance;
            int repeat = Repeat(s);
            switch (s.ScheduleType)
            {
                case ScheduleTypes.Unknown:
                    yield break;
                case ScheduleTypes.Once:
                    yield return Adjust(s, first);
                    yield break;
                case ScheduleTypes.Daily:
                    for (DateTime d = first; d != DateTime.MaxValue; d = Shift(d, 0, repeat))
                        if (IsAllowed(s.Days, d))
                            yield return d;
                    yield break;
                case ScheduleTypes.Weekly:
                case ScheduleTypes.Biweekly:
                    int weeks = s.ScheduleType == ScheduleTypes.Biweekly ? 2 : repeat;
                    if ((s.Days & AllDays) == 0)
                    {
                        for (DateTime d = first; d != DateTime.MaxValue; d = Shift(d, 0, 7 * weeks))
                            yield return d;
                        yield break;
                    }
                    for (DateTime sunday = Shift(first, 0, -(int)first.DayOfWeek); sunday != DateTime.MaxValue; sunday = Shift(sunday, 0, 7 * weeks))
                        for (int i = 0; i < 7; i++)
                            if (IsAllowed(s.Days, sunday.AddDays(i)))
                                yield return sunday.AddDays(i);
                    yield break;
                case ScheduleTypes.Semimonthly:
                    // Two dates a month, 15 days apart: Jan 5, Jan 20, Feb 5, Feb 20.
                    for (int k = 0; ; k++)
                    {
                        DateTime d = Shift(first, k / 2, k % 2 * 15);
                        if (d == DateTime.MaxValue)
                            yield break;
                        yield return Adjust(s, d);
                    }
                default:
                    int months = MonthsPer(s.ScheduleType) * repeat;
                    for (int k = 0; ; k++)
                    {
                        DateTime d = Shift(first, months * k, 0);
                        if (d == DateTime.MaxValue)
                            yield break;
                        yield return Adjust(s, d);
                    }
            }
        }

        private const Days AllDays = (Days)127;

        private static bool IsAllowed(Days days, DateTime date)
        {
            return (days & AllDays) == 0 || (days & (Days)(1 << (int)date.DayOfWeek)) != 0;
        }

        /// <summary>
        /// The months between occurrences of the month-based types (quantities aside); 0 for the rest.
        /// </summary>
        private static int MonthsPer(ScheduleTypes type)
        {
            switch (type)
            {
                case ScheduleTypes.Monthly: return 1;
                case ScheduleTypes.Bimonthly: return 2;
                case ScheduleTypes.Quarterly: return 3;
                case ScheduleTypes.Semiannually: return 6;
                case ScheduleTypes.Annually: return 12;
                case ScheduleTypes.Biennially: return 24;
                default: return 0;
            }
        }

        /// <summary>
        /// How many base periods one step of the schedule spans: one plus the periods its quantity
        /// says to skip, for the daily, weekly, monthly, quarterly and yearly types; 1 for the rest.
        /// </summary>
        private static int Repeat(ISchedule s)
        {
            switch (s.ScheduleType)
            {
                case ScheduleTypes.Daily: return s.DayQuantity + 1;
                case ScheduleTypes.Weekly: return s.WeekQuantity + 1;
                case ScheduleTypes.Monthly: return s.MonthQuantity + 1;
                case ScheduleTypes.Quarterly: return s.QuarterQuantity + 1;
                case ScheduleTypes.Annually: return s.YearQuantity + 1;
                default: return 1;
            }
        }

        /// <summary>
        /// The date moved by months and days, or DateTime.MaxValue past the calendar's end.
        /// </summary>
        private static DateTime Shift(DateTime date, int months, int days)
        {
            try
            {
                return date.AddMonths(months).AddDays(days);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MaxValue;
            }
        }

        private static DateTime Back(DateTime end, int periods, int months, bool halves)
        {
            return halves ? end.AddMonths(-(periods / 2)).AddDays(-(periods % 2) * 15) : end.AddMonths(-periods * months);
        }

        /// <summary>
        /// The day in the date's month that the rule names. Monday to Sunday share their values
        /// with LastMonday to LastSunday, so they give that weekday in the same week of the month
        /// as the anchor (the 2nd Tuesday for an anchor on the 10th), or the last one when the
        /// month has no such week.
        /// </summary>
        private static DateTime PlaceInMonth(MonthlyScheduleTypes rule, DateTime anchor, DateTime date)
        {
            DateTime first = date.AddDays(1 - date.Day);
            DateTime last = first.AddDays(DateTime.DaysInMonth(date.Year, date.Month) - 1);
            switch (rule)
            {
                case MonthlyScheduleTypes.Unknown: return date;
                case MonthlyScheduleTypes.FirstDay: return first;
                case MonthlyScheduleTypes.LastDay: return last;
                case MonthlyScheduleTypes.Weekday: return Step(first, 1, false);
                case MonthlyScheduleTypes.Weekend: return Step(first, 1, true);
                case MonthlyScheduleTypes.LastWeekday: return Step(last, -1, false);
                case MonthlyScheduleTypes.LastWeekend: return Step(last, -1, true);
            }
            int dayOfWeek = ((int)rule - 6) % 7;
            DateTime d = first.AddDays((dayOfWeek - (int)first.DayOfWeek + 7) % 7 + 7 * ((anchor.Day - 1) / 7));
            return d.Month == date.Month ? d : d.AddDays(-7);
        }

        /// <summary>
        /// The first day from date, stepping by direction, that is a weekend day or a weekday as asked.
        /// </summary>
        private static DateTime Step(DateTime date, int direction, bool weekend)
        {
            while ((date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday) != weekend)
                date = date.AddDays(direction);
            return date;
        }
    }
}
