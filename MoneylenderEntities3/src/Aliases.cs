// Names under which this assembly's own code calls a class that stands under another name.

// The storage attribute of the records (MineDex reads only MineDex.FieldAttribute).
global using StoredField = MineDex.FieldAttribute;
global using FieldDetails = MineDex.FieldAttribute;
global using DatabaseIndexField = MineDex.FieldAttribute;
global using RecordStoreField = MineDex.FieldAttribute;
global using DataField = MineDex.FieldAttribute;
global using NotNull = MineDex.FieldAttribute;
global using StoreItemProperty = MineDex.FieldAttribute;

// Record markers.
global using FieldMoney = MoneylenderEntities3.Records.MoneyFieldAttribute;
global using MonetaryField = MoneylenderEntities3.Records.MoneyFieldAttribute;
global using CurrencyAttribute = MoneylenderEntities3.Records.MoneyFieldAttribute;
global using RateAttribute = MoneylenderEntities3.Records.RateFieldAttribute;

// The portfolio settings, with their formats.
global using PortfolioSettings = Preferences;
global using PortfolioSetting = Preferences;
global using PortfolioConfiguration = Preferences;
global using IPortfolioSettings = Preferences;
global using VariablePortfolioSettings = Preferences;
global using ConfigurationClass = Preferences;
global using CalculationPreferences = Preferences;
global using StatementFormatSettings = Preferences;
global using CompanySettings = Preferences;
global using ReportHeaderFooter = Preferences;
global using CurrencyFormatter = Preferences;
global using NumberFormatter = Preferences;
global using StringFormatHelper = Preferences;
global using INyxCurrencyConfiguration = Preferences;
global using ILoanFormulator = Preferences;
global using Currency = Preferences;
global using CSVColumnItem = ColumnDefinition;

// The values of one printed check.
global using CheckData = NewPayment;
global using CheckPrintData = NewPayment;
global using PayABillRecord = NewPayment;

// The loan calculator: one class, under the names its modules, engines and callers use.
global using LoanCalculatorContext = MoneylenderEntities3.Calculator.LoanCalculator;
global using LoanTransactionEngine = MoneylenderEntities3.Calculator.LoanCalculator;
global using TransactionProcessor = MoneylenderEntities3.Calculator.LoanCalculator;
global using TransactionRecorder = MoneylenderEntities3.Calculator.LoanCalculator;
global using LoanCore = MoneylenderEntities3.Calculator.LoanCalculator;
global using LoanEvents = MoneylenderEntities3.Calculator.LoanCalculator;
global using IPersistence = MoneylenderEntities3.Calculator.LoanCalculator;
global using ILoanPaymentSetter = MoneylenderEntities3.Calculator.LoanCalculator;
global using EvergreenCalc = MoneylenderEntities3.Calculator.LoanCalculator;
global using LoanCalculatorProcessor = MoneylenderEntities3.Calculator.LoanCalculator;
global using ProcessedLoan = MoneylenderEntities3.Calculator.LoanCalculator;
global using BalanceData = MoneylenderEntities3.Calculator.LoanCalculator;

// The payoff quote the modules fill.
global using QuotedPayoff = PayoffQuote;
global using LoanQuoteState = PayoffQuote;
global using ILoanPayment = PayoffQuote;
global using ILoanTransaction = PayoffQuote;
global using PaymentOptionsState = PayoffQuote;
global using LoanPayoff = PayoffQuote;
global using PayoffAmounts = PayoffQuote;
global using PayoffComponents = PayoffQuote;
global using ICharges = PayoffQuote;

// The engines of the amortized and payday, line-of-credit and informal loans.
global using AmortizedEngine = AmortizedLoanEngine;
global using CreditLineEngine = LineOfCreditEngine;
global using InformalLoanEngine = ScheduledLoanEngine;

// The modules, by the slot the engines put them in (readable and obfuscated names).
global using ReportSupport = MoneylenderEntities3.Calculator.EvergreenPaymentModule;
global using RepaymentScheduleModule = MoneylenderEntities3.Calculator.EvergreenPaymentModule;
global using RegularPaymentModule = MoneylenderEntities3.Calculator.EvergreenPaymentModule;
global using PaymentDateGenerator = MoneylenderEntities3.Calculator.EvergreenPaymentModule;
global using ScheduledPayment = MoneylenderEntities3.Calculator.EvergreenPaymentModule.ScheduledPaymentItem;
global using ProgressivePaymentModule = MoneylenderEntities3.Calculator.PaymentDateGeneratorModule;
global using AverageDailyBalanceModule = MoneylenderEntities3.Calculator.DailyAdbAccrualModule;
global using MonthlyInterestModule = MoneylenderEntities3.Calculator.DailyAdbAccrualModule;
global using ScheduledInterestModule = MoneylenderEntities3.Calculator.DailyAdbAccrualModule;
global using DailyInterestAccrualModule = MoneylenderEntities3.DailyInterestLoanModule;
global using DailyInterestModule = MoneylenderEntities3.DailyInterestLoanModule;
global using LoanPrincipalModule = MoneylenderEntities3.Calculator.PrincipalModule;
global using LateFeeModule = MoneylenderEntities3.Calculator.LateFeesv2;
global using PaymentModule = MoneylenderEntities3.Calculator.LateFeesv2;
global using ScheduledFeeModule = MoneylenderEntities3.OtherFees;
global using FeeModule = MoneylenderEntities3.OtherFees;
global using ExtensionChargeModule = MoneylenderEntities3.Extension;
global using CustomChargeModule = MoneylenderEntities3.Extension;
global using MonthlyEscrowDueModule = MoneylenderEntities3.PaymentEscrowDueModule;
global using EscrowChargeDueModule = MoneylenderEntities3.Calculator.EscrowDueModule;
global using DailyEscrowDueModule = MoneylenderEntities3.Calculator.EscrowDueModule;
global using EscrowPaymentModule = MoneylenderEntities3.BrameviaDeserialization.Escrow;
global using EscrowDisbursementModule = MoneylenderEntities3.BrameviaDeserialization.Escrow;
global using AdjustmentPostingModule = MoneylenderEntities3.Calculator.LoanAdjustmentModule;
global using AdjustmentModule = MoneylenderEntities3.Calculator.LoanAdjustmentModule;
global using InterestCapitalizationModule = MoneylenderEntities3.Calculator.CapitalizeInterestModule;
global using BalanceModule = MoneylenderEntities3.Calculator.CapitalizeInterestModule;
global using PaymentPostingModule = MoneylenderEntities3.Calculator.LoanTerminationPaymentReader;
global using PaymentHoldingModule = MoneylenderEntities3.AmortizedLoan;
global using DailyLateFeeModule = MoneylenderEntities3.AmortizedLoan;
global using MonthlyLateFeeModule = MoneylenderEntities3.AmortizedLoan;
global using SpecialCircumstanceModule = MoneylenderEntities3.Calculator.SpecialCircumstance_Calculator;
global using DelinquencyModule = MoneylenderEntities3.Calculator.SpecialCircumstance_Calculator;
global using CompletePayoffModule = MoneylenderEntities3.Calculator.CompletePayoff_Calculator;
global using PayoffModule = MoneylenderEntities3.Calculator.CompletePayoff_Calculator;
global using RuleOf78InterestModule = MoneylenderEntities3.Calculator.RuleOf78Module;
global using ScheduleEventSource = Evlatia.Scheduling.Schedule;
// The cached record set of one loan.
global using LoanDetails = MoneylenderEntities3.LoanData;
global using LoanContext = MoneylenderEntities3.LoanData;
global using LoanRecordSet = MoneylenderEntities3.LoanData;
global using CachedLoanData = MoneylenderEntities3.LoanData;
global using LoanBalanceSheet = MoneylenderEntities3.LoanData;
global using LoanGetter = MoneylenderEntities3.LoanData;
global using LoanTransactionAccessor = MoneylenderEntities3.LoanData;
global using PortfolioAndSettings = MoneylenderEntities3.LoanData;
global using LoanServicer = MoneylenderEntities3.LoanData;
global using CompleteLoanRecord = MoneylenderEntities3.LoanData;
// MineDex's schema, record and index under the names the portfolio code uses.
global using RecordTemplate = DataTable;
global using TemplateWrapper = DataTable;
global using RecordBlob = MineDex.DynamicRecord;
global using Entity = MineDex.DynamicRecord;
global using IndexBase = MineDex.TableIndex;
// The byte packer of the loan package.
global using BytePacker = ByteBuffer;
global using ByteArrayWrapperList = ByteBuffer;
// A row of the loan list.
global using LoanSummary = MoneylenderEntities3.DataStructures.LoanPortfolioItemsEntity;
global using DisplayLoan = MoneylenderEntities3.DataStructures.LoanPortfolioItemsEntity;
// The portfolio kept in a file.
global using FileBasedPortfolio = MoneylenderEntities3.FilePortfolio;

// Statements, letters and templates.
global using EscrowAnalysisLine = MoneylenderEntities3.Statements.StatementDataManager.StatementTotalLine;
global using MoneylenderChannel = Preferences;
global using UsaForm1098Data = InterestStatement;
global using TaxForm1098 = InterestStatement;
global using Form1098 = InterestStatement;
global using UsaForm1096Data = FormReportSummary;
global using TaxForm1096 = FormReportSummary;
global using Form1096TransmissionInformation = FormReportSummary;
global using StatementProcessor = MoneylenderEntities3.StatementData;
global using Check = NewPayment;
global using AccountBalanceData = NewPayment;
global using CheckReportDetail = NewPayment;
global using NaaRequest = DueDateEntry;
global using PayoffQuoteData = PayoffQuote;
global using PayoffQuoteReport = PayoffQuote;
global using EscrowStatementInformation = MoneylenderEntities.EscrowAnalysis;
global using PrinterHeader = MoneylenderEntities3.TemplateDocument;
global using TemplateSubstitutions = MoneylenderEntities3.GraphicsDocumentFormat;

// Reports: the report base, the heading values and the heading arguments under the report
// classes' names.
global using TimedReportBase = MoneylenderEntities3.ReportRun;
global using GeneralDatabaseReport = MoneylenderEntities3.ReportRun;
global using ReportGroup = MoneylenderEntities3.ReportRun;
global using MultiLoanStatement = MoneylenderEntities3.ReportRun;
global using TextManager = MoneylenderEntities3.ReportTextManager;
global using TextRecordsManager = MoneylenderEntities3.ReportTextManager;
global using DocumentTextManager = MoneylenderEntities3.ReportTextManager;
global using ReportTextData = MoneylenderEntities3.Reporting.ReportHeader;
global using ReportTransactionQuery = MoneylenderEntities3.Reporting.ReportHeader;
global using FieldManager = MoneylenderEntities3.Reporting.ReportHeader;
global using ReportContext = MoneylenderEntities3.Reporting.ReportHeader;
global using ReportGenerator = MoneylenderEntities3.Reporting.ReportHeader;
global using ReportConfiguration = MoneylenderEntities3.Reporting.ReportHeader;
global using ReportData = MoneylenderEntities3.Reporting.ReportHeader;
global using CalculatedLoan = MoneylenderEntities3.LoanData;
global using LoanPaymentSettingsManager = MoneylenderEntities3.Reporting.PaymentScheduleLoader;

// Metro 2: the builder's names for the record, its segments and their one field attribute.
global using Metro2AccountRecord = Metro2Record;
global using Metro2BaseRecordSegment = MoneylenderEntities3.Interop.Metro2.Metro2BaseSegment;
global using Metro2SecondaryBorrowerSegment = MoneylenderEntities3.Interop.Metro2.J2Segment;
global using Metro2J2Segment = MoneylenderEntities3.Interop.Metro2.J2Segment;
global using Metro2OriginalCreditorSegment = MoneylenderEntities3.Interop.Metro2.K1Segment;
global using Metro2K1Segment = MoneylenderEntities3.Interop.Metro2.K1Segment;
global using Metro2BoughtSoldSegment = MoneylenderEntities3.Interop.Metro2.K2Segment;
global using Metro2K2Segment = MoneylenderEntities3.Interop.Metro2.K2Segment;
global using Metro2MortgageSegment = MoneylenderEntities3.Interop.Metro2.K3Segment;
global using Metro2K3Segment = MoneylenderEntities3.Interop.Metro2.K3Segment;
global using Metro2N1Segment = Metro2EmployerSegment;
global using Metro2Attribute = MoneylenderEntities3.Interop.Metro2.FieldAttribute;
global using Metro2FieldAttribute = MoneylenderEntities3.Interop.Metro2.FieldAttribute;
global using ReportTitlePages = MoneylenderEntities3.Reporting.ReportHeader;
global using DailyReportDisplayParameters = MoneylenderEntities3.Reporting.ReportDateFilter;

// The network framework under the names the portfolio tasks use.
global using PersistentNetTask = Evlatia.Network.MultitaskHandler;
global using NetworkTaskHandler = Evlatia.Network.MultitaskHandler;
global using MultitaskRoles = Evlatia.Network.MultitaskRoles;
global using TaskSignals = Evlatia.Network.TaskSignals;

// The byte packer of the portfolio tasks.
global using BinaryFormatter = ByteBuffer;
global using BufferHelper = ByteBuffer;
global using NoticeByteBuffer = ByteBuffer;
global using LocalByteArray = ByteBuffer;

// What the portfolio task of a host serves, the loan package its details request carries (with
// the record templates it is read with), and the client the change notices are applied to.
global using PortfolioSystemData = MoneylenderEntities3.IPortfolioAccess;
global using PortfolioDetails = PortableLoan;
global using CustomValueCollection = DataTable;
global using RemotePortfolioClient = MoneylenderEntities3.NetworkPortfolioClient;

// The API's names for MineDex's table and row, and for the record markers it reads.
global using ApiRecordTable = DataTable;
global using ApiRecordRow = MineDex.DynamicRecord;
global using CalculatedFieldMarker = MoneylenderEntities3.Records.CalculatedFieldAttribute;
global using DateFieldMarker = MoneylenderEntities3.Records.DateFieldAttribute;
global using StatementPrinter = MoneylenderEntities3.TemplatePrinter;
