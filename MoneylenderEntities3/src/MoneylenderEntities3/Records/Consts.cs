using System;
using System.ComponentModel;
using Evlatia.ValueConverters;

namespace MoneylenderEntities3.Records
{
    /// <summary>
    /// Types of an account number for a particular ledger transaction record
    /// </summary>
    /// <remarks>Used in the TransactionRecorder.changeAmount methods.</remarks>
    public enum AccountType : byte
    {
        /// <summary>
        /// A principal-reducing transaction
        /// </summary>
        Principal,
        /// <summary>
        /// An interest-reducing transaction
        /// </summary>
        Interest,
        /// <summary>
        /// Transaction specific to amounts collected for Escrow disbursements
        /// </summary>
        Escrow,
        /// <summary>
        /// A fee-related transaction, either monthly service-fee and/or miscellaneous fees
        /// </summary>
        Fees,
        /// <summary>
        /// A transaction related to expense accrual
        /// </summary>
        AmountDue,
        /// <summary>
        /// A transaction used in calculating interest
        /// </summary>
        InterestBearing,
        /// <summary>
        /// A transaction impacting the entire outstanding-amount (ledger) account
        /// </summary>
        Ledger,
        /// <summary>
        /// A transaction for an Escrow Disbursement that we must pay on to an external entity
        /// </summary>
        EscrowDue,
        /// <summary>
        /// A discount to the ending amount in the ledger calculation only
        /// </summary>
        InvestorDiscount,
        /// <summary>
        /// A fee calculated into the interest balance
        /// </summary>
        InterestFees,
        /// <summary>
        /// Extension Account 1, reserved for future use
        /// </summary>
        ExtensionAccount1,
        /// <summary>
        /// Extension Account 2, reserved for future use
        /// </summary>
        ExtensionAccount2,
        /// <summary>
        /// Extension Account 3, reserved for future use
        /// </summary>
        ExtensionAccount3
    }

    /// <summary>
    /// Types of Escrow disbursement due as part of the Escrowing calculation method
    /// </summary>
    /// <remarks>Used by EscrowDisbursement record</remarks>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum EscrowDisbursementType : byte
    {
        /// <summary>
        /// Not set: this type should be specified
        /// </summary>
        [Description("Not Set")]
        NotSet,
        /// <summary>
        /// Disbursement is for Property Taxes
        /// </summary>
        [Description("Property Taxes")]
        PropertyTax,
        /// <summary>
        /// Disbursement is for Property Insurance
        /// </summary>
        [Description("Property Insurance")]
        PropertyInsurance,
        /// <summary>
        /// Disbursement is for mortgage insurace
        /// </summary>
        [Description("Mortgage Insurance")]
        MortgageInsurance,
        /// <summary>
        /// Disbursement is for Property Home-Owner Association Dues
        /// </summary>
        [Description("Property HOA")]
        PropertyHOA
    } // end: EscrowDisbursementType enumeration

    /// <summary>
    /// Status of an Escrow Disbursement Requirement record
    /// </summary>
    /// <remarks>Used by EscrowDisbursement record</remarks>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum EscrowDisbursementStates : byte
    {
        /// <summary>
        /// The disbursement amount is estimated, and will be revised later
        /// </summary>
        [Description("Estimated Amount")]
        EstimatedAmount,
        /// <summary>
        /// The disbursement amount was confirmed by an authoritative record, but payment has not yet been made
        /// </summary>
        [Description("Amount Confirmed, Not Paid")]
        ConfirmedAmount,
        /// <summary>
        /// The disbursement has been paid
        /// </summary>
        [Description("Disbursement Paid")]
        Paid
    } // end: EscrowDisbursementStates enumeration

    /// <summary>
    /// Recurring type of a Escrow Disbursement definition record
    /// </summary>
    /// <remarks>Used by EscrowDefinition record</remarks>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum EscrowRecurrence : byte
    {
        /// <summary>
        /// A one-time disbursement that never recurs
        /// </summary>
        [Description("Once")]
        Once,
        /// <summary>
        /// The disbursement is collected and paid annually
        /// </summary>
        [Description("Annually")]
        Annually = 255,
        /// <summary>
        /// The disbursement is collected monthly and divided to be paid when due
        /// </summary>
        [Description("Monthly")]
        Monthly = 1
    }

    /// <summary>
    /// Type of Interest Calculation method for a loan definition
    /// </summary>
    /// <remarks>Used on a loan definition record to specify how to calculate interest during a tick cycle</remarks>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum LoanInterestTypes : byte
    {
        /// <summary>
        /// The loan collects interest at an annual rate
        /// </summary>
        [Description("Annual Rate")]
        AnnualRate,
        /// <summary>
        /// The loan collects the percentage of the initial principal amount disbursed each month
        /// </summary>
        [Description("Percent of Initial Principal")]
        PercentOfInitialPrincipal,
        /// <summary>
        /// The loan collects a percentage of the principal balance as interest each month
        /// </summary>
        [Description("Percent of Outstanding Principal")]
        PercentOfOutstandingPrincipal,
        /// <summary>
        /// The loan collects a specific dollar amount each calendar month as interest
        /// </summary>
        [Description("Fixed Currency Amount")]
        FixedCurrencyAmount,
        /// <summary>
        /// The loan collects an annual interest rate calculated on the actual days in the month
        /// </summary>
        [Description("Annual Rate Based on Actual Days")]
        AnnualRateActualDays,
        /// <summary>
        /// The loan collects an annual interest rate calculated on the actual days in the month, minus a daily modifier in the calculations
        /// </summary>
        [Description("Annual Rate (Days-in-month over Daily Modifier)")]
        AnnualRateDailyModifier,
        /// <summary>
        /// The loan collects an annual interest rate calculated on the annual rate then converted to daily continuous compounding interest
        /// </summary>
        [Description("Annual Rate (Daily Continuous Compounding)")]
        AnnualDailyContinuous
    }

    /// <summary>
    /// Types of loan calculations associated with generating an amortization schedule
    /// </summary>
    /// <remarks>Used on a loan definition record to specify how to property generate an amortization schedule</remarks>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum LoanType : byte
    {
        /// <summary>
        /// The Loan's amortization evenly spreads the outstanding amount owed over the entire length of the scheduled term or number of payments made
        /// </summary>
        [Description("Amortized")]
        Amortized = 1,
        /// <summary>
        /// The Loan's amortization schedule is recalculated at the start of the due-cycle, period, or statement
        /// </summary>
        [Description("Amortized with Suspense Account")]
        AmortizedSuspense = 2,
        /// <summary>
        /// The Loan's amortization evenly spreads the outstanding amount owed over the entire length of the scheduled term or number of payments made, and interest is calculated daily, rather than monthly
        /// </summary>
        [Description("Amortized with Daily Interest")]
        AmortizedDailyInterest = 3,
        /// <summary>
        /// The Loan's amortization schedule is recalculated at the start of the due-cycle, period, or statement, but uses a Suspense Account, rather than Escrow, for payment of any additional service fees, taxes, or insurance
        /// </summary>
        [Description("Payday Loan")]
        Payday = 30,
        /// <summary>
        /// THe Loan's pre-computed interest is spread out amongst payments evenly 
        /// </summary>
        [Description("Precomputed Loan")]
        Precomputed = 31,
        /// <summary>
        /// The line of credit is based on an average daily balance
        /// </summary>
        [Description("Line of Credit - Average Daily Balance")]
        LineOfCreditADB = 10,
        /// <summary>
        /// The line of credit is based on interest, amount, and/or then due amount
        /// </summary>
        [Description("Line of Credit - Daily Interest")]
        LineOfCreditDaily = 11,
        /// <summary>
        /// No proper amortization; no schedule and no payment amount
        /// </summary>
        [Description("Informal - No Schedule, No Payment Amount")]
        Informal = 51,
        /// <summary>
        /// No proper amortization; regular stream of payments based on schedule and due dates
        /// </summary>
        [Description("Fixed Scheduled without Specific Amount Due")]
        FixedSchedule = 50,
        /// <summary>
        /// Amortization schedule based on number of periods with Principal schedule defined by user
        /// </summary>
        [Description("Explicit Amortization for Chronic Underpayment")]
        ExplicitAmortization = 12
    }

    /// <summary>
    /// Types of late-fee calculations
    /// </summary>
    /// <remarks>Used on a loan definition record to specify when and how to calculate late fee amount</remarks>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum LateFeeTypes : byte
    {
        /// <summary>
        /// A static, fixed amount each time a payment is late
        /// </summary>
        [Description("Fixed Fee Amount")]
        FixedAmount,
        /// <summary>
        /// An amount calculated by a percentage of the regularly scheduled payment
        /// </summary>
        [Description("Percent of Regular Payment")]
        PercentOfRegularPayment,
        /// <summary>
        /// An amount calculated by a percentage of the Amount Due on the loan at the end of the due cycle (i.e. the due date)
        /// </summary>
        [Description("Percent of Amount Due")]
        PercentAmountDue = 4,
        /// <summary>
        /// An amount that increases for each additional due cycle the payment is beyond due (i.e. $15 for 30 days, $30 for 60 days, etc)
        /// </summary>
        [Description("Incrementally Increasing Fee")]
        IncrementalIncreasingFee = 2,
        /// <summary>
        /// Per-diem amount after the grace period set on Loan Definition ended
        /// </summary>
        [Description("Per-Diem After Grace Period")]
        PerDiemFee = 3,
        /// <summary>
        /// Per-diem weekdays-only amount after the grace period set on Loan Definition ended
        /// </summary>
        [Description("Per-Diem (Weekdays Only)")]
        PerDiemWeekdays = 5,
        /// <summary>
        /// Monthly recurring late fee
        /// </summary>
        [Description("Monthly Recurring")]
        MonthlyRecurring = 6
    }

    /// <summary>
    /// Types of Prepayment Penalty calculations applied to a transaction
    /// </summary>
    /// <remarks>Used by payment transactions to specify how to calcualte a prepayment penalty</remarks>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PrepaymentPenaltyType : byte
    {
        /// <summary>
        /// Uses the Rule-of-78s to calcualte the penalty
        /// </summary>
        [Description("Rule of 78s")]
        RuleOf78s,
        /// <summary>
        /// Uses a specified number of periods of interest at the beginning of the remaining payment schedule into the past
        /// </summary>
        [Description("Interest for X Periods")]
        InterestForXPeriods,
        /// <summary>
        /// Uses a specified number of days of interest at the beginning of the remaining payment schedule into the past
        /// </summary>
        [Description("Interest for X Days")]
        InterestForXDays,
        /// <summary>
        /// Uses a specified percentage of the outstanding principal amount
        /// </summary>
        [Description("Percent of Outstanding Principal")]
        PercentOfOutstandingPrincipal,
        /// <summary>
        /// Uses a specified percentage of the amount applied to principal over and above the regularly scheduled payment
        /// </summary>
        [Description("Percent of Excess Payment")]
        PercentOfExcessPayment,
        /// <summary>
        /// Uses a specific dollar amount as the penalty charge
        /// </summary>
        [Description("Fixed Penalty Amount")]
        FixedCashAmount
    }

    /// <summary>
    /// Options specifying how the payment event amount is to be handled in the generation of a transaction
    /// </summary>
    /// <remarks>Each option is related to a specific payment-mode</remarks>
    public enum PaymentMode : byte
    {
        /// <summary>
        /// This mode indicates the given amount is to be applied linearly and evenly, but only predicated upon the amount due at the last expiration of the payment due event
        /// </summary>
        FixedAmount,
        /// <summary>
        /// This mode indicates to apply the given amount to the interest, and change the interest expense on the loan; but is not amount due on the loan
        /// </summary>
        ForcedInterest,
        /// <summary>
        /// This mode indicates the given amount is due on the loan, and the payment only excess or applied to expense, predicated upon the amount due being satisfied
        /// </summary>
        InterestIsAmountDue,
        DailyInterest = FixedAmount
    }
}

namespace MoneylenderEntities3
{
    /// <summary>
    /// Types of special-transactions marked on ledger records
    /// </summary>
    /// <remarks>Used by calculator implemenations to determine tick-cycle progression and processing</remarks>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SpecialMarker : byte
    {
        /// <summary>
        /// Special transaction marker on ledger records. It has one member, whose value is 0.
        /// </summary>
        [Description("Forgiveness")]
        Forgiveness
    }

    /// <summary>
    /// Types of SPECIAL PAYMENT events on payment event records
    /// </summary>
    /// <remarks>Used on payment events to isntruct the calculator if any special-handling of interest or escrow is to be performed into or out-of the given amount</remarks>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SpecialInterestHandling : byte
    {
        /// <summary>
        /// Nothing is 0, which is the default of the type, so a payment left unset reads as
        /// Unaffected.
        /// </summary>
        [Description("Unaffected")]
        Nothing,
        [Description("Capitalized")]
        Capitalize,
        [Description("Waived")]
        Waive
    } // end: SpecialInterestHandling enumeration

    /// <summary>
    /// Values are not consecutive. Waive is 2, and 1 is left unassigned, so stored data must use
    /// these exact numbers.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SpecialEscrowHandling : byte
    {
        [Description("Unaffected")]
        Nothing,
        [Description("Waived")]
        Waive = 2
    }

	/// <summary>
	/// Comparison operator for a report filter. The Description text is what a TypeConverter-bound
	/// list shows the user.
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum ReportFilterTypes : byte
	{
		/// <summary>
		/// The member named Equals hides object.Equals when reached through the type name, so refer
		/// to it as ReportFilterTypes.Equals with care.
		/// </summary>
		[Description("is equal to")]
		Equals,
		[Description("does not equal")]
		NotEqual,
		[Description("is greater than")]
		Greater,
		[Description("is less than")]
		Less,
		[Description("is greater or equals")]
		GreaterEqual,
		[Description("is less or equals")]
		LessEqual,
		[Description("starts with")]
		StartsWith,
		[Description("ends with")]
		EndsWith,
		[Description("contains")]
		Contains,
		[Description("does not contain")]
		NotContain,
		[Description("does not end with")]
		NotEndWith
	}

	/// <summary>
	/// Numeric values are out of declaration order (Max = 3, Min = 4, Last = 5, First = 6, Average
	/// = 7, Count = 8). Only StaticText has a Description, so the other members display by name.
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum ReportSummationOption : byte
	{
		/// <summary>
		/// Sum is implicitly 2, following StaticText at 1. Inserting a new member before Sum would
		/// shift these implicit values.
		/// </summary>
		None, [Description("Text")] StaticText, Sum, Min = 4, Max = 3, Count = 8, Average = 7,
		First = 6, Last = 5
	}

	/// <summary>
	/// Paper sizes and Orientations available to print reports to
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum ReportPrinterDefaults : byte
	{
		/// <summary>
		/// Values run 0 through 5 in declaration order, so reordering the members would change what
		/// stored data means.
		/// </summary>
		[Description("Letter / Portrait")]
		LetterPortrait,
		[Description("Letter / Landscape")]
		LetterLandscape,
		[Description("Legal / Portrait")]
		LegalPortrait,
		[Description("Legal / Landscape")]
		LegalLandscape,
		[Description("A4 / Portrait")]
		A4Portrait,
		[Description("A4 / Landscape")]
		A4Landscape,

	}

	/// <summary>
	/// The types of built-in templates
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum ReportTemplateTypes: byte
	{
		/// <summary>
		/// Values are explicit and not in order. Transaction is 0 and Payment is 1, while the rest
		/// are pinned, so keep the numbers when adding entries.
		/// </summary>
		[Description("Ledger Report")]
		Transaction,
		[Description("Payment Report")]
		Payment,
		[Description("Payment Summary")]
		PaymentSummary = 4,
		[Description("Financial Summary")]
		FinancialSummary = 3,
		[Description("Amortization Schedule")]
		Amortization = 20,
		[Description("Escrow Analysis")]
		Escrow = 50,
		[Description("Portfolio Transactions")]
		PortfolioTransactions = 5,
		[Description("Projected Payment Summary")]
		ProjectedPayment = 6,
		[Description("Loan Expenses")]
		LoanExpenses = 7,
		[Description("Portfolio Expenses")]
		PortfolioExpenses = 8
	}

	/// <summary>
	/// Shape kinds drawable on a template. Values run implicitly from 0 to 3.
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum TemplateShapeTypes: byte
	{
		[Description("Rectangle")]
		Rectangle,
		[Description("Rounded Rectangle")]
		RoundedRectangle,
		[Description("Oval")]
		Oval,
        [Description("Line")]
		Line
	}

	/// <summary>
	/// Values are pinned and sparse (1, 2, 31, 61, 62). Custom is 255, the top of the byte range.
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum TemplatePaperType: byte
    {
		[Description("Letter (8.5 x 11 inches)")]
		Letter = 1,
		[Description("Legal (8.5 x 14 inches)")]
		Legal = 2,
		[Description("A4 (210 x 297 mm)")]
		A4 = 31,
		[Description("Business Envelope #10")]
		Envelope10 = 61,
		[Description("Reply Envelope #9")]
		Envelope9 = 62,
		[Description("Custom - Enter Dimensions")]
		Custom = 255
	}

	/// <summary>
	/// Text case transform applied to template text. Normal is 0 and is the default.
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum TemplateCapitalization : byte { [Description("Normal")] Normal, [Description("Uppercase")] Uppercase, [Description("Lowercase")] Lowercase }

	/// <summary>
	/// Near, Center and Far are ordered the same as System.Drawing.StringAlignment.
	/// </summary>
	public enum TemplateStringAlignment : byte
	{
		Near, Center, Far
	}

	/// <summary>
	/// This is a flags enum, so styles combine by OR. For example, Bold | Underline = 1 | 4 = 5.
	/// </summary>
	[Flags]
	public enum TemplateFontStyle : byte
    {
        /// <summary>
        /// Regular is 0 and Bold is implicitly 1. Italic is implicitly 2, so the implicit values
        /// follow powers of two only up to this point.
        /// </summary>
        Regular, Bold, Italic, Underline = 4, Strikeout = 8
    }

	/// <summary>
	/// A user's rights are one long built by OR-ing these bits. For example, Login | ViewLoans |
	/// LoanReports = 0x01 | 0x02 | 0x80 = 0x83.
	/// </summary>
	[Flags]
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum UserPermissions : long
	{
		[Description("None")]
		None = 0x00,
		/// <summary>
		/// Bit 0x08 is unassigned between EditLoans (0x04) and EditPayments (0x10).
		/// </summary>
		[Description("Login Enabled")]
		Login = 0x01,
		[Description("View Loans")]
		ViewLoans = 0x02,
		[Description("Edit Loan Settings")]
		EditLoans = 0x04,
		[Description("Edit Payments")]
		EditPayments = 0x10,
		/// <summary>
		/// RecordPayments takes the highest bit, 0x800000, even though it is listed here among the
		/// lower flags.
		/// </summary>
		[Description("Record Payments")]
        RecordPayments = 0x800000,
		[Description("Edit Borrowers")]
		EditBorrowers = 0x20,
		[Description("Edit Lenders")]
		EditLenders = 0x40,
		[Description("Run Loan Reports")]
		LoanReports = 0x80,
		[Description("Run Portfolio Reports")]
		PortfolioReports = 0x100,
		[Description("Generate Statements")]
		GenerateStatements = 0x200,
		[Description("Close Loans")]
		CloseLoans = 0x400,
		[Description("Delete Loans")]
		DeleteLoans = 0x800,
		[Description("Adjust Loans")]
		AdjustLoans = 0x1000,
		[Description("Edit Portfolio Settings")]
		PortfolioSettings = 0x2000,
		[Description("Edit Portfolio Users")]
		EditUsers = 0x4000,
		[Description("Import Records")]
		ImportData = 0x8000,
		[Description("Edit Expenses")]
		EditExpenses = 0x10000,
		/// <summary>
		/// The API flags use bits 0x20000 through 0x400000. Each is a separate bit, so API rights
		/// are granted independently of Login.
		/// </summary>
		[Description("API Login")]
		ApiLogin = 0x20000,
		[Description("API Read Records")]
		ApiRead = 0x40000,
		[Description("API Edit and Delete")]
		ApiEdit = 0x80000,
		[Description("API Execute Operations")]
		ApiExecute = 0x100000,
        [Description("API Attach Files to Loans")]
		ApiUpload = 0x200000,
		[Description("API Retrieve Attached Files")]
		ApiDownload = 0x400000
     }
}
