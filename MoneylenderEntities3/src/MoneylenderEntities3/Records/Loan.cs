/*
 * Holds one loan record as plain get/set properties over private fields, with no logic tying one
 * field to another. Attributes tag properties with a field type (primary key, enum, GUID, or
 * VarChar with a length), as money, or as calculated. Balances, due dates and payment counts are
 * set from outside the class and stored as given. Two read-only properties are worked out on every
 * read: LateStatus compares NextPaymentDue with the current clock, and AmountDueDate passes
 * CurrentDueDate and NextPaymentDue to Evlatia.Common.GetAmountDueDate. So both reflect whatever
 * was last assigned to those two dates.
 */
using MoneylenderEntities3;
using Evlatia.Scheduling;
using MineDex;
using System;
using System.Linq;

namespace MoneylenderEntities3.Records
{
    /// <summary>
    /// Has only the implicit parameterless constructor, so every field starts at its type's default
    /// or the initialiser shown beside it. Callers fill the record through property setters.
    /// </summary>
    public class Loan
    {
        private Guid loanID;
        /// <summary>
        /// Tagged as the primary key. The Guid starts as Guid.Empty and stays that way until a
        /// caller assigns an identifier, since nothing in the class generates one.
        /// </summary>
        [DatabaseIndexField(FieldTypes.PrimaryKey)]
        public Guid LoanID
        {
            get {return loanID;}
            set {loanID = value;}
        }

        /// <summary>
        /// A const, so any code that reads it gets the value 30 copied in when compiled. Changing
        /// it only takes effect in callers that are rebuilt.
        /// </summary>
        public const short DaysPerPeriod = 30;
        /// <summary>
        /// Indexed as an enum column. Setting it does not touch ClosedDate; the two are stored
        /// independently.
        /// </summary>
        private LoanClosedStatuses closed;
        [DatabaseIndexField(FieldTypes.Enum)]
        public LoanClosedStatuses Closed
        {
            get { return closed; }
            set { closed = value; }
        }

        private string accountNumber;
        /// <summary>
        /// String properties default to null, not empty, when a record is created without them. The
        /// declared length of 50 is metadata on the attribute; the setter does not trim or reject
        /// longer values.
        /// </summary>
        [DatabaseIndexField(FieldTypes.VarChar, Length = 50)]
        public string AccountNumber
        {
            get { return accountNumber; }
            set { accountNumber = value; }
        }

        private DateTime paidThrough;
        /// <summary>
        /// Calculated date properties like this one hold whatever value was assigned last. None of
        /// them is recomputed here when balances or payments change.
        /// </summary>
        [CalculatedField]
        public DateTime PaidThrough
        {
            get { return paidThrough; }
            set { paidThrough = value; }
        }

        private DateTime nextPaymentDue;
        /// <summary>
        /// NextPaymentDue drives both LateStatus and AmountDueDate. Left unset, it is
        /// DateTime.MinValue, so LateStatus treats the loan as hundreds of thousands of days late.
        /// </summary>
        [CalculatedField]
        public DateTime NextPaymentDue
        {
            get { return nextPaymentDue; }
            set { nextPaymentDue = value; }
        }

        private DateTime currentDueDate;
        [CalculatedField]
        public DateTime CurrentDueDate
        {
            get { return currentDueDate; }
            set { currentDueDate = value; }
        }

        private double amountDue;
        /// <summary>
        /// Money is held as double, so amounts like 0.1 are not exact. Any rounding to cents has to
        /// happen where these values are produced or shown.
        /// </summary>
        [CalculatedField]
        [MoneyField]
        public double AmountDue
        {
            get { return amountDue; }
            set { amountDue = value; }
        }

        private double overallBalance;
        /// <summary>
        /// OverallBalance is its own field. The class does not keep it equal to the sum of the
        /// principal, escrow, interest and fee balances, so whoever sets one must set the others to
        /// match.
        /// </summary>
        [CalculatedField]
        [MoneyField]
        public double OverallBalance
        {
            get { return overallBalance; }
            set { overallBalance = value; }
        }

        private double principalBalance;
        [CalculatedField]
        [MoneyField]
        public double PrincipalBalance
        {
            get { return principalBalance; }
            set { principalBalance = value; }
        }

        private double escrowBalance;
        [CalculatedField]
        [MoneyField]
        public double EscrowBalance
        {
            get { return escrowBalance; }
            set { escrowBalance = value; }
        }

        private double interestBalance;
        [CalculatedField]
        [MoneyField]
        public double InterestBalance
        {
            get { return interestBalance; }
            set { interestBalance = value; }
        }

        private double feeBalance;
        [CalculatedField]
        [MoneyField]
        public double FeeBalance
        {
            get { return feeBalance; }
            set { feeBalance = value; }
        }

        /// <summary>
        /// This and the following boolean switches only record a choice per loan. They start false,
        /// and nothing in this class reads them.
        /// </summary>
        private bool matchMlp2DailyCalculations;
        public bool MatchMlp2DailyCalculations
        {
            get { return matchMlp2DailyCalculations; }
            set { matchMlp2DailyCalculations = value; }
        }

        private bool compoundingInterest;
        public bool CompoundingInterest
        {
            get { return compoundingInterest; }
            set { compoundingInterest = value; }
        }

        private bool overpaymentsCarryForward;
        public bool OverpaymentsCarryForward
        {
            get { return overpaymentsCarryForward; }
            set { overpaymentsCarryForward = value; }
        }

        private bool ruleOf78s;
        public bool RuleOf78s
        {
            get{ return ruleOf78s;}
            set{ ruleOf78s = value;}
        }

        private LoanType loanType;
        [DatabaseIndexField(FieldTypes.Enum)]
        public LoanType LoanType
        {
            get { return loanType; }
            set { loanType = value; }
        }

        private DailyInterestModifier dailyInterestModifier;
        /// <summary>
        /// Stored as an enum column. An unset record holds the enum's zero value, whatever member
        /// that is.
        /// </summary>
        [DatabaseIndexField(FieldTypes.Enum)]
        public DailyInterestModifier DailyInterestModifier
        {
            get { return dailyInterestModifier; }
            set { dailyInterestModifier = value; }
        }

        private DateTime closedDate;
        public DateTime ClosedDate
        {
            get { return closedDate; }
            set { closedDate = value;}
        }

        /// <summary>
        /// The explicit initialiser equals the default a DateTime field would get anyway. So
        /// MinValue is what a record holds until a report date is assigned.
        /// </summary>
        private DateTime m2ClosedReportedOn = DateTime.MinValue;
        [CalculatedField]
        public DateTime M2ClosedReportedOn
        {
            get { return m2ClosedReportedOn; }
            set { m2ClosedReportedOn = value; }
        }

        /// <summary>
        /// Stored with its own value. Setting it does not change any balance or the Closed status.
        /// </summary>
        private double chargeOffAmount;
        [MoneyField]
        public double ChargeOffAmount
        {
            get { return chargeOffAmount; }
            set { chargeOffAmount = value; }
        }

        private DateTime originationDate;
        public DateTime OriginationDate
        {
            get { return originationDate; }
            set { originationDate = value;}
        }

        private DateTime ownershipDate;
        public DateTime OwnershipDate
        {
            get { return ownershipDate; }
            set { ownershipDate = value;}
        }

        private DateTime calculatedThrough;
        [CalculatedField]
        public DateTime CalculatedThrough
        {
            get { return calculatedThrough; }
            set { calculatedThrough = value;}
        }

        private DateTime calculationDate;
        [CalculatedField]
        public DateTime CalculationDate
        {
            get { return calculationDate; }
            set { calculationDate = value;}
        }

        private int gracePeriod;
        /// <summary>
        /// A plain int with no range check, so zero or negative values are accepted as given. It is
        /// not used in the LateStatus thresholds below.
        /// </summary>
        public int GracePeriod
        {
            get { return gracePeriod; }
            set { gracePeriod = value; }
        }

        private double creditLimit;
        /// <summary>
        /// CreditLimit and AvailableCredit are separate fields. Changing the limit does not
        /// recompute the available credit.
        /// </summary>
        [MoneyField]
        public double CreditLimit
        {
            get { return creditLimit; }
            set { creditLimit = value; }
        }

        private double availableCredit;
        [CalculatedField]
        [MoneyField]
        public double AvailableCredit
        {
            get { return availableCredit; }
            set { availableCredit = value; }
        }

        private double downPayment;
        [MoneyField]
        public double DownPayment
        {
            get { return downPayment; }
            set { downPayment = value;}
        }

        /// <summary>
        /// Recomputed on every read from DateTime.Now, so the same record can give a different
        /// label from one moment to the next. It has no setter and no backing field.
        /// </summary>
        public string LateStatus
        {
            get
            {
                int lateDays = 0;
                // Math.Max with 0 floors the count for due dates in the future: a date 5 days
                // ahead gives -5, which becomes 0 and then "Current". The (int) cast truncates
                // TotalDays toward zero, so 30.9 days past due counts as 30.
                lateDays = Math.Max(lateDays, (int)DateTime.Now.Subtract(NextPaymentDue).TotalDays);
                

                // Thresholds are tested from the largest down with strict greater-than, so the
                // first match wins and each label covers its lower bound exclusive. Examples:
                // exactly 30 days gives "Due", 31 gives "30 Days late", 180 gives "150 Days late",
                // and 181 gives "Severely Late".
                if(lateDays > 180) { return "Severely Late"; }
                if(lateDays > 150) { return "150 Days late"; }
                if (lateDays > 120) { return "120 Days late"; }
                if (lateDays > 90) { return "90 Days late"; }
                if (lateDays > 60) { return "60 Days late"; }
                if (lateDays > 30) { return "30 Days late"; }
                // Any positive count up to 30 is reported as "Due", not late. Only a count of 0,
                // which also covers every future due date after the floor above, reads "Current".
                if (lateDays > 0) { return "Due"; }
                return "Current";
            }
        }

        private int paymentCount;
        /// <summary>
        /// PaymentCount is assigned from outside as well. It is not raised when M2PaymentReceived
        /// or any balance changes.
        /// </summary>
        [CalculatedField]
        public int PaymentCount
        {
            get { return paymentCount; }
            set { paymentCount = value;}
        }

        private double pointsPaid;
        [MoneyField]
        public double PointsPaid
        {
            get { return pointsPaid; }
            set { pointsPaid = value; }
        }

        private double m2PaymentReceived;
        [CalculatedField]
        [MoneyField]
        public double M2PaymentReceived
        {
            get { return m2PaymentReceived; }
            set { m2PaymentReceived = value;}
        }

        private bool payRegularPaymentBeforeFees;
        public bool PayRegularPaymentBeforeFees
        {
            get { return payRegularPaymentBeforeFees; }
            set { payRegularPaymentBeforeFees = value;}
        }

        private string collateral;
        /// <summary>
        /// Collateral is the longest indexed string here, tagged with a length of 500.
        /// </summary>
        [DatabaseIndexField(FieldTypes.VarChar, Length = 500)]
        public string Collateral
        {
            get { return collateral; }
            set { collateral = value; }
        }

        private string m2Cycle;
        /// <summary>
        /// These M2-prefixed strings carry short declared lengths of 1, 2, 18, 25 or 30. The
        /// setters keep whatever string is passed, including null and values longer than the
        /// declared length.
        /// </summary>
        [DatabaseIndexField(FieldTypes.VarChar, Length = 2)]
        public string M2Cycle
        {
            get { return m2Cycle; }
            set { m2Cycle = value; }
        }

        private string m2SecondaryAgencyCode;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 2)]
        public string M2SecondaryAgencyCode
        {
            get { return m2SecondaryAgencyCode; }
            set { m2SecondaryAgencyCode = value; }
        }

        private string m2SecondaryAgencyAccount;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 18)]
        public string M2SecondaryAgencyAccount
        {
            get { return m2SecondaryAgencyAccount; }
            set { m2SecondaryAgencyAccount = value; }
        }

        private string m2MortgageID;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 18)]
        public string M2MortgageID
        {
            get { return m2MortgageID; }
            set { m2MortgageID = value; }
        }

        private bool m2IsDeferred;
        public bool M2IsDeferred
        {
            get { return m2IsDeferred; }
            set { m2IsDeferred = value; }
        }

        private DateTime m2DeferredDate;
        /// <summary>
        /// Kept apart from M2IsDeferred. A date may be present while the flag is false, or the
        /// reverse.
        /// </summary>
        public DateTime M2DeferredDate
        {
            get { return m2DeferredDate; }
            set { m2DeferredDate = value; }
        }

        private string m2PortfolioType;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 1)]
        public string M2PortfolioType
        {
            get { return m2PortfolioType; }
            set { m2PortfolioType = value; }
        }

        private string m2AccountType;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 2)]
        public string M2AccountType
        {
            get { return m2AccountType; }
            set { m2AccountType = value; }
        }

        private string m2OldAccountNumber;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 50)]
        public string M2OldAccountNumber
        {
            get { return m2OldAccountNumber; }
            set { m2OldAccountNumber = value; }
        }

        private string m2AccountStatusCode;
         [DatabaseIndexField(FieldTypes.VarChar, Length = 2)]
        public string M2AccountStatusCode
        {
            get { return m2AccountStatusCode; }
            set { m2AccountStatusCode = value; }
        }

        private string m2PaymentRating;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 1)]
        public string M2PaymentRating
        {
            get { return m2PaymentRating; }
            set { m2PaymentRating = value; }
        }

        private string m2HistoryProfile;
        /// <summary>
        /// Unlike its neighbours, this property carries both the CalculatedField tag and an indexed
        /// VarChar tag with a length of 25.
        /// </summary>
        [CalculatedField]
        [DatabaseIndexField(FieldTypes.VarChar, Length = 25)]
        public string M2HistoryProfile
        {
            get { return m2HistoryProfile; }
            set { m2HistoryProfile = value; }
        }

        private string m2SpecialComment;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 2)]
        public string M2SpecialComment
        {
            get { return m2SpecialComment; }
            set { m2SpecialComment = value; }
        }

        private string m2ComplianceCondition;
        [DatabaseIndexField(MineDex.FieldTypes.VarChar, Length = 2)]
        public string M2ComplianceCondition
        {
            get { return m2ComplianceCondition; }
            set { m2ComplianceCondition = value; }
        }

        /// <summary>
        /// Starts at DateTime.MinValue, the same as an unset DateTime. Code that tests for "not yet
        /// reported" has to compare against that value.
        /// </summary>
        private DateTime m2ComplianceConditionReported = DateTime.MinValue;
        public DateTime M2ComplianceConditionReported
        {
            get { return m2ComplianceConditionReported;}
            set { m2ComplianceConditionReported = value; }
        }

        private DateTime m2FirstDelinquency;
        [CalculatedField]
        public DateTime M2FirstDelinquency
        {
            get { return m2FirstDelinquency; }
            set { m2FirstDelinquency = value; }
        }

        private string m2ReportedValues;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 3)]
        public string M2ReportedValues
        {
            get { return m2ReportedValues; }
            set { m2ReportedValues = value;}
        }

        private string m2OriginalLender;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 30)]
        public string M2OriginalLender
        {
            get { return m2OriginalLender; }
            set { m2OriginalLender = value; }
        }

        private string m2OriginalLenderClassification;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 2)]
        public string M2OriginalLenderClassification
        {
            get { return m2OriginalLenderClassification; }
            set { m2OriginalLenderClassification = value; }
        }

        private string m2BoughtFrom;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 30)]
        public string M2BoughtFrom
        {
            get { return m2BoughtFrom; }
            set { m2BoughtFrom = value; }
        }

        /// <summary>
        /// M2BoughtFromReported and M2SoldToReported start at MinValue. They are not updated when
        /// M2BoughtFrom or M2SoldTo are set.
        /// </summary>
        private DateTime m2BoughtFromReported = DateTime.MinValue;
        [CalculatedField]
        public DateTime M2BoughtFromReported
        {
            get { return m2BoughtFromReported; }
            set { m2BoughtFromReported = value; }
        }

        private string m2SoldTo;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 30)]
        public string M2SoldTo
        {
            get { return m2SoldTo; }
            set { m2SoldTo = value; }
        }

        private DateTime m2SoldToReported = DateTime.MinValue;
        [CalculatedField]
        public DateTime M2SoldToReported
        {
            get { return m2SoldToReported; }
            set { m2SoldToReported = value; }
        }

        private bool usesDailyInterest;
        public bool UsesDailyInterest
        {
            get { return usesDailyInterest; }
            set { usesDailyInterest = value; }
        }

        /// <summary>
        /// Has no backing field or setter. Each read passes the current CurrentDueDate and
        /// NextPaymentDue to Evlatia.Common.GetAmountDueDate, so it follows any change to either
        /// date at once.
        /// </summary>
        public DateTime AmountDueDate
        {
            get { return Evlatia.Common.GetAmountDueDate(CurrentDueDate, NextPaymentDue); }
        }

        private bool skipInterestOn31;
        public bool SkipInterestOn31
        {
            get { return skipInterestOn31; }
            set { skipInterestOn31 = value; }
        }

        private bool autoPaymentEnabled;
        /// <summary>
        /// These two auto-payment flags are tagged as calculated and start false. The class never
        /// sets them.
        /// </summary>
        [CalculatedField]
        public bool AutoPaymentEnabled
        {
            get { return autoPaymentEnabled; }
            set { autoPaymentEnabled = value; }
        }

        private bool autoPaymentNeedUpdate;
        [CalculatedField]
        public bool AutoPaymentNeedUpdate
        {
            get { return autoPaymentNeedUpdate; }
            set { autoPaymentNeedUpdate = value; }
        }

        private double autoPaymentReturnFee;
        public double AutoPaymentReturnFee
        {
            get { return autoPaymentReturnFee; }
            set { autoPaymentReturnFee = value; }
        }

        private string autoPayIdentification;
        [DatabaseIndexField(FieldTypes.VarChar, Length = 50)]
        public string AutoPayIdentification
        {
            get { return autoPayIdentification; }
            set { autoPayIdentification = value; }
        }

        /// <summary>
        /// An enum column. It defaults to the enum's zero member unless a caller assigns another.
        /// </summary>
        private AutoContinuation continuation;
        [DatabaseIndexField(FieldTypes.Enum)]
        public AutoContinuation Continuation
        {
            get { return continuation; }
            set { continuation = value; }
        }


        /// <summary>
        /// Guid.Empty marks a loan with no parent. The non-unique index lets several loans share
        /// the same ParentLoanID, so one parent may have many children.
        /// </summary>
        private Guid parentLoanID = Guid.Empty;
        [DatabaseIndexField(FieldTypes.Guid, IndexType = IndexTypes.NonUnique)]
        public Guid ParentLoanID
        {
            get { return parentLoanID; }
            set { parentLoanID = value; }
        }

        private ChildPacing wraparoundPacing;
        /// <summary>
        /// Stored per loan as an enum. Nothing here checks that ParentLoanID is set when it is
        /// given a value.
        /// </summary>
        [DatabaseIndexField(FieldTypes.Enum)]
        public ChildPacing WraparoundPacing
        {
            get { return wraparoundPacing; }
            set { wraparoundPacing = value; }
        }

        private bool paymentHoldingOverride;
        public bool PaymentHoldingOverride
        {
            get { return paymentHoldingOverride; }
            set { paymentHoldingOverride = value; }
        }

        private double paymentHoldingOverrideRatio;
        /// <summary>
        /// Stored as a raw double with no range check. It is kept even when PaymentHoldingOverride
        /// is false.
        /// </summary>
        public double PaymentHoldingOverrideRatio
        {
            get { return paymentHoldingOverrideRatio; }
            set { paymentHoldingOverrideRatio = value; }
        }

        private bool regularPaymentBeforeEscrow;
        public bool RegularPaymentBeforeEscrow
        {
            get { return regularPaymentBeforeEscrow; }
            set { regularPaymentBeforeEscrow = value; }
        }

        private bool ignoreFutureDaysForOverpayment;
        public bool IgnoreFutureDaysForOverpayment
        {
            get { return ignoreFutureDaysForOverpayment;}
            set { ignoreFutureDaysForOverpayment = value; }
        }

        private bool isRefinance;
        public bool IsRefinance
        {
            get { return isRefinance;}
            set { isRefinance = value; }
        }

        /// <summary>
        /// Explicitly starts as ScheduleTypes.None rather than relying on the enum's zero value.
        /// The default stays None even if that member's numeric value changes.
        /// </summary>
        private ScheduleTypes capitalizeInterestSchedule = ScheduleTypes.None;
        public ScheduleTypes CapitalizeInterestSchedule
        {
            get { return capitalizeInterestSchedule; }
            set { capitalizeInterestSchedule = value; }
        }

        private double resellerLoanAccountFee;
        public double ResellerLoanAccountFee
        {
            get { return resellerLoanAccountFee; }
            set { resellerLoanAccountFee = value; }
        }

        private byte achPaymentMode;
        /// <summary>
        /// A raw byte, so any value from 0 to 255 is accepted. No enum or check limits which modes
        /// are valid.
        /// </summary>
        public byte AchPaymentMode
        {
            get { return achPaymentMode; }
            set { achPaymentMode = value; }
        }

        /// <summary>
        /// Returns AccountNumber as is, so a record without an account number gives null. Callers
        /// that concatenate or interpolate a Loan then get an empty string.
        /// </summary>
        public override string ToString()
        {
            return AccountNumber;
        }
    }
}
