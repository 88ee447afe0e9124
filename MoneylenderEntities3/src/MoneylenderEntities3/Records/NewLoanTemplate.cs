/*
 * Stores the preset values for one loan template, in amortized, Line, informal and cash sections
 * that all sit side by side in every record. BaseWizard picks which section applies, and
 * GetDefaultSchedule, the only logic here, uses it to return that section's schedule. The field
 * initializers give a freshly constructed template its defaults, such as monthly schedules, 60
 * amortized payments, 15 grace days and late fees of 25, and every property simply reads or writes
 * its backing field. Every enum-typed property is tagged FieldTypes.Enum, and the two strings
 * carry lengths.
 */
using Evlatia.Scheduling;
using MineDex;
using System;

namespace MoneylenderEntities3.Records
{
    public class NewLoanTemplate
    {
        #region Private Fields

        /// <summary>
        /// Guid.Empty until assigned; tagged below as the record's primary key.
        /// </summary>
        private Guid _newLoanTemplateID;        
        /// <summary>
        /// No initializer, so a new template starts at whichever LoanWizards member has value 0, if
        /// any; GetDefaultSchedule falls back to Monthly for any value outside its four cases.
        /// </summary>
        private LoanWizards _baseWizard;
        private string _name;
        private string _description;
        private bool _visible;

        // AMORTIZED SECTION
        private double _amortizedPrincipalAmount;
        private double _amortizedPointsPaid;
        private double _amortizedInterestRate;
        private bool _amortizedCompoundInterest;
        /// <summary>
        /// Daily interest starts on for amortized and informal templates but off for Line ones,
        /// because _lineUseDailyInterest has no initializer.
        /// </summary>
        private bool _amortizedDailyInterest = true;
        private bool _amortizedInterestSeparate;
        private ScheduleTypes _amortizedPaymentSchedule = ScheduleTypes.Monthly;
        /// <summary>
        /// Combined with the monthly schedule above, 60 payments gives a default term of five
        /// years.
        /// </summary>
        private int _amortizedPaymentCount = 60;
        /// <summary>
        /// Starts at 0; nothing in this class derives it from principal, rate or count.
        /// </summary>
        private double _amortizedRegularPayment;
        /// <summary>
        /// The amortized, Line and cash sections each keep their own grace pair: a flag that starts
        /// true and a count that starts at 15. This class never combines the two.
        /// </summary>
        private bool _amortizedUsePortfolioGrace = true;
        private int _amortizedDefaultGrace = 15;
        private bool _amortizedChargeLateFee = true;
        /// <summary>
        /// The late fee types in all three sections have no initializer and start at LateFeeTypes
        /// value 0, while their amounts start at 25.
        /// </summary>
        private LateFeeTypes _amortizedLateFeeType;
        private double _amortizedLateFeeAmount = 25;

        /// <summary>
        /// Every double in the Line section except the late fee amount starts at 0, so a new
        /// template has no default limit, rate, minimum charge, fixed or additional payment, or
        /// first draw.
        /// </summary>
        private double _lineDefaultLimit;
        private double _lineInterestRate;
        private bool _lineUseDailyInterest;
        private double _lineMinimumCharge;
        private bool _lineNoInterestIfPaid;
        /// <summary>
        /// This cycle is what GetDefaultSchedule returns when BaseWizard is Revolving.
        /// </summary>
        private ScheduleTypes _lineDefaultRevolvingCycle = ScheduleTypes.Monthly;
        /// <summary>
        /// Starts true, while LineNoInterestIfPaid starts false.
        /// </summary>
        private bool _linePaymentFromInterest = true;
        private double _lineFixedPayment;
        private double _lineAdditionalPayment;
        private double _lineFirstDraw;
        private bool _lineUsePortfolioGrace = true;
        private int _lineDefaultGrace = 15;
        private bool _lineChargeLateFee = true;
        private LateFeeTypes _lineLateFeeType;
        private double _lineLateFeeAmount = 25;

        /// <summary>
        /// The informal section holds only an amount, a rate, a daily-interest flag and a schedule,
        /// with no grace or late-fee settings.
        /// </summary>
        private double _informalAmount;
        private double _informalRate;
        private bool _informalDailyInterest = true;
        private ScheduleTypes _informalSchedule = ScheduleTypes.Monthly;

        /// <summary>
        /// In the cash section CashPaymentCount starts at 0, unlike the amortized count of 60.
        /// </summary>
        private double _cashAmount;
        private double _cashRate;
        /// <summary>
        /// No initializer, so it starts at LoanInterestTypes value 0.
        /// </summary>
        private LoanInterestTypes _cashRateType;
        private ScheduleTypes _cashSchedule = ScheduleTypes.Monthly;
        private bool _cashUsePortfolioGrace = true;
        private int _cashDefaultGrace = 15;
        private bool _cashChargeLateFee = true;
        private LateFeeTypes _cashLateFeeType;
        private double _cashLateFeeAmount = 25;
        private int _cashPaymentCount;
        /// <summary>
        /// Cash templates carry their own LoanType, starting at Amortized, which is kept apart from
        /// BaseWizard.
        /// </summary>
        private LoanType _cashLoanType = LoanType.Amortized;

        #endregion

        #region Public Properties

        [Field(FieldTypes.PrimaryKey)]
        public Guid NewLoanTemplateID { get => _newLoanTemplateID; set => _newLoanTemplateID = value; }

        [Field(FieldTypes.Enum)]
        public LoanWizards BaseWizard { get => _baseWizard; set => _baseWizard = value; }

        [Field(FieldTypes.String, Length = 60)]
        public string Name { get => _name; set => _name = value; }

        [Field(FieldTypes.String, Length = 500)]
        public string Description { get => _description; set => _description = value; }

        public bool Visible { get => _visible; set => _visible = value; }

        public double AmortizedPrincipalAmount { get => _amortizedPrincipalAmount; set => _amortizedPrincipalAmount = value; }

        public double AmortizedPointsPaid { get => _amortizedPointsPaid; set => _amortizedPointsPaid = value; }

        public double AmortizedInterestRate { get => _amortizedInterestRate; set => _amortizedInterestRate = value; }

        public bool AmortizedCompoundInterest { get => _amortizedCompoundInterest; set => _amortizedCompoundInterest = value; }
        public bool AmortizedDailyInterest { get => _amortizedDailyInterest; set => _amortizedDailyInterest = value; }

        public bool AmortizedInterestSeparate { get => _amortizedInterestSeparate; set => _amortizedInterestSeparate = value; }

        [Field(FieldTypes.Enum)]
        public ScheduleTypes AmortizedPaymentSchedule { get => _amortizedPaymentSchedule; set => _amortizedPaymentSchedule = value; }

        public int AmortizedPaymentCount { get => _amortizedPaymentCount; set => _amortizedPaymentCount = value; }

        public double AmortizedRegularPayment { get => _amortizedRegularPayment; set => _amortizedRegularPayment = value; }

        public bool AmortizedUsePortfolioGrace { get => _amortizedUsePortfolioGrace; set => _amortizedUsePortfolioGrace = value; }

        public int AmortizedDefaultGrace { get => _amortizedDefaultGrace; set => _amortizedDefaultGrace = value; }

        public bool AmortizedChargeLateFee { get => _amortizedChargeLateFee; set => _amortizedChargeLateFee = value; }

        [Field(FieldTypes.Enum)]
        public LateFeeTypes AmortizedLateFeeType { get => _amortizedLateFeeType; set => _amortizedLateFeeType = value; }

        public double AmortizedLateFeeAmount { get => _amortizedLateFeeAmount; set => _amortizedLateFeeAmount = value; }

        public double LineDefaultLimit { get => _lineDefaultLimit; set => _lineDefaultLimit = value; }

        public double LineInterestRate { get => _lineInterestRate; set => _lineInterestRate = value; }

        public bool LineUseDailyInterest { get => _lineUseDailyInterest; set => _lineUseDailyInterest = value; }

        public double LineMinimumCharge { get => _lineMinimumCharge; set => _lineMinimumCharge = value; }

        public bool LineNoInterestIfPaid { get => _lineNoInterestIfPaid; set => _lineNoInterestIfPaid = value; }

        [Field(FieldTypes.Enum)]
        public ScheduleTypes LineDefaultRevolvingCycle { get => _lineDefaultRevolvingCycle; set => _lineDefaultRevolvingCycle = value; }

        public bool LinePaymentFromInterest { get => _linePaymentFromInterest; set => _linePaymentFromInterest = value; }

        public double LineFixedPayment { get => _lineFixedPayment; set => _lineFixedPayment = value; }

        public double LineAdditionalPayment { get => _lineAdditionalPayment; set => _lineAdditionalPayment = value; }

        public double LineFirstDraw { get => _lineFirstDraw; set => _lineFirstDraw = value; }

        public bool LineUsePortfolioGrace { get => _lineUsePortfolioGrace; set => _lineUsePortfolioGrace = value; }

        public int LineDefaultGrace { get => _lineDefaultGrace; set => _lineDefaultGrace = value; }

        public bool LineChargeLateFee { get => _lineChargeLateFee; set => _lineChargeLateFee = value; }

        [Field(FieldTypes.Enum)]
        public LateFeeTypes LineLateFeeType { get => _lineLateFeeType; set => _lineLateFeeType = value; }

        public double LineLateFeeAmount { get => _lineLateFeeAmount; set => _lineLateFeeAmount = value; }

        public double InformalAmount { get => _informalAmount; set => _informalAmount = value; }

        public double InformalRate { get => _informalRate; set => _informalRate = value; }

        public bool InformalDailyInterest { get => _informalDailyInterest; set => _informalDailyInterest = value; }

        [Field(FieldTypes.Enum)]
        public ScheduleTypes InformalSchedule { get => _informalSchedule; set => _informalSchedule = value; }

        public double CashAmount { get => _cashAmount; set => _cashAmount = value; }

        public double CashRate { get => _cashRate; set => _cashRate = value; }

        [Field(FieldTypes.Enum)]
        public LoanInterestTypes CashRateType { get => _cashRateType; set => _cashRateType = value; }

        [Field(FieldTypes.Enum)]
        public ScheduleTypes CashSchedule { get => _cashSchedule; set => _cashSchedule = value; }

        public bool CashUsePortfolioGrace { get => _cashUsePortfolioGrace; set => _cashUsePortfolioGrace = value; }

        public int CashDefaultGrace { get => _cashDefaultGrace; set => _cashDefaultGrace = value; }

        public bool CashChargeLateFee { get => _cashChargeLateFee; set => _cashChargeLateFee = value; }

        [Field(FieldTypes.Enum)]
        public LateFeeTypes CashLateFeeType { get => _cashLateFeeType; set => _cashLateFeeType = value; }

        public double CashLateFeeAmount { get => _cashLateFeeAmount; set => _cashLateFeeAmount = value; }

        public int CashPaymentCount { get => _cashPaymentCount; set => _cashPaymentCount = value; }

        [Field(FieldTypes.Enum)]
        public LoanType CashLoanType { get => _cashLoanType; set => _cashLoanType = value; }
        #endregion

        #region Public Properties

        /// <summary>
        /// Computed on every read, so it follows any later change to BaseWizard or to the section
        /// fields; nothing is cached.
        /// </summary>
        public ScheduleTypes GetDefaultSchedule
        {
            get
            {
                // Example: with BaseWizard set to Cash and CashSchedule left at its initializer,
                // the result is Monthly. Setting CashSchedule changes the result, while
                // AmortizedPaymentSchedule is ignored.
                switch (BaseWizard)
                {
                    case LoanWizards.Amortized:
                        return AmortizedPaymentSchedule;
                    case LoanWizards.Cash:
                        return CashSchedule;
                    case LoanWizards.Informal:
                        return InformalSchedule;
                    case LoanWizards.Revolving:
                        return LineDefaultRevolvingCycle;
                    // Any other BaseWizard value, including an undefined number cast to
                    // LoanWizards, yields Monthly rather than an exception.
                    default:
                        return ScheduleTypes.Monthly;
                }
            }
        }
        #endregion
    }
}
