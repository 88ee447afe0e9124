// Names under which this assembly's own code calls a class that stands under another name.

// The one base of the view models, under the names the view models give it.
global using MVVMViewModel = MoneylenderInterface.ViewModelBase;
global using ViewModel = MoneylenderInterface.ViewModelBase;
global using NotificationHelper = MoneylenderInterface.ViewModelBase;
global using BaseObject = MoneylenderInterface.ViewModelBase;

// The one command: it hands its parameter to the view model's handler.
global using RelayCommand = Evlatia.RelayCommand;
global using LikeMVVM = Evlatia.RelayCommand;

// The main window's parts.
global using TimerNotifier = Moneylender2.AutoBackupViewModel;
global using LoanVMList = Moneylender3.Admin.DataModel;
global using MoneylenderPortfolio = Preferences;
global using BackgroundRunnerDialog = Moneylender.PortfolioFileOperations.PortfolioProgress;
global using LoanSummary = MoneylenderEntities3.DataStructures.LoanPortfolioItemsEntity;
global using LoanDetails = MoneylenderEntities3.LoanData;
global using PortfolioLoan = MoneylenderEntities3.DataStructures.LoanPortfolioItemsEntity;
global using PortfolioSettings = Preferences;
global using NetworkListener = MoneylenderEntities3.NetworkListener;

// The report and template screens: their base, command and password names, and the file of
// templates opened beside the portfolio under the names its callers give it.
global using BaseNotify = MoneylenderInterface.ViewModelBase;
global using ActOnIt = Evlatia.RelayCommand;
global using PasswordData = MoneylenderInterface.Views.File.PasswordPanel;
global using PortfolioFile = MoneylenderInterface.OneFileStore;
global using TemplatesPortfolio = MoneylenderInterface.OneFileStore;
global using MoneylenderStore = MoneylenderInterface.OneFileStore;
global using PortfolioDatabase = MoneylenderInterface.OneFileStore;

// The loan details panel, its dialogs and escrow.
global using BindableViewModelBase = MoneylenderInterface.ViewModelBase;
global using UIReadyMVVMBase = MoneylenderInterface.ViewModelBase;
global using PropertyChangedNotifierBase = MoneylenderInterface.ViewModelBase;
global using VMBase = MoneylenderInterface.ViewModelBase;
global using NotifyUIBase = MoneylenderInterface.ViewModelBase;
global using NotifyPropertyChangedBase = MoneylenderInterface.ViewModelBase;
global using EscrowCommand = Evlatia.RelayCommand;
global using TransactionLineItem = LineItem;
global using QuickNoteViewModel = QuickNoteVM;
global using AddEditNoteVM = QuickNoteVM;
global using RegularPaymentDesignerVM = LoanImport;
global using AttachmentTreeTest = MoneylenderInterface.Escrow.ViewModels.AttachmentVM;
global using EscrowAnalysisResult = MoneylenderEntities.EscrowAnalysis;
global using EscrowScheduleLine = MoneylenderEntities3.Statements.StatementDataManager.StatementTotalLine;
global using RepaymentScheduleModule = MoneylenderEntities3.Calculator.EvergreenPaymentModule;
global using ObservableLoanSummary = MoneylenderEntities3.LoanData;
global using LoanRecordSet = MoneylenderEntities3.LoanData;
global using CalculationSettings = Preferences;
global using ObservableModelBase = MoneylenderInterface.ViewModelBase;
global using NewLoanWizardModel = MoneylenderInterface.ViewModels.Wizards.NewLoanWizardVM;
// The new-loan, borrower and lender wizards: their base and command names, and the plain schedule
// the amortized wizard places its first payment with.
global using BaseViewModel = MoneylenderInterface.ViewModelBase;
global using DoSomethingCommand = Evlatia.RelayCommand;
global using DoSomethingCmd = Evlatia.RelayCommand;
global using MoneylenderSchedule = Evlatia.Scheduling.Schedule;
global using BackplaneBase = MoneylenderInterface.ViewModelBase;
global using CommandBase = Evlatia.RelayCommand;
global using SmartCommand = Evlatia.RelayCommand;
global using CustomLoanTemplatesVM = NewLoanTemplatesViewModel;
global using CustomLoanVM = NewLoanTemplatesViewModel;

// The Tools menu's windows: their bases and command, the loan records they read (one loan's
// record set), the portfolio file loans are exported to, and the main view model they are handed.
global using NotifyingObject = MoneylenderInterface.ViewModelBase;
global using NotifyBase = MoneylenderInterface.ViewModelBase;
global using DelegateCommand = Evlatia.RelayCommand;
global using LoanManager = MoneylenderEntities3.LoanData;
global using LoanLateFeeSettingsSetter = MoneylenderEntities3.LoanData;
global using LoanBundle = MoneylenderEntities3.LoanData;
global using VaultFile = MoneylenderEntities3.FilePortfolio;
global using MainWindowVM = MoneylenderInterface.MainVM;
global using PasswordDialogVM = MoneylenderInterface.Views.File.PasswordPanel;
global using BorrowerSettingsRecord = MoneylenderInterface.Controls.LoanDetailsPanelVM.BorrowerItem;
global using LenderSettingsRecord = MoneylenderInterface.Controls.LoanDetailsPanelVM.LenderItem;
global using LoanListItemVM = Moneylender3.Admin.Loan;
global using PortfolioBase = MoneylenderInterface.ViewModelBase;

// The Records menu's windows: the rate index manager under the names its callers give it, and its
// base and command.
global using ModelObject = MoneylenderInterface.ViewModelBase;
global using DoStuff = Evlatia.RelayCommand;
global using IndexManager = PrimeRateViewModel;
global using IndexManagerVM = PrimeRateViewModel;

// Imports, exports and AutoPay.
global using Metro2Export = Metro2ReportBuilder;

global using Account = MoneylenderEntities3.LoanData;
global using NotifyPropertyChanged = MoneylenderInterface.ViewModelBase;
global using AutoPayProtocol = AutoPayTask;
global using PortfolioActivity = IntegrationStatus;
global using AutoPayRecurrence = RecurrenceSettings;
global using BankAccountRequest = AutoPayIntercom.BankAccountInfo;
global using EditAutoPayment = MoneylenderInterface.Interop.AutoPay.EditRecurringAutoPayment;
global using WizardApp = MoneylenderInterface.LenderWizardBase;
global using ModelBase = MoneylenderInterface.ViewModelBase;

// The inventory screen's base.
global using ObservableObject = MoneylenderInterface.ViewModelBase;

// The loan picker's loan: the loan's record set.
global using LoanViewModel = MoneylenderEntities3.LoanData;
