using System;
using System.Linq;

namespace Evlatia.Scheduling
{
	/// <summary>
	/// Defines a schedule to use when sheduling Appointments, Events, etc.
	/// </summary>
	public class Schedule : ISchedule
	{
		#region Constructors

		/// <summary>
		/// Initializes the occurrence count of this new instance of Schedule.
		/// </summary>
		public Schedule()
		{
			// A new schedule starts with two occurrences; every other setting keeps its type
			// default, so every Quantity is 0 and every date is DateTime.MinValue.
			OccurrenceCount = 2;
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="pCopyFrom">Instance to Copy Props Values from.</param>
		public Schedule(ISchedule pCopyFrom)
		{
			// Every ISchedule member is copied by plain assignment; dates, numbers and enum flags
			// are value types, so the copy shares no state with the source.
			this.ChosenQuarter = pCopyFrom.ChosenQuarter;
			this.Days = pCopyFrom.Days;
			this.FirstInstance = pCopyFrom.FirstInstance;
			this.NextInstance = pCopyFrom.NextInstance;
			this.LastInstance = pCopyFrom.LastInstance;
			this.MonthQuantity = pCopyFrom.MonthQuantity;
			this.MonthlySchedule = pCopyFrom.MonthlySchedule;
			this.NoEnd = pCopyFrom.NoEnd;
			// OccurrenceCount comes from the source, overriding the default of 2 that the
			// parameterless constructor sets.
			this.OccurrenceCount = pCopyFrom.OccurrenceCount;
			this.ScheduleType = pCopyFrom.ScheduleType;
			this.YearQuantity = pCopyFrom.YearQuantity;
			this.QuarterQuantity = pCopyFrom.QuarterQuantity;
			this.DayQuantity = pCopyFrom.DayQuantity;
			this.HourQuantity = pCopyFrom.HourQuantity;
			this.WeekQuantity = pCopyFrom.WeekQuantity;
		}

		#endregion

		#region ISchedule Impl



		/// <summary>
		/// Copies this Schedule's readable and writable property values onto the given Schedule.
		/// </summary>
		/// <param name="pSchedule"></param>
		public void MaskMyMeWith(ISchedule pSchedule)
		{
			// Reflection makes this copy track any read-write property added to Schedule later,
			// unlike the copy constructor, whose list must be extended by hand.
			Type tCharmsOnThisOne = pSchedule.GetType();
			// Properties are taken from Schedule, not from the source's runtime type, so members
			// added by a subclass of Schedule are not copied.
			System.Reflection.PropertyInfo[] existingProperties = (typeof(Schedule)).GetProperties();
			foreach (var item in existingProperties)
			{
				// Only properties with both a getter and a setter are copied; read-only or
				// write-only ones are skipped.
				if (item.CanRead && item.CanWrite)
				{
					// The lookup is by name on the target's runtime type, so a target type lacking
					// a public property of the same name makes GetProperty return null and this
					// line throws; a same-named property of a different type throws from SetValue.
					tCharmsOnThisOne.GetProperty(item.Name).SetValue(pSchedule, item.GetValue(this));
				}
			}
		}

		/// <summary>
		/// This var is used when scheduling in Quarters.  Its value determines the next month scheduled to appear.
		/// EG.  First month in Quarter 1 is January, so value is 0.  First month in Quarter 2 is April, so value is 3.
		/// First Month in Quarter 3 is JUly, so value is 6, and first Month in Quarter 4 is October, so value is 9.
		/// </summary>
		public byte ChosenQuarter { get; set; }

		/// <summary>
		/// Used for Scheduling in DAYS.  Use the Days Enumeration as Bit Flags to select the Day your schedule will
		/// Appear on.
		/// </summary>
		public Days Days { get; set; }

		/// <summary>
		/// This is the first time your schedule will appear.  Your schedule may recur sometime after this value.
		/// </summary>
		public DateTime FirstInstance { get; set; }

		/// <summary>
		/// This is the next time your schedule will appear.
		/// </summary>
		public DateTime NextInstance { get; set; }

		/// <summary>
		/// This is the last time your schedule will appear.
		/// </summary>
		public DateTime LastInstance { get; set; }

		/// <summary>
		/// Used when Scheduling in Months.  Tells us how many months to skip till the schedule appears again.
		/// </summary>
		public byte MonthQuantity { get; set; }

		/// <summary>
		/// Tells us what weeks eligable in a Month your Schedule's Instances will occur on.
		/// </summary>
		public MonthlyScheduleTypes MonthlySchedule { get; set; }

		/// <summary>
		/// Tells us how the schedule ends.  Ending by occurrences also requires the 
		/// OccurrenceCount value, telling us how many times the schedule will occur.
		/// </summary>
		public ScheduleEndTypes NoEnd { get; set; }

		/// <summary>
		/// Tells the library how many occurrances of the schedule to create.
		/// </summary>
		public int OccurrenceCount { get; set; }

		/// <summary>
		/// Tells the library how to schedule instances of the calendar item.  Weekly will schedule instances of the item on the 
		/// weeks of the year.  Monthly will schedule instances on the months of the year, and so on.
		/// </summary>
		public ScheduleTypes ScheduleType { get; set; }

		/// <summary>
		/// Used in scheduling instances by year.  Tells us how many years to skip between instances.
		/// </summary>
		public byte YearQuantity { get; set; }

		/// <summary>
		/// Used in scheduling by Quarter.  Tells us how many Quarters to skip.
		/// </summary>
		public byte QuarterQuantity { get; set; }

		/// <summary>
		/// Used in scheduling by Day.  tells us how many days to skip before the next instance.
		/// </summary>
		public byte DayQuantity { get; set; }

		/// <summary>
		/// Used in scheduling by Hours.  Tells us how many hours to skip before the next instance.
		/// </summary>
		public Int32 HourQuantity { get; set; }

		/// <summary>
		/// Used in scheduling by Weekly.  Tells us how many weeks to skip before the next instance.
		/// </summary>
		public byte WeekQuantity { get; set; }

		#endregion
	}
}
