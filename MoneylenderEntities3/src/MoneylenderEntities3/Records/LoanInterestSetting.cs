/*
 * Holds one interest charge setting for a loan. Its fields and properties are persisted through
 * attribute-tagged properties, and its recurrence fields let it act as a schedule. InitTextLabel
 * builds a readable summary from the rate, interest type, extra amount, minimum charge and
 * description, and caches it in TextLabel. For variable rates, Fetch loads the prime rates of the
 * linked index and keeps them, sorted by effective date, in a private list. VariableRateAmount and
 * EffectiveDatesAsOf both call Fetch first, so the list is loaded lazily on first use and then
 * reused for later calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evlatia.Scheduling;
using System.Linq.Expressions;

namespace MoneylenderEntities3.Records
{
    public partial class LoanInterestSetting : ISchedule
    {
        public const short ProhibitedChargesDistributionOrder = 40;
        private Guid _loanInterestID;
        private Guid _loanID;
        private double _rate;
        private double _minVariableRate;
        private double _minimumCharge;
        private double _additionalFixedAmount;
        private LoanInterestTypes _interestType;
        private bool _followPaymentSchedule;
        private bool _skipIfPaidInFull;
        private string _description;
        private bool _variableRate;
        /// <summary>
        /// Guid.Empty here means no prime index is linked: Fetch then loads nothing, and
        /// VariableRateAmount falls back to the stored rate.
        /// </summary>
        private Guid _primeIndexID = Guid.Empty;
        private ScheduleTypes _scheduleType;
        private Days _days;
        private MonthlyScheduleTypes _monthlySchedule;
        private byte _chosenQuarter;
        private DateTime _firstInstance;
        private DateTime _nextInstance;
        private int _occurrenceCount;
        private DateTime _lastInstance;
        private ScheduleEndTypes _noEnd;
        private byte _monthQuantity;
        private byte _yearQuantity;
        private byte _quarterQuantity;
        private byte _dayQuantity;
        private int _hourQuantity;
        private byte _weekQuantity;
        private string _textLabel;

        [RecordStoreField(MineDex.FieldTypes.Identity)]
        public Guid LoanInterestID { get { return _loanInterestID; } set { _loanInterestID = value; } }

        [RecordStoreField(MineDex.FieldTypes.Reference, IndexType = MineDex.IndexTypes.In)]
        public Guid LoanID { get { return _loanID; } set { _loanID = value; } }

        [RateField]
        public double Rate { get { return _rate; } set { _rate = value; } }

        [RateField]
        public double MinVariableRate { get { return _minVariableRate; } set { _minVariableRate = value; } }

        [MonetaryField]
        public double MinimumCharge { get { return _minimumCharge; } set { _minimumCharge = value; } }

        [MonetaryField]
        public double AdditionalFixedAmount { get { return _additionalFixedAmount; } set { _additionalFixedAmount = value; } }

        [RecordStoreField(MineDex.FieldTypes.Enumeration)]
        public LoanInterestTypes InterestType { get { return _interestType; } set { _interestType = value; } }

        public bool FollowPaymentSchedule { get { return _followPaymentSchedule; } set { _followPaymentSchedule = value; } }

        public bool SkipIfPaidInFull { get { return _skipIfPaidInFull; } set { _skipIfPaidInFull = value; } }

        [RecordStoreField(MineDex.FieldTypes.Text, Length = 50)]
        public string Description { get { return _description; } set { _description = value; } }

        [SupplementalField]
        public bool VariableRate { get { return _variableRate; } set { _variableRate = value; } }

        public Guid PrimeIndexID 
        { 
            get 
            { 
                return _primeIndexID; 
            } 
            set 
            { 
                _primeIndexID = 
                    value; 
            } 
        }

        [RecordStoreField(MineDex.FieldTypes.Enumeration)]
        public ScheduleTypes ScheduleType { get { return _scheduleType; } set { _scheduleType = value; } }

        [RecordStoreField(MineDex.FieldTypes.Enumeration)]
        [SupplementalField]
        public Days Days { get { return _days; } set { _days = value; } }

        [SupplementalField]
        [RecordStoreField(MineDex.FieldTypes.Enumeration)]
        public MonthlyScheduleTypes MonthlySchedule { get { return _monthlySchedule; } set { _monthlySchedule = value; } }

        [SupplementalField]
        public byte ChosenQuarter { get { return _chosenQuarter; } set { _chosenQuarter = value; } }

        public DateTime FirstInstance { get { return _firstInstance; } set { _firstInstance = value; } }

        [SupplementalField]
        public DateTime NextInstance { get { return _nextInstance; } set { _nextInstance = value; } }

        public int OccurrenceCount { get { return _occurrenceCount; } set { _occurrenceCount = value; } }

        public DateTime LastInstance { get { return _lastInstance; } set { _lastInstance = value; } }

        [RecordStoreField(MineDex.FieldTypes.Enumeration)]
        public ScheduleEndTypes NoEnd { get { return _noEnd; } set { _noEnd = value; } }

        [SupplementalField]
        public byte MonthQuantity { get { return _monthQuantity; } set { _monthQuantity = value; } }

        [SupplementalField]
        public byte YearQuantity { get { return _yearQuantity; } set { _yearQuantity = value; } }

        [SupplementalField]
        public byte QuarterQuantity { get { return _quarterQuantity; } set { _quarterQuantity = value; } }

        [SupplementalField]
        public byte DayQuantity { get { return _dayQuantity; } set { _dayQuantity = value; } }

        [SupplementalField]
        public int HourQuantity { get { return _hourQuantity; } set { _hourQuantity = value; } }

        [SupplementalField]
        public byte WeekQuantity { get { return _weekQuantity; } set { _weekQuantity = value; } }

        /// <summary>
        /// Builds the label from its parts, with currency and percent text shaped by formatHelper.
        /// For example, a rate of 5 with PercentOfOutstandingPrincipal, an additional amount of 10
        /// and the description "Late" gives the first date, then "5% of principal balance plus" and
        /// the formatted 10, then " - Late".
        /// </summary>
        public string InitTextLabel(StringFormatHelper formatHelper)
        {
            string label = FirstInstance.ToString("yyyy-MM-dd") + " - ";
            switch (InterestType)
            {
                case LoanInterestTypes.FixedCurrencyAmount:
                    label += formatHelper.FormatCurrency(Rate);
                    break;
                case LoanInterestTypes.PercentOfInitialPrincipal:
                    label += formatHelper.FormatPercentDecimals(Rate) + "% of initial balance";
                    break;
                case LoanInterestTypes.PercentOfOutstandingPrincipal:
                    label += formatHelper.FormatPercentDecimals(Rate) + "% of principal balance";
                    break;
                // Interest types without their own case show the rate as a bare percent.
                default:
                    label += formatHelper.FormatPercentDecimals(Rate) + "%";
                    break;
            }

            // A zero or negative extra amount is left out of the label.
            if (AdditionalFixedAmount > 0)
            {
                label += " plus " + formatHelper.FormatCurrency(AdditionalFixedAmount);
            }

            if (MinimumCharge > 0)
            {
                label += " (minimum charge of " + formatHelper.FormatCurrency(MinimumCharge) + ")";
            }

            if (Description != null && Description.Length > 0)
            {
                label += " - " + Description;
            }

            // The label is also stored, so TextLabel stays stale until this method is called again
            // after the inputs change.
            TextLabel = label;

            return label;
        }


        [RecordStoreField(MineDex.FieldTypes.Text,Exclude=true)]
        [SupplementalField]
        public string TextLabel { get { return _textLabel; } set { _textLabel = value; } }

        /// <summary>
        /// Null means the prime rates have not been loaded yet. Once a list is loaded, it is kept
        /// even if PrimeIndexID later changes.
        /// </summary>
        private List<PrimeRate> _primeRateList = null;
        public void Fetch(IPortfolioAccess store)
        {
            // Any loaded list, even an empty one, stops a second query.
            if (_primeRateList != null)
                return;

            Guid prohibitedValue = Guid.Empty;
            if (prohibitedValue.Equals(PrimeIndexID))
                return;

            // Ascending order lets callers treat element 0 as the earliest rate and the last match
            // as the most recent one.
            _primeRateList = store.Matches<PrimeRate>(rr => rr.PrimeIndexID == PrimeIndexID).OrderBy(rr => rr.EffectiveDate).ToList();
        }

        /// <summary>
        /// Returns the prime rate in effect strictly before asOf plus Rate as the margin, never
        /// below MinVariableRate. For example, a prime rate of 4.0 with Rate 1.5 and a minimum of 3
        /// gives 5.5. With no earlier prime rate, the result is the larger of 1.5 and 3, which is
        /// 3.
        /// </summary>
        public double VariableRateAmount( DateTime asOf, IPortfolioAccess store)        
        {
            Guid prohibitedValue = Guid.Empty;
            if (prohibitedValue.Equals(PrimeIndexID))
                return Math.Max(Rate, MinVariableRate);

            Fetch(store);
            // Because the list is sorted, an earliest date before asOf guarantees that the Last
            // call below finds a match. That matters because Last with a predicate throws instead
            // of returning null when nothing matches.
            if (_primeRateList == null || _primeRateList.Count < 1 || _primeRateList[0].EffectiveDate >= asOf)
                return Math.Max(Rate, MinVariableRate);

            PrimeRate rate = _primeRateList.Last(rr => rr.EffectiveDate < asOf);
            if (rate == null)
                return Math.Max(Rate, MinVariableRate);

            // The margin in Rate is added to the prime rate, and MinVariableRate acts as a floor.
            return Math.Max(rate.Rate + Rate, MinVariableRate);
        }


        /// <summary>
        /// Returns the dates on which the charged rate may change. The list is FirstInstance
        /// followed by every prime rate effective date on or after it, in ascending order. For
        /// example, prime dates d1 before FirstInstance and d2 after it give [FirstInstance, d2].
        /// </summary>
        public List<DateTime> EffectiveDatesAsOf(IPortfolioAccess store)
        {
            Fetch(store);
            // With no linked index, the rate only takes effect at FirstInstance.
            if (_primeRateList == null)
                return new List<DateTime>(){FirstInstance};
            
            List<DateTime> dateSet = _primeRateList.Select(rr => rr.EffectiveDate).Where(df => df >= FirstInstance).ToList();
            // FirstInstance is added at the front unless a prime rate already starts on that exact
            // date, so it appears only once.
            if (dateSet.Count < 1 || dateSet[0] != FirstInstance)
                dateSet.Insert(0, FirstInstance);
            return dateSet;
        }

    }
}
