/*
 * Holds the payment schedule of a loan as a stored record: the amount, a fixed extra, the payment
 * mode, the recurrence fields, and a text label built from them. CreateTextLabel picks the label's
 * wording from PaymentMode, then appends ScheduleType and, for repeating schedules,
 * OccurrenceCount. It stores the result in TextLabel, so it needs to run after those fields are
 * set. Unlike the fee settings, FirstInstance here is always the stored date, with no closing
 * override.
 */
using System;
using Evlatia.Scheduling;
using MineDex;

namespace MoneylenderEntities3.Records
{
    public class LoanPaymentSetting : ISchedule
    {
        public const short TableID = 44;

        [Field(MineDex.FieldTypes.Guid)]
        public Guid LoanPaymentID { get; set; }
        [Field(MineDex.FieldTypes.ForeignKey, IndexType = MineDex.IndexTypes.ScopedUnique)]
        public Guid LoanID { get; set; }
        [FieldMoney()]
        public double PaymentAmount { get; set; }
        [FieldMoney()]
        public double FixedAdditional { get; set; }
        [Field(MineDex.FieldTypes.Byte)]
        public PaymentMode PaymentMode { get; set; }
        [Field(MineDex.FieldTypes.String, Length = 100)]
        public string Description { get; set; }

        [Field(MineDex.FieldTypes.Byte)]
        public ScheduleTypes ScheduleType { get; set; }

        [Field(MineDex.FieldTypes.Byte)]
        [IsRecurringScheduleSetting]
        public Days Days { get; set; }
        [Field(MineDex.FieldTypes.Byte)]
        [IsRecurringScheduleSetting]
        public MonthlyScheduleTypes MonthlySchedule { get; set; }
        [IsRecurringScheduleSetting]
        public byte ChosenQuarter { get; set; }

        public DateTime FirstInstance { get; set; }
        [IsRecurringScheduleSetting()]
        public DateTime NextInstance { get; set; }
        public int OccurrenceCount { get; set; }
        public DateTime LastInstance { get; set; }
        [Field(MineDex.FieldTypes.Byte)]
        public ScheduleEndTypes NoEnd { get; set; }
        [IsRecurringScheduleSetting]
        public byte MonthQuantity { get; set; }
        [IsRecurringScheduleSetting]
        public byte YearQuantity { get; set; }
        [IsRecurringScheduleSetting]
        public byte QuarterQuantity { get; set; }
        [IsRecurringScheduleSetting]
        public byte DayQuantity { get; set; }
        [IsRecurringScheduleSetting]
        public int HourQuantity { get; set; }
        [IsRecurringScheduleSetting]
        public byte WeekQuantity { get; set; }
        /// <summary>
        /// Our form of window dressing. Create the text representation of the schedule.
        /// </summary>
        public void CreateTextLabel(ILoanFormulator loanFormulator)
        {
            // Only DailyInterest shows PaymentAmount; the other wordings describe the mode without
            // an amount. FixedAdditional and Description never appear in the label.
            if (PaymentMode == PaymentMode.InterestIsAmountDue)
            {
                TextLabel = FirstInstance.ToString("yyyy-MM-dd") + " Interest Accumulated is Payment Amount";
            }
            else if (PaymentMode == PaymentMode.DailyInterest)
            {
                TextLabel = FirstInstance.ToString("yyyy-MM-dd") + " - " + loanFormulator.FormatMoney(PaymentAmount);
            }
            else
            {
                // Any mode other than the two tested above falls here, so any further PaymentMode
                // value also gets this wording.
                TextLabel = FirstInstance.ToString("yyyy-MM-dd") + " Force all payments to be interest.";
            }
            TextLabel += " - " + ScheduleType;
            // Same suffix rule as the fee label: a repeating schedule with OccurrenceCount 12 ends
            // in " x 12", while Once, NoPayment or a count of 10000 or more adds nothing.
            if (this.ScheduleType != ScheduleTypes.Once && this.ScheduleType != ScheduleTypes.NoPayment && OccurrenceCount < 10000)
            {
                TextLabel += " x " + OccurrenceCount;
            }
        }

        private string _textLabel;
        [Field(MineDex.FieldTypes.String, Exclude = true)]
        [IsRecurringScheduleSetting]
        public string TextLabel
        {
            get { return _textLabel; }
            set { _textLabel = value; }
        }
    }
}
