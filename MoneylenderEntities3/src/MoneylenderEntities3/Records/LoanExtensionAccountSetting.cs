/*
 * Stores one extension-account entry of a loan: an amount and a description that repeat on a
 * schedule. The class implements ISchedule through its run of schedule properties. Only some of
 * those properties carry storage attributes, and most quantity and choice fields are marked
 * DoNotSerialize. FormatTextLabel builds the display-only TextLabel from the current values, so it
 * has to be called again after any of them change.
 */
using System;
using MineDex;
using Evlatia;
using Evlatia.Scheduling;
namespace MoneylenderEntities3.Records
{
    public class LoanExtensionAccountSetting : Evlatia.Scheduling.ISchedule
    {
        public const short TableNumber = 49;
        private System.Guid myExtensionID;
        [FieldAttribute(MineDex.FieldTypes.PrimaryKey)]
        public Guid ExtensionID { get { return myExtensionID; } set { myExtensionID = value; } }

        private System.Guid myLoanID;
        [FieldAttribute(MineDex.FieldTypes.Guid, IndexType = MineDex.IndexTypes.Ascending)]
        public Guid LoanID { get { return myLoanID; } set { myLoanID = value; } }


        private int myExtensionAccountNumber;
        public int ExtensionAccountNumber { get { return myExtensionAccountNumber; } set { myExtensionAccountNumber = value; } }

        private double myAmount;
        [MoneyFieldAttribute()]
        public double Amount { get { return myAmount; } set { myAmount = value; } }

        private string myDescription;
        [FieldAttribute(MineDex.FieldTypes.String, Length = 50)]
        public string Description { get { return myDescription; } set { myDescription = value; } }

        private byte myChosenQuarter;
        [DoNotSerialize()]
        public byte ChosenQuarter { get { return myChosenQuarter; } set { myChosenQuarter = value; } }

        private byte myDayQuantity;
        [DoNotSerialize()]
        public byte DayQuantity { get { return myDayQuantity; } set { myDayQuantity = value; } }

        private Days myDays;
        [DoNotSerialize()]
        [FieldAttribute(MineDex.FieldTypes.UInt8)]
        public Days Days { get { return myDays; } set { myDays = value; } }

        /// <summary>
        /// Starts at DateTime.MinValue until a start date is assigned. FormatTextLabel prints
        /// whatever value it holds.
        /// </summary>
        private System.DateTime myFirstInstance = DateTime.MinValue;
        public DateTime FirstInstance { get { return myFirstInstance; } set { myFirstInstance = value; } }

        private int myHourQuantity;
        [DoNotSerialize()]
        public int HourQuantity { get { return myHourQuantity; } set { myHourQuantity = value; } }

        private DateTime myLastInstance;
        public DateTime LastInstance { get { return myLastInstance; } set { myLastInstance = value; } }

        private MonthlyScheduleTypes myMonthlySchedule;
        [DoNotSerialize()]
        [FieldAttribute(MineDex.FieldTypes.UInt8)]
        public MonthlyScheduleTypes MonthlySchedule { get { return myMonthlySchedule; } set { myMonthlySchedule = value; } }

        private byte myMonthQuantity;
        [DoNotSerialize()]
        public byte MonthQuantity { get { return myMonthQuantity; } set { myMonthQuantity = value; } }

        private DateTime myNextInstance;
        [DoNotSerialize()]
        public DateTime NextInstance { get { return myNextInstance; } set { myNextInstance = value; } }

        private ScheduleEndTypes myNoEnd;
        [FieldAttribute(MineDex.FieldTypes.UInt8)]
        public ScheduleEndTypes NoEnd { get { return myNoEnd; } set { myNoEnd = value; } }

        private int myOccurrenceCount;
        public int OccurrenceCount { get { return myOccurrenceCount; } set { myOccurrenceCount = value; } }

        private byte myQuarterQuantity;
        [DoNotSerialize()]
        public byte QuarterQuantity { get { return myQuarterQuantity; } set { myQuarterQuantity = value; } }

        private ScheduleTypes myScheduleType;
        [FieldAttribute(MineDex.FieldTypes.UInt8)]
        public ScheduleTypes ScheduleType { get { return myScheduleType; } set { myScheduleType = value; } }

        private byte myWeekQuantity;
        [DoNotSerialize()]
        public byte WeekQuantity { get { return myWeekQuantity; } set { myWeekQuantity = value; } }

        private byte myYearQuantity;
        [DoNotSerialize()]
        public byte YearQuantity { get { return myYearQuantity; } set { myYearQuantity = value; } }
        
        private bool myChargedButNotDue;
        public bool ChargedButNotDue { get { return myChargedButNotDue; } set { myChargedButNotDue = value; } }


        public void FormatTextLabel(INyxCurrencyConfiguration myCurrency)
        {
            // Begins with the number, the first date and the currency-formatted amount. For
            // example, account 3 gives a label starting "#3: ", followed by the date in yyyy-MM-dd
            // form.
            TextLabel = "#" + ExtensionAccountNumber.ToString() + ": " +
                FirstInstance.ToString("yyyy-MM-dd") + " " + myCurrency.Format(Amount);
            // The separator is appended even when Description is null or empty, and the TrimEnd on
            // the next line then removes the dangling " - ".
            TextLabel = TextLabel + " - " + Description;
            // TrimEnd strips every trailing space and dash. An empty description therefore leaves
            // just the date and amount, and a description that ends in dashes loses them too. The
            // enum name of the schedule type is then appended.
            TextLabel = TextLabel.TrimEnd(' ', '-') + " - " + ScheduleType.ToString();
            // Occurrence counts are shown only for real schedule types and only below 10000. A
            // count of 12 adds " x 12", while a count of 10000 or more is left off.
            if(ScheduleType!=ScheduleTypes.None && ScheduleType!=ScheduleTypes.Unknown)
            {
                if (OccurrenceCount < 10000)
                { TextLabel = TextLabel + " x " + OccurrenceCount.ToString(); }
            }
        }

        /// <summary>
        /// Display-only text built by FormatTextLabel. It is excluded from fields and from
        /// serialization, and it is null on a new instance until FormatTextLabel runs.
        /// </summary>
        private string myTextLabel;

        /// <summary>
        /// for user view only - not to be stored in database
        /// </summary>
        [FieldAttribute(MineDex.FieldTypes.String, Exclude = true)]
        [DoNotSerialize()]
        public string TextLabel { get { return myTextLabel; } set { myTextLabel = value; } }

    }
        
    
}
