/*
 * Holds one fee charged on a loan as a stored record with its own recurrence settings, and builds
 * a readable label for it. CreateTextLabel reads FirstInstance, FeeAmount, Description,
 * ScheduleType and OccurrenceCount to compose TextLabel, so it has to run again after any of them
 * changes. PaidAtClosing overrides the stored first date, both in FirstInstance and in the label.
 */
using System;
using Evlatia.Scheduling;
using MineDex;

namespace MoneylenderEntities3.Records
{
    public class LoanOtherFeeSettings : ISchedule
    {
        public const short TableID = 43;

        [Field(MineDex.FieldTypes.Guid)]
        public Guid FeeSettingID { get; set; }
        [Field(MineDex.FieldTypes.ForeignKey, IndexType = MineDex.IndexTypes.ScopedUnique)]
        public Guid LoanID { get; set; }
        [FieldMoney()]
        public double FeeAmount { get; set; }
        [Field(MineDex.FieldTypes.String, Length = 50)]
        public string Description { get; set; }
        [IsRecurringScheduleSetting]
        public byte ChosenQuarter { get; set; }

        [IsRecurringScheduleSetting]
        public byte DayQuantity { get; set; }
        [Field(MineDex.FieldTypes.Byte)]
        [IsRecurringScheduleSetting]
        public Days Days { get; set; }

        /// <summary>
        /// Starts at DateTime.MinValue, so a fee whose first date was never set reads as MinValue
        /// unless PaidAtClosing is true.
        /// </summary>
        DateTime _firstInstance = DateTime.MinValue;
        public DateTime FirstInstance 
        {
            // A fee paid at closing reports DateTime.MaxValue instead of its stored date; the
            // stored date is kept and comes back once PaidAtClosing is cleared.
            get { return PaidAtClosing ? DateTime.MaxValue : _firstInstance; }
            set { _firstInstance = value; }
        }

        [IsRecurringScheduleSetting()]
        public int HourQuantity { get; set; }

        public DateTime LastInstance { get; set; }

        [IsRecurringScheduleSetting]
        [Field(MineDex.FieldTypes.Byte)]
        public MonthlyScheduleTypes MonthlySchedule { get; set; }
        [IsRecurringScheduleSetting]
        public byte MonthQuantity { get; set; }
        [IsRecurringScheduleSetting]
        public DateTime NextInstance { get; set; }
        [Field(MineDex.FieldTypes.Byte)]
        public ScheduleEndTypes NoEnd { get; set; }
        public int OccurrenceCount { get; set; }
        [IsRecurringScheduleSetting]
        public byte QuarterQuantity { get; set; }
        [Field(MineDex.FieldTypes.Byte)]
        public ScheduleTypes ScheduleType { get; set; }
        [IsRecurringScheduleSetting]
        public byte WeekQuantity { get; set; }
        [IsRecurringScheduleSetting]
        public byte YearQuantity { get; set; }
        public bool PaidAtClosing { get; set; }
        public bool AlwaysEarnsInterest { get; set; }
        public bool ChargedButNotDue { get; set; }

        public void CreateTextLabel(ILoanFormulator loanFormulator)
        {
            string firstDue = PaidAtClosing ? "At Closing" : FirstInstance.ToString("yyyy-MM-dd");
            TextLabel = firstDue + " " + loanFormulator.FormatMoney(FeeAmount);
            TextLabel += " - " + Description;
            (TextLabel) = TextLabel.TrimEnd(new char[] { ' ', '-' });
            TextLabel += " - " + ScheduleType;
            // Once and NoPayment get no count, and counts of 10000 or more are left off the label.
            if (this.ScheduleType != ScheduleTypes.Once && this.ScheduleType != ScheduleTypes.NoPayment && OccurrenceCount < 10000)
            {
                TextLabel += " x " + OccurrenceCount;
            }
        }

        [Field(MineDex.FieldTypes.String, Exclude = true)]
        [IsRecurringScheduleSetting]
        public string TextLabel { get; set; }
    }
}
