/*
 * Defines the small-integer enumerations shared across the entities: loan, payment and late-fee
 * options, report column and filter choices, record type codes, error codes and portfolio
 * connection states. Most carry Description attributes with display text and are tied to
 * EnumDescriptionTypeConverter through the TypeConverter attribute, while some plain ones hold
 * numeric codes only. Each enum declares its own underlying type, so any value added must fit
 * byte, short or int as declared. Several enums give one value two names, and two are Flags sets
 * meant to be combined with bitwise OR.
 */
using System;
using System.ComponentModel;
using Evlatia.ValueConverters;

namespace MoneylenderEntities3
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum AdjustmentSpecialMarkers : byte
    {
        [Description("None")]
        None = 0,
        [Description("Deferral Marker")]
        Deferral = 1,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum AutoContinuation : byte
    {
        [Description("Use the Portfolio Setting")]
        UsePortfolio = 0,
        [Description("Do Nothing")]
        NoContinuation = 1,
        [Description("Expect Payments but No Late Fees Charged")]
        ContinueNoLate = 2,
        [Description("Expect Payments and Late Fees Are Charged")]
        ContinueWithLateFees = 3,
        /// <summary>
        /// Default is an alias for UsePortfolio with the same value 0, so it also equals
        /// default(AutoContinuation); because two names share the value, Enum.ToString on 0 may
        /// return either name.
        /// </summary>
        Default = UsePortfolio,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ChildPacing : byte
    {
        [Description("Match Due Date")]
        DueDate = 0,
        [Description("Proportional Balance")]
        Proportional = 1,
        [Description("Match Principal")]
        ForwardPrincipal = 2,
    }

    /// <summary>
    /// These are bit flags rather than exclusive choices: SymbolRight | UseCommas is 3, and Default
    /// (0) means neither is set, so test them with HasFlag or a bitwise AND rather than with
    /// equality.
    /// </summary>
    [Flags]
    public enum CurrencyAlignment : byte
    {
        Default = 0,
        SymbolRight = 1,
        UseCommas = 2,
        // The names the portfolio settings window gives them.
        Right = SymbolRight,
        Comma = UseCommas,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DailyInterestModifier : byte
    {
        /// <summary>
        /// Value 0 defers to the portfolio default, so a zero-initialised field falls back to the
        /// portfolio instead of selecting a day count.
        /// </summary>
        [Description("Portfolio Default")]
        Default = 0,
        [Description("1 / 365 Rate")]
        Days365 = 1,
        [Description("1 / 366 Rate")]
        Days366 = 2,
        [Description("1 / 365.25 Rate")]
        Days36525 = 3,
        [Description("1 / 360 Rate")]
        Days360 = 4,
        [Description("1 / 336 Rate")]
        Days336 = 5,
    }

    /// <summary>
    /// Int-backed codes that start at 10 and are all set explicitly, so a new code needs its own
    /// unused number rather than relying on its position.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ErrorNumber : int
    {
        [Description("Loan is close to maturity.")]
        Maturity = 10,
        [Description("No lender marked as the servicing lender on the loan.")]
        NoServicingLender = 11,
        [Description("Lender Metro2 Identification Number missing and Metro2 is enabled.")]
        LenderM2IDMissing = 12,
        [Description("Lender has no Credit Bureau ID numbers and Metro2 is enabled.")]
        LenderM2BureauIDMissing = 13,
        [Description("Loan does not have a valid Metro2 Portfolio Type and Metro2 is enabled.")]
        LoanM2PortfolioType = 14,
        [Description("Loan does not have a valid Metro2 Account Type and Metro2 is enabled.")]
        LoanM2AccountType = 15,
        [Description("Loan has no payments due, but has an Installment or Mortgage Metro2 Portfolio Type.")]
        LoanM2NoPaymentsDue = 16,
        [Description("Cannot report loans with daily payments on Metro2 reports.")]
        LoanM2DailyPayments = 17,
        [Description("Scheduled escrow disbusement is due soon.")]
        EscrowScheduledDue = 18,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum LoanClosedStatuses : byte
    {
        [Description("Open")]
        Open = 0,
        [Description("Satisfied")]
        Satisfied = 1,
        [Description("Unsatisfied")]
        Unsatisfied = 2,
        [Description("Application")]
        Application = 3,
        [Description("Denied Application")]
        DeniedApplication = 4,
        /// <summary>
        /// None is an alias of Open (0), so a comparison with either name gives the same result,
        /// and an unset value reads as open.
        /// </summary>
        None = Open,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum LoanWizards : byte
    {
        [Description("Amortized (default)")]
        Amortized = 0,
        [Description("Line of Credit")]
        Revolving = 1,
        [Description("Cash/Payday/Title Loan")]
        Cash = 2,
        [Description("Informal Loan")]
        Informal = 3,
    }

    /// <summary>
    /// Codes are explicit and non-consecutive, and DataConnector's value is beyond the byte range,
    /// which is why this enum is backed by short rather than byte.
    /// </summary>
    public enum NetworkTasks : short
    {
        Ping = 254,
        Authenticate = 225,
        DataConnector = 18501,
        PortfolioHelper = 257,
        PortfolioNotifier = 258,
    }

    /// <summary>
    /// Despite their names, True and False are the values 1 and 2, not a bool, and 0 defers to the
    /// portfolio, so a zero-initialised field means "use the portfolio setting" rather than False.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum NoLateFeeIfRegPayment : byte
    {
        [Description("Use the Portfolio Setting")]
        UsePortfolio = 0,
        [Description("Regular Payment Avoids a Late Fee")]
        True = 1,
        [Description("Paid Current Avoids a Late Fee")]
        False = 2,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PaymentDefaultAmount : byte
    {
        [Description("Zero")]
        AmountZero = 0,
        [Description("Amount Due")]
        AmountDue = 1,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PaymentDefaultDate : byte
    {
        [Description("Today's Date")]
        DateToday = 0,
        [Description("Loan Due Date")]
        DateDue = 1,
    }

    /// <summary>
    /// Passed to the calculator's payment events along with each Payment, as the PaymentStarting
    /// and PaymentApplied handlers in the discount module receive it.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PaymentTypes : byte
    {
        [Description("Regular Payment")]
        Regular = 0,
        [Description("Interest Only")]
        InterestOnly = 1,
        [Description("Principal Only")]
        PrincipalOnly = 2,
        [Description("Escrow Only")]
        EscrowOnly = 3,
        [Description("Final Payment")]
        Payoff = 4,
        [Description("Prepaid Interest and Fees")]
        PrepaidInterest = 5,
    }

    public enum PortfolioConnectionStates : int
    {
        NotOpen = 0,
        Opening = 1,
        Open = 2,
        Closing = 3,
        Closed = 4,
        VersionMismatch = 5,
        /// <summary>
        /// PasswordRequired has the same value as Opening (1), so the two states cannot be told
        /// apart, and a check for either name is true for both.
        /// </summary>
        PasswordRequired = Opening,
    }

    public enum PortfolioOpenOutcome : int
    {
        Opened = 0,
        PasswordProtected = 1,
        FileInUse = 2,
        Canceled = 3,
    }

    public enum PortfolioTypes : int
    {
        File = 0,
        Network = 1,
    }

    /// <summary>
    /// Record type codes run without gaps from 30 to 64. A transaction stores one of them beside
    /// its source record ID to name the kind of record that produced it, as the purchase discount
    /// module does with Payment and LoanLenderSetting.
    /// </summary>
    public enum RecordID : short
    {
        Loan = 30,
        User = 31,
        Lender = 32,
        Template = 33,
        Borrower = 34,
        BinaryBlock = 35,
        LoanAccount = 36,
        LoanTransaction = 37,
        LoanBorrowerSetting = 38,
        LoanEscrowSetting = 39,
        LoanInterestSetting = 40,
        LoanLateFeeSetting = 41,
        LoanLenderSetting = 42,
        LoanOtherFeeSetting = 43,
        LoanPaymentSetting = 44,
        LoanPrepaymentPenaltySetting = 45,
        LoanPrincipalSetting = 46,
        EscrowDisbursement = 47,
        LoanSpecialSetting = 48,
        LoanExtensionAccountSetting = 49,
        Payment = 50,
        TemplateText = 51,
        TemplateShape = 52,
        TemplateImage = 53,
        LoanAdjustment = 54,
        ReportTemplate = 55,
        ReportColumn = 56,
        ReportFilter = 57,
        Error = 58,
        CustomValue = 59,
        Quicknote = 60,
        Attachment = 61,
        PrimeRate = 62,
        AutoPayment = 63,
        AutoPaymentRecurring = 64,
    }

    public enum ReportColumnAlignment : byte
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public enum ReportColumnCommands : byte
    {
        NoCommand = 0,
        ColumnReference = 1,
        Add = 2,
        Subtract = 3,
        Multiply = 4,
        Divide = 5,
        Total = 6,
        Max = 7,
        Min = 8,
        Average = 9,
        OpenParenthesis = 10,
        CloseParenthesis = 11,
    }

    /// <summary>
    /// Declaration order differs from value order: CleanCurrency is 6 and TrueFalse is 7, while
    /// Rate and Integer keep 4 and 5. Enum.GetValues sorts by value, so it lists them in an order
    /// other than the one written here.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReportColumnFormats : byte
    {
        [Description("No Formatting")]
        None = 0,
        [Description("Date")]
        ShortDate = 1,
        [Description("Date and Time")]
        DateTime = 2,
        [Description("Currency Value")]
        Currency = 3,
        [Description("Clean Currency Value")]
        CleanCurrency = 6,
        [Description("Interest Rate")]
        Rate = 4,
        [Description("Integer Number")]
        Integer = 5,
        [Description("True / False")]
        TrueFalse = 7,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReportFilterBorrowerOption : byte
    {
        [Description("All")]
        All = 0,
        [Description("Selected")]
        Selected = 1,
    }

    /// <summary>
    /// Values are explicit and out of declaration order; for example, Last12Months is 1,
    /// CurrentYear is 2 and Custom is 12, so code must compare by value and never by position in
    /// the list.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReportFilterDateTypes : byte
    {
        [Description("All Time")]
        AllTime = 0,
        [Description("Current Calendar Year")]
        CurrentYear = 2,
        [Description("Year to Date")]
        YearToDate = 3,
        [Description("Previous Calendar Year")]
        PreviousYear = 4,
        [Description("Current Month")]
        CurrentMonth = 5,
        [Description("Month to Date")]
        MonthToDate = 6,
        [Description("Previous Month")]
        PreviousMonth = 11,
        [Description("Last 12 Months")]
        Last12Months = 1,
        [Description("Last 24 Months")]
        Last24Months = 7,
        [Description("Last 36 Months")]
        Last36Months = 8,
        [Description("Last 48 Months")]
        Last48Months = 9,
        [Description("Last 60 Months")]
        Last60Months = 10,
        [Description("Next 30 Days")]
        Next30Days = 13,
        [Description("Next Calendar Month")]
        NextMonth = 14,
        [Description("Last 7 Days")]
        Last7Days = 15,
        [Description("Today")]
        Today = 16,
        [Description("Yesterday")]
        Yesterday = 17,
        [Description("Custom")]
        Custom = 12,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReportFilterLenderOption : byte
    {
        [Description("Combined")]
        Combined = 0,
        [Description("Separate")]
        Separate = 1,
        [Description("Specific Lender")]
        Selected = 2,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReportFilterLoanStatus : byte
    {
        [Description("All Loans")]
        AllLoans = 0,
        [Description("Open Loans")]
        Open = 1,
        [Description("Closed Loans")]
        Closed = 2,
        [Description("Payment Due")]
        PaymentsDue = 3,
        [Description("Delinquent (30+)")]
        PastDueLoans = 4,
        [Description("Active Applications")]
        ActiveApplications = 5,
        [Description("Denied Applications")]
        DeniedApplications = 6,
        [Description("All Applications")]
        AllApplications = 7,
        [Description("Open Loans and Applications")]
        OpenRecords = 8,
        [Description("All Loans and Applications")]
        AllRecords = 9,
    }

    /// <summary>
    /// A Flags set with one bit per filter kind, from 1 to 32, so any combination fits in the byte;
    /// for example, DateFilter | Lender is 9.
    /// </summary>
    [Flags]
    public enum ReportFilterOptions : byte
    {
        DateFilter = 1,
        Aging = 2,
        LoanStatus = 4,
        Lender = 8,
        OpenClosed = 16,
        Borrower = 32,
    }
}
