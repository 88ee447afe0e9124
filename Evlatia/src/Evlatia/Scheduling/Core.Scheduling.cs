using System;
using System.ComponentModel;
using Evlatia.ValueConverters;

namespace Evlatia.Scheduling
{
    /// <summary>
    /// Indicates the types of schedules available
    /// </summary>
    public enum ScheduleTypes : byte
    {
        /// <summary>
        /// Indicates a one-time event
        /// </summary>
        Once = 0,
        /// <summary>
        /// Indicates a yearly event
        /// </summary>
        Annually,
        /// <summary>
        /// Indicates a quarter-year reoccuring event
        /// </summary>
        Quarterly,
        /// <summary>
        /// Indicates a monthly reoccuring event
        /// </summary>
        Monthly,
        /// <summary>
        /// Indicates a weekly reoccuring event
        /// </summary>
        Weekly,
        /// <summary>
        /// Indicates a daily reoccuring event
        /// </summary>
        Daily,
        /// <summary>
        /// Indicates a bi-monthly reoccuring event
        /// </summary>
        Bimonthly,
        /// <summary>
        /// Indicates a bi-annual reoccuring event (twice yearly)
        /// </summary>
        Semiannually,
        /// <summary>
        /// Indicates a reoccuring twice monthly event
        /// </summary>
        Semimonthly = 10,
        /// <summary>
        /// Indicates a bi-weekly reoccuring event
        /// </summary>
        Biweekly = 8,
        /// <summary>
        /// Indicates a bi-annual reoccuring event (every two years)
        /// </summary>
        Biennially,
        /// <summary>
        /// Values 8 and 10 are set out of order, so Biennially follows Biweekly as 9 and no member
        /// is 8 twice.
        /// </summary>
        Unknown = 255,
        /// <summary>
        /// Names callers use for a schedule with no dates.
        /// </summary>
        None = Unknown,
        NoPayment = Unknown
    }

    /// <summary>
    /// Indicates how a schedule will come to a conclusion
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ScheduleEndTypes : byte
    {
        /// <summary>
        /// Indicates the schedule has no end
        /// </summary>
        [Description("No End")]
        NoEnd = 0,
        /// <summary>
        /// Indicates the schedule ends after a date
        /// </summary>
        [Description("Ending Date")]
        EndingDate,
        /// <summary>
        /// Indicates the schedule ends after a certain number of occurrences
        /// </summary>
        [Description("Occurrence Count")]
        OccurrenceCount
    }

    /// <summary>
    /// Indicates the day within a month on which a monthly schedule occurs
    /// </summary>
    public enum MonthlyScheduleTypes : byte
    {
        /// <summary>
        /// Each Last* member shares its value with the matching weekday, so the two cannot be told
        /// apart once stored and Enum.ToString may return either name.
        /// </summary>
        Unknown = 0,
        FirstDay = 1,
        LastDay = 2,
        Weekday = 3,
        Weekend = 4,
        LastWeekday = 5,
        LastWeekend = 6,
        Monday = 7,
        Tuesday = 8,
        Wednesday = 9,
        Thursday = 10,
        Friday = 11,
        Saturday = 12,
        Sunday = 13,
        LastMonday = 7,
        LastTuesday = 8,
        LastWednesday = 9,
        LastThursday = 10,
        LastFriday = 11,
        LastSaturday = 12,
        LastSunday = 13
    }

    /// <summary>
    /// Indicates a days of the week
    /// </summary>
    [Flags]
    public enum Days : byte
    {
        /// <summary>
        /// Flag values, so several days combine with bitwise OR; for example Monday | Friday is 34.
        /// </summary>
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }
    /// <summary>
    /// Represents a scheduled process
    /// </summary>
    public interface ISchedule
    {
        /// <summary>
        /// Returns the type of schedule (ScheduleTypes.Daily, etc)
        /// </summary>
        ScheduleTypes ScheduleType { get; set; }
        /// <summary>
        /// The days of the week on which the schedule occurs.
        /// </summary>
        Days Days { get; set; }
        /// <summary>
        /// The day within the month on which a monthly schedule occurs.
        /// </summary>
        MonthlyScheduleTypes MonthlySchedule { get; set; }
        /// <summary>
        /// The quarter of the year chosen for the schedule
        /// </summary>
        byte ChosenQuarter { get; set; }
        DateTime FirstInstance { get; set; }
        DateTime NextInstance { get; set; }
        Int32 OccurrenceCount { get; set; }
        DateTime LastInstance { get; set; }
        /// <summary>
        /// Despite its name this holds any end condition, not only the no-end case.
        /// </summary>
        ScheduleEndTypes NoEnd { get; set; }
        byte MonthQuantity { get; set; }
        byte YearQuantity { get; set; }
        byte QuarterQuantity { get; set; }
        byte DayQuantity { get; set; }
        Int32 HourQuantity { get; set; }
        byte WeekQuantity { get; set; }
    } // interface ISchedule
} // namespace Nyx.Scheduling
