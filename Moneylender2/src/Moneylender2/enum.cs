/*
 * Enumerations for loans, payments, reports, templates, backups, user rights, network requests and
 * error codes, all in this namespace. Most are backed by byte, so each can hold at most 256
 * values. Members with no explicit value count up from the previous one, starting at 0. Inserting
 * or reordering a member therefore shifts the number of every later one.
 */
namespace Moneylender2;

public enum PaymentTypes : byte
{
    Regular_Payment,
    Principal_Payment,
    Interest_Only_Payment,
    Interest_Strict,
    Principal_Adjustment,
    Amount_Due_Adjustment,
    Interest_Adjustment,
    Deferral_Marker
}
public enum InterestTypes : byte
{
    Annual_Rate,
    Percent_of_Outstanding_Principal,
    Percent_of_Initial_Principal
}
public enum PaymentSchedules : byte
{
    Daily,
    Weekly,
    Biweekly,
    Semimonthly,
    Monthly,
    Bimonthly,
    Quarterly,
    Semiannually,
    Anually
}
public enum DelayModes : byte
{
    After_Last_Payment,
    Before_Next_Payment
}
public enum PrepaymentPenaltyTypes : byte
{
    Interest_for_X_Interest_Periods,
    Interest_for_X_Days,
    Percent_of_Outstanding_Principal,
    Percent_of_Excess_Payments,
    Fixed_Cash_Amount,
    Rule_of_78s
}
public enum LoanStatuses : byte
{
    Current,
    Due,
    Late_30_Days,
    Late_60_Days,
    Late_90_Days,
    Late_120_Days,
    Late_150_Days,
    Late_180_Days,
    Severely_Late
}
/// <summary>
/// Values are set out of declaration order. Unspecified is 0, Fixed_Term is 1, Fixed_Schedule is 2,
/// then FlexiblePayment is 5, Variable is 3 and Interest_Up_Front is 4. Cast from numbers, not from
/// member position, and keep each explicit value when adding members.
/// </summary>
public enum LoanTypes : byte
{
    Unspecified,
    Fixed_Term,
    Fixed_Schedule,
    FlexiblePayment = 5,
    Variable = 3,
    Interest_Up_Front = 4
}
/// <summary>
/// Normal is 0 and the default of any unassigned field of this type.
/// </summary>
public enum LoanModes : byte
{
    Normal,
    Forced_Interest_Only,
    Interest_Is_Amount_Due
}
public enum LoanClosedStatuses : byte
{
    Open,
    Satisfied,
    Unsatisfied
}
public enum VoucherTypes : byte
{
    Individual_Payments,
    Individual_Loans,
    QuickNote_Letterhead
}
public enum ReportTypes
{
    IncomeAnalysis,
    CashFlow,
    PortfolioStatistics,
    LoanDetail,
    LoanStatusHistory,
    PaymentDetailWithNotes,
    SummaryOfLoans,
    AmortizationSchedule,
    Aging,
    Receipts,
    PaymentDetailNoRates,
    SummaryOfLoansWithBorrower,
    LoanThirdPartyDetail,
    PortfolioThirdPartySummary,
    LoanTotalAccounting,
    PortfolioSnapshot,
    AmortizationScheduleTotals,
    ExtendedPaymentDetail,
    ComplexIncomeAnalysis,
    ComplexCashFlow,
    ComplexSummaryOfLoans,
    LoanYields,
    CollectionsReport,
    ReceivablesReport,
    LoanTotals,
    ComplexLoanTotals,
    InvestmentAnalysis,
    InterestEarned,
    PaymentDue,
    LoanControlReport,
    Arrears,
    SummaryOfLoansAccumulated,
    PrincipalLedger,
    BorrowerDetails,
    LoanCreation,
    LoanClosure,
    LoanCreationCreated
}
public enum ReportSpanTypes : byte
{
    OneYear,
    OneMonth,
    OpenToMaturation
}
public enum WizardResponses
{
    Complete,
    Incomplete,
    Cancelled
}
public enum FormModes
{
    ViewOnly,
    ReturnValue
}
public enum TemplateTypes : byte
{
    LoanNoticeToPrimary,
    LoanNoticeToSecond,
    LoanNoticeToThird,
    LoanNoticeToFourth,
    LoanNoticeToAll,
    LoanReport,
    LenderReport,
    UsageReport
}
public enum TemplateShapeType : byte
{
    Rectangle,
    Oval,
    Rounded_Rectangle,
    Line
}
public enum AutoBackupSchedules : byte
{
    Five_Minutes,
    Ten_Minutes,
    Thirty_Minutes,
    One_Hour,
    Two_Hours,
    Six_Hours
}
/// <summary>
/// Unlike AutoBackupSchedules, value 0 here is No_AutoBackup, so the same number means different
/// things in the two enums.
/// </summary>
public enum WaitIntervals : byte
{
    No_AutoBackup,
    Ten_Minutes,
    Thirty_Minutes,
    One_Hour,
    Six_Hours,
    Twelve_Hours,
    One_Day,
    Three_Days,
    One_Week
}
/// <summary>
/// ReadOnlyNormal is 20, Normal follows as 21, and Advanced is 0x1F, which is 31. Numeric
/// comparisons between these levels see 20 &lt; 21 &lt; 31.
/// </summary>
public enum UserAuthorityTypes : byte
{
    ReadOnlyNormal = 20,
    Normal,
    Advanced = 0x1F
}
/// <summary>
/// Members number from 0 (Login) to 15 (GetCurrentQuicknotes) in declaration order, so a request's
/// byte value depends on this order.
/// </summary>
public enum NetworkRequestType : byte
{
    Login,
    Lock,
    CheckLock,
    Update,
    Delete,
    Request,
    RequestMany,
    RequestFull,
    RequestManyFull,
    Recalc,
    ConfirmPresence,
    SubindexRequest,
    SubindexRequestFull,
    CloseConnection,
    FindRecords,
    GetCurrentQuicknotes
}
public enum PaperTypes : byte
{
    Letter,
    Legal_14,
    Legal_13,
    Custom
}
public enum MLP2ObjectTypes : byte
{
    Loan,
    Lender,
    Borrower,
    Payment,
    Rate,
    AdditionalFee,
    ThirdParty,
    User,
    CustomerContact,
    Template,
    TemplateTextBox,
    TemplateLongText,
    TemplateImage,
    TemplateShape,
    RegularPayment,
    LenderAssociation,
    CheckImage,
    DocLetterImage,
    DocLandscapeImage,
    DocLegal14Image,
    DocLegal13Image,
    QuickNote,
    ExtendedLoanNotes,
    LenderAssociation2,
    LateFee
}
/// <summary>
/// Codes start at 18000 and count up by one, so LoanObjectTypeNotSpecified is 18006.
/// </summary>
public enum ErrorNumbers
{
    IncorrectPassword = 18000,
    ImproperLoanTypeAssignment,
    UnknownTypeDuringRead,
    UnknownTypeDuringWrite,
    AttemptedWorkOnClosedPortfolio,
    AttemptedOpenOnPortfolioNotProperlyClosed,
    LoanObjectTypeNotSpecified
}
public enum PortfolioOpenReturnValues
{
    OpenedExisting,
    OpenedNew,
    FileLocked,
    InvalidPassword,
    RestoreRecommended,
    GeneralError
}
