// Names under which this assembly's own code calls a class that stands under another name.

// The storage attribute of the records (MineDex reads only MineDex.FieldAttribute).
global using CXVCSWRNPZTHTGWPPNMQ = MineDex.FieldAttribute;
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
global using NRKMVGPVDRVPXPDDXCFK = Preferences;
global using NPGGVTCPXJLFNHGQVSSP = Preferences;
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

// The cached record set of one loan.
global using LoanDetails = MoneylenderEntities3.LoanData;
global using LoanContext = MoneylenderEntities3.LoanData;
global using CSGCSRDQRHLLDKVJZVQZ = MoneylenderEntities3.LoanData;
global using XBZPXNHZQQRJGDNGPPJR = MoneylenderEntities3.LoanData;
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
global using HTKRPMFLMFMMQMMVKMDG = MoneylenderEntities3.FilePortfolio;

// Statements, letters and templates.
global using EscrowAnalysisLine = MoneylenderEntities3.Statements.StatementDataManager.StatementTotalLine;
global using MoneylenderChannel = Preferences;
global using UsaForm1098Data = InterestStatement;
global using TaxForm1098 = InterestStatement;
global using Form1098 = InterestStatement;
global using UsaForm1096Data = FormReportSummary;
global using TaxForm1096 = FormReportSummary;
global using Form1096TransmissionInformation = FormReportSummary;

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

// Metro 2: the builder's names for the record, its segments and their one field attribute.
global using SLXWKBFNGDFGNRHVZNVL = Metro2Record;
global using MKCKNFNJVNSZCWHGZLSN = MoneylenderEntities3.Interop.Metro2.Metro2BaseSegment;
global using Metro2SecondaryBorrowerSegment = MoneylenderEntities3.Interop.Metro2.J2Segment;
global using JDCLDRJDLGSRFLXKWZQF = MoneylenderEntities3.Interop.Metro2.J2Segment;
global using Metro2OriginalCreditorSegment = MoneylenderEntities3.Interop.Metro2.K1Segment;
global using FDDNSLJHJXKBHJBVLSCJ = MoneylenderEntities3.Interop.Metro2.K1Segment;
global using Metro2BoughtSoldSegment = MoneylenderEntities3.Interop.Metro2.K2Segment;
global using WKNZGCBNFXHDBBFDLLDD = MoneylenderEntities3.Interop.Metro2.K2Segment;
global using Metro2MortgageSegment = MoneylenderEntities3.Interop.Metro2.K3Segment;
global using JBSXPWLCZBWGSPVRKJLB = MoneylenderEntities3.Interop.Metro2.K3Segment;
global using ZFGRHDCLGBBRTKGVPZVD = Metro2EmployerSegment;
global using Metro2Attribute = MoneylenderEntities3.Interop.Metro2.FieldAttribute;
global using QDDPRWPMXJWMGQPSNZRR = MoneylenderEntities3.Interop.Metro2.FieldAttribute;
