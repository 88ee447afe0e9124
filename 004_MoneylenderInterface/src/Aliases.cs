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
global using LoanListItemVM = Moneylender3.Admin.Loan;
global using PortfolioBase = MoneylenderInterface.ViewModelBase;
