/*
 * Acts as the main window's view model, holding the shown state for licensing, update checks,
 * permissions, scheduled backups, the File menu and the open portfolio. The constructor prepares
 * settings, checks the license and the version, wires a BackupScheduler to this class's handlers,
 * then pushes the license state into shared static state. Bindable flags raise change
 * notifications through NotifyPropertyChanged, and some setters recompute derived flags. The
 * current portfolio lives in data; the backup handler and the mainView setter both read it, and
 * replacing it closes the previous one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Deployment.Application;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using Color = System.Windows.Media.Color;
using Application = System.Windows.Application;
using ColorConverter = System.Windows.Media.ColorConverter;
using Evlatia;
using Nyx.Common;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using MessageBox = System.Windows.MessageBox;
using ComboBox = System.Windows.Controls.ComboBox;
using CheckBox = System.Windows.Controls.CheckBox;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;

using MoneylenderEntities3.Policies;
using IRS_FIRE;
using MoneylenderInterface;
using MoneylenderInterface.Views.Tools;
using MoneylenderInterface.Views.Loans;
using MoneylenderInterface.Reminders;
using MoneylenderInterface.Views;
using MoneylenderInterface.Views.File;
using MoneylenderEntities3;
using SQLite;
using Common = MoneylenderEntities3.Common;
using Record = MoneylenderEntities3.Records.Record;

public partial class MainViewModel : ViewModelBase {
    public const string ProductName = "Moneylender 3 Professional";
    private const string SetupUrl = "http://downloads.example/release/Setup.exe";
    private const string DownloadPageUrl = "http://downloads.example/download.aspx";

    private MoneylenderInterface.MainWindow mainWindow;
    /// <summary>
    /// Each assignment adds one more IsVisibleChanged subscription, so setting the same window
    /// twice makes the handler run twice per change. The loan list is refreshed at once only if a
    /// portfolio is already in data.
    /// </summary>
    public MoneylenderInterface.MainWindow mainView {
        get { return mainWindow; }
        set { 
            mainWindow = value;
            mainView.IsVisibleChanged += OnMainViewVisibleChanged;
            if (this.data != null) {
                mainView.LoanList.RefreshLoans();
            }
        }
    }

    /// <summary>
    /// Runs on both show and hide, and each time it replaces reindexDialog with a new dialog owned
    /// by the current window.
    /// </summary>
    private void OnMainViewVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
        reindexDialog = new MoneylenderInterface.Views.File.ReindexProgressDialog() { Owner = mainView };
    }

    private bool? isNewerVersionAvailable;
    /// <summary>
    /// Null means the update check gave no answer. IsCurrentVersion becomes true only for an
    /// explicit false, so both null and true leave it false.
    /// </summary>
    public bool? IsNewerVersionAvailable {
        get { return isNewerVersionAvailable; }
        set {
            NotifyPropertyChanged(() => IsNewerVersionAvailable, ref isNewerVersionAvailable, value);
            IsCurrentVersion = IsNewerVersionAvailable == false;
        }
    }

    private bool isCurrentVersion;
    public bool IsCurrentVersion {
        get { return isCurrentVersion; }
        set { NotifyPropertyChanged(() => IsCurrentVersion, ref isCurrentVersion, value); }
    }

    /// <summary>
    /// The permission flags start as true and stay that way until ApplyPermissions overwrites them.
    /// </summary>
    private bool allowBorrowers = true;

    private bool allowLenders = true;

    private bool allowBorrowersOrLenders = true;

    private bool allowLoanSettings = true;

    private bool allowLoans = true;

    private bool allowCloseLoans = true;

    private bool canOpenPortfolio = true;

    private long loanPageSize = 100;

    private MoneylenderInterface.Controls.LoanDetailsPanelVM loanDetailsPanelModel = new MoneylenderInterface.Controls.LoanDetailsPanelVM();

    private List<FrameworkElement> leftPanelElements = new List<FrameworkElement>();

    private List<FrameworkElement> rightPanelElements = new List<FrameworkElement>();

    private bool showLoanList = true;

    private bool showLoanDetails = true;

    private ObservableCollection<MoneylenderEntities3.Records.QuickNote> quickNotes = new ObservableCollection<MoneylenderEntities3.Records.QuickNote>();

    private bool isLicensed;
    private MoneylenderEntities3.UserPermissions currentPermission;
    private bool allowImport;
    private bool allowViewLoans;
    private bool allowBulk;
    private BackupScheduler backupNotifier;
    private RelayCommand fileMenuChoiceCommand;
    private MoneylenderEntities3.IPortfolioAccess portfolio;
    private string portfolioTitle;
    private bool isPortfolioConnected;
    private bool isFilePortfolioConnected;
    private Thread openPortfolioThread;
    private Thread reindexThread;
    private string statusMessage;
    private long progressValue;
    private bool isReindexing;
    private MoneylenderInterface.Views.File.ReindexProgressDialog reindexDialog;
    private bool isBusy;
    private bool isClosing;
    private EventHandler exitRequested;
    private LoanFilter loanFilter;
    private double listFontSize;
    private Thread loadLoansThread;
    private RelayCommand loansMenuChoiceCommand;
    private bool showClosedLoans;
    private bool showActiveLoans;
    private ReminderMonitor reminderMonitor;
    private RelayCommand reportsMenuChoiceCommand;
    private RelayCommand toolsMenuChoiceCommand;
    private List<FrameworkElement> loanDetailElements;
    private bool isLoanSelected;
    private bool isBorrowerSelected;
    private bool isLenderSelected;
    private bool hasSelection;
    private MoneylenderEntities3.Records.Loan selectedLoan;
    private bool isLoanListLoading;
    private bool isLoanListLoaded;
    private long loanCount;
    private RelayCommand borrowersMenuChoiceCommand;
    private RelayCommand lendersMenuChoiceCommand;
    private static MoneylenderEntities3.ReportTemplateTypes[] reportTemplateTypes;
    private RelayCommand helpMenuChoiceCommand;
    private bool isSearching;
    private RelayCommand searchCommand;
    private MoneylenderInterface.Views.Tools.ProgressWindow progressWindow;
    private long progressCurrent;
    private long progressTotal;
    private List<string> importMessages;
    private List<string> importErrors;
    private RelayCommand quickNoteCommand;
    private RelayCommand deleteQuickNoteCommand;
    private bool showQuickNotes;
    private bool isQuickNoteEditing;
    private string searchText;
    private string[] searchTerms;
    private string quickNoteText;
    private bool isNetworkPortfolio;
    private int networkPort;
    private RelayCommand addQuickNoteCommand;
    private MoneylenderEntities3.Records.QuickNote selectedQuickNote;
    private bool quickNotesChanged;
    private Thread quickNotesThread;

    /// <summary>
    /// Order matters: settings are fixed before the font size is read, and ApplyLicenseState runs
    /// only after isLicensed has its final value. Any exception from IsActivated is caught, and the
    /// app then falls back to demo mode.
    /// </summary>
    public MainViewModel() {
        InitializeSettings();
        ListFontSize = MoneylenderInterface.Common.Settings.ListOfLoansFontSize;
        Evlatia.LicenseManager licenseManager = new Evlatia.LicenseManager("Moneylender Professional\\config300.dat", MoneylenderInterface.Common.LicenseProductCode, true);
        isLicensed = false;
        try {
            isLicensed = licenseManager.IsActivated();
            if (!isLicensed) {
                MoneylenderInterface.Common.ShowMessage("When running as a demo, you are limited to three payments on any loan, and the text on some records will be shortened.  Activate a license on this computer to immediately remove these limitations.");
            }
        } catch (Exception ex) {
            isLicensed = false;
            MoneylenderInterface.Common.ShowMessage("Moneylender was unable to create a serial number for your computer.\r\n\r\nSometimes this happens if an anti-virus program is scanning Moneylender while it's trying to get the hardware serial numbers for your CPU and disk drives.\r\n\r\nSometimes it's because the Windows account you're using to run Moneylender doesn't have the privileges to access the computer's hardware configuration.\r\n\r\nIf the problem continues, try adding Moneylender to your anti-virus's whitelist and/or running Moneylender as Administrator.  Moneylender will start in Demo mode.\r\n\r\nError message: " + ex.Message);
        }
        // This call is outside the try block, so an exception from it is not turned into demo
        // mode.
        IsNewerVersionAvailable = licenseManager.IsNewerVersionAvailable(MoneylenderInterface.Common.CurrentVersion);
        BackupNotifier = new BackupScheduler();
        BackupNotifier.SettingsRequested += OnBackupSettingsRequested;
        BackupNotifier.BackupRequested += OnBackupRequested;
        // Subscribing the scheduler to settings changes keeps it in step when the user edits the
        // settings later.
        MoneylenderInterface.Common.Settings.AddChangedHandler(BackupNotifier.OnSettingsChanged);
        ApplyLicenseState();
        if (!isLicensed) {
            ShowDemoNotice();
        }
    }

    /// <summary>
    /// Resets DefaultFolder when it is null, empty or has no backslash, for example "Portfolios".
    /// The new value is a subfolder of the user's Personal folder. Settings are saved on every
    /// start, changed or not.
    /// </summary>
    private void InitializeSettings() {
        string defaultFolder = MoneylenderInterface.Common.Settings.DefaultFolder;
        if (defaultFolder == null || defaultFolder.Length < 1 || !defaultFolder.Contains("\\")) {
            MoneylenderInterface.Common.Settings.DefaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Moneylender Portfolios";
        }
        if (MoneylenderInterface.Common.Settings.NetworkDebugLogging) {
            Evlatia.DebugLogging.Log("Moneylender Started");
        }
        MoneylenderInterface.Common.Settings.Save();
    }

    /// <summary>
    /// Does nothing unless AutoOpenLastFile is set. A value starting with "#net#" is read as
    /// host:port. For example, "#net#server:9000" strips five characters, splits into "server" and
    /// "9000", and connects on port 9000. Anything that does not give exactly two parts, or a port
    /// that does not parse, is ignored without a message.
    /// </summary>
    public void OpenLastPortfolio() {
        if (MoneylenderInterface.Common.Settings.AutoOpenLastFile) {
            string lastPortfolio = MoneylenderInterface.Common.Settings.LastPortfolio;
            if (string.IsNullOrEmpty(lastPortfolio)) {
                return;
            }
            if (lastPortfolio.StartsWith("#net#")) {
                lastPortfolio = lastPortfolio.Substring(5);
                string[] parts = lastPortfolio.Split(new char[] { ':' });
                if (parts.Length != 2) {
                    return;
                }
                int port;
                if (!int.TryParse(parts[1], out port)) {
                    return;
                }
                ConnectToNetworkPortfolio(parts[0], port);
                return;
            }
            if (!System.IO.File.Exists(lastPortfolio)) {
                return;
            }
            // LastPortfolio is cleared and saved before the open is tried. If the open never
            // completes, the next start finds an empty value and skips auto-open.
            MoneylenderInterface.Common.Settings.LastPortfolio = "";
            MoneylenderInterface.Common.Settings.Save();
            OpenPortfolioFile(lastPortfolio);
        }
    }

    /// <summary>
    /// If the default folder cannot be created, any exception falls back to the Personal folder.
    /// GetFullPath then turns a relative setting into an absolute InitialDirectory.
    /// </summary>
    public System.Windows.Forms.OpenFileDialog CreateOpenPortfolioDialog(string title = "Open Portfolio") {
        string folder = MoneylenderInterface.Common.Settings.DefaultFolder;
        try {
            if (!Directory.Exists(folder)) {
                Directory.CreateDirectory(folder);
            }
        } catch {
            folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
        folder = System.IO.Path.GetFullPath(folder);
        return new System.Windows.Forms.OpenFileDialog() { Filter = "Moneylender3 Portfolios (*.mlp3)|*.mlp3|All Files (*.*)|*.*", DefaultExt = "mlp3", InitialDirectory = folder, Title = title };
    }

    /// <summary>
    /// Uses the same folder fallback as the open dialog, but returns a WinForms SaveFileDialog with
    /// DefaultExt set, so a bare name gets ".mlp3" added.
    /// </summary>
    public System.Windows.Forms.SaveFileDialog CreateSavePortfolioDialog(string title = "New Portfolio") {
        string folder = MoneylenderInterface.Common.Settings.DefaultFolder;
        try {
            if (!Directory.Exists(folder)) {
                Directory.CreateDirectory(folder);
            }
        } catch {
            folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
        return new System.Windows.Forms.SaveFileDialog() { Filter = "Moneylender3 Portfolios (*.mlp3)|*.mlp3|All Files (*.*)|*.*", DefaultExt = "mlp3", InitialDirectory = folder, Title = title };
    }

    /// <summary>
    /// Maps each permission flag to a bindable property. Two properties reuse flags: AllowViewLoans
    /// follows Loans and AllowBulk follows LoanSettings. A setter such as AllowBorrowers also
    /// updates AllowBorrowersOrLenders.
    /// </summary>
    private void ApplyPermissions(MoneylenderEntities3.UserPermissions permissions) {
        CurrentPermission = permissions;
        AllowBorrowers = permissions.HasFlag(MoneylenderEntities3.UserPermissions.Borrowers);
        AllowLenders = permissions.HasFlag(MoneylenderEntities3.UserPermissions.Lenders);
        AllowLoanSettings = permissions.HasFlag(MoneylenderEntities3.UserPermissions.LoanSettings);
        AllowLoans = permissions.HasFlag(MoneylenderEntities3.UserPermissions.Loans);
        AllowCloseLoans = permissions.HasFlag(MoneylenderEntities3.UserPermissions.CloseLoans);
        AllowImport = permissions.HasFlag(MoneylenderEntities3.UserPermissions.Import);
        AllowViewLoans = permissions.HasFlag(MoneylenderEntities3.UserPermissions.Loans);
        AllowBulk = permissions.HasFlag(MoneylenderEntities3.UserPermissions.LoanSettings);
    }

    public MoneylenderEntities3.UserPermissions CurrentPermission {
        get { return currentPermission; }
        set { NotifyPropertyChanged(() => CurrentPermission, ref currentPermission, value); }
    }

    public bool AllowBorrowers {
        get { return allowBorrowers; }
        set {
            NotifyPropertyChanged(() => AllowBorrowers, ref allowBorrowers, value);
            // Recomputed from both flags after either one changes, so the combined flag is false
            // only when borrowers and lenders are both denied.
            AllowBorrowersOrLenders = AllowBorrowers || AllowLenders;
        }
    }

    public bool AllowLenders {
        get { return allowLenders; }
        set {
            NotifyPropertyChanged(() => AllowLenders, ref allowLenders, value);
            AllowBorrowersOrLenders = AllowBorrowers || AllowLenders;
        }
    }

    public bool AllowBorrowersOrLenders {
        get { return allowBorrowersOrLenders; }
        set { NotifyPropertyChanged(() => AllowBorrowersOrLenders, ref allowBorrowersOrLenders, value); }
    }

    public bool AllowLoanSettings {
        get { return allowLoanSettings; }
        set { NotifyPropertyChanged(() => AllowLoanSettings, ref allowLoanSettings, value); }
    }

    public bool AllowLoans {
        get { return allowLoans; }
        set { NotifyPropertyChanged(() => AllowLoans, ref allowLoans, value); }
    }

    public bool AllowCloseLoans {
        get { return allowCloseLoans; }
        set { NotifyPropertyChanged(() => AllowCloseLoans, ref allowCloseLoans, value); }
    }

    public bool AllowImport {
        get { return allowImport; }
        set { NotifyPropertyChanged(() => AllowImport, ref allowImport, value); }
    }

    public bool AllowViewLoans {
        get { return allowViewLoans; }
        set { NotifyPropertyChanged(() => AllowViewLoans, ref allowViewLoans, value); }
    }

    public bool AllowBulk {
        get { return allowBulk; }
        set { NotifyPropertyChanged(() => AllowBulk, ref allowBulk, value); }
    }

    internal BackupScheduler BackupNotifier {
        get { return backupNotifier; }
        set { NotifyPropertyChanged(() => BackupNotifier, ref backupNotifier, value); }
    }

    /// <summary>
    /// Copies the license result into static state in both projects, so code without access to this
    /// view model can enforce demo limits.
    /// </summary>
    private void ApplyLicenseState() {
        MoneylenderInterface.Common.IsLicensed = isLicensed;
        MoneylenderEntities3.Common.Limits.SetDemoMode(!isLicensed);
    }

    private void OnBackupSettingsRequested(object sender, EventArgs e) {
        ShowSettings(true);
    }

    /// <summary>
    /// Reports back through the event args rather than a return value. With no file portfolio, the
    /// result is success and the portfolio is not inactive. An unmodified portfolio counts as
    /// success and is marked inactive. A missing or empty backup folder counts as failure.
    /// </summary>
    private void OnBackupRequested(object sender, BackupScheduler.BackupEventArgs e) {
        if (!IsFilePortfolioConnected) {
            e.BackupMessage = "No portfolio open.";
            e.BackupSuccessful = true;
            e.PortfolioInactive = false;
            return;
        }
        // The cast relies on IsFilePortfolioConnected being true only while data holds a
        // FilePortfolio.
        FilePortfolio filePortfolio = data as FilePortfolio;
        if (!filePortfolio.IsModified()) {
            e.PortfolioInactive = true;
            e.BackupSuccessful = true;
            e.BackupMessage = "Backup skipped because portfolio was unmodified.";
            return;
        }
        if (string.IsNullOrEmpty(MoneylenderInterface.Common.Settings.BackupFolder) || !Directory.Exists(MoneylenderInterface.Common.Settings.BackupFolder)) {
            e.BackupSuccessful = false;
            e.PortfolioInactive = false;
            e.BackupMessage = "Backup folder inaccessible.";
            return;
        }
        // TrimEnd removes a trailing backslash so the path has exactly one separator. "Loans.mlp3"
        // becomes "Loans-" plus a 14-digit timestamp plus ".mlp3". The fixed width lets the
        // pattern below match with exactly 14 '?' wildcards.
        string backupPath = MoneylenderInterface.Common.Settings.BackupFolder.TrimEnd(new char[] { '\\' }) + "\\" + filePortfolio.GetFileName().Replace(".mlp3", "-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".mlp3");
        e.BackupSuccessful = filePortfolio.BackupTo(backupPath);
        // The modified flag is cleared only after a successful copy. The next scheduled run then
        // takes the unmodified branch until the portfolio changes again.
        if (e.BackupSuccessful) {
            filePortfolio.SetModified(false);
        }
        // Pruning runs even when the copy just failed. It keeps BackupCount files and deletes the
        // first Length − BackupCount entries in GetFiles order. For example, with 7 files and a
        // count of 5, i=5 deletes index 1 and i=6 deletes index 0. A file that cannot be deleted
        // is skipped.
        string[] backups = Directory.GetFiles(MoneylenderInterface.Common.Settings.BackupFolder, filePortfolio.GetFileName().Replace(".mlp3", "-??????????????.mlp3"));
        if (backups.Length > MoneylenderInterface.Common.Settings.BackupCount) {
            for (int i = MoneylenderInterface.Common.Settings.BackupCount; i < backups.Length; i++) {
                try {
                    System.IO.File.Delete(backups[backups.Length - i - 1]);
                } catch {
                }
            }
        }
        // This text is set once pruning finishes, whatever BackupSuccessful holds, so success has
        // to be read from the flag.
        e.BackupMessage = "Backup completed.";
    }

    /// <summary>
    /// The command is created on the first get and reused afterward, so every binding shares one
    /// RelayCommand.
    /// </summary>
    public RelayCommand FileMenuChoice {
        get {
            if (fileMenuChoiceCommand == null) {
                fileMenuChoiceCommand = new RelayCommand(OnFileMenuChoice);
            }
            return fileMenuChoiceCommand;
        }
    }

    /// <summary>
    /// The command parameter must be a string, because any other type makes the cast throw. Strings
    /// not listed here do nothing.
    /// </summary>
    private void OnFileMenuChoice(object parameter) {
        string choice = (string)parameter;
        switch (choice) {
            case "FileNewPortfolio":
                NewPortfolio();
                break;
            case "FileOpenPortfolio":
                OpenPortfolio();
                break;
            case "FileOpenNetworkPortfolio":
                OpenNetworkPortfolio(null, -1);
                break;
            case "FileBackupPortfolio":
                BackupPortfolio();
                break;
            case "FileClosePortfolio":
                ClosePortfolio();
                break;
            case "FileImportMLP2":
                ImportMoneylender2(null);
                break;
            case "FileImportPayments":
                ImportPayments();
                break;
            case "FileImportBorrowers":
                ImportBorrowers();
                break;
            case "FileImportLoans":
                ImportLoans();
                break;
            case "FileMoneylenderSettings":
                ShowSettings(false);
                break;
            case "FileExit": {
                // Copying the delegate to a local first means a handler removed after the null
                // check cannot cause a null call.
                EventHandler handler = exitRequested;
                if (handler != null) {
                    handler(this, EventArgs.Empty);
                }
                break;
            }
            case "FileUpdateMoneylender":
                UpdateMoneylender();
                break;
            case "FileExportDatabase":
                ExportDatabase();
                break;
        }
    }

    /// <summary>
    /// Assigning the same instance does nothing. Any other assignment, including null, closes the
    /// old portfolio first, so one connection is never left open behind another. The setter raises
    /// no change notification; connection state is published separately through
    /// IsPortfolioConnected and IsFilePortfolioConnected.
    /// </summary>
    public MoneylenderEntities3.IPortfolioAccess data {
        get { return portfolio; }
        set {
            if (portfolio == value) {
                return;
            }
            if (portfolio != null) {
                portfolio.Close();
                portfolio = null;
            }
            portfolio = value;
        }
    }

    public bool IsPortfolioConnected {
        get { return isPortfolioConnected; }
        set { NotifyPropertyChanged(() => IsPortfolioConnected, ref isPortfolioConnected, value); }
    }

    /// <summary>
    /// The backup handler checks this flag before it treats data as a FilePortfolio.
    /// </summary>
    public bool IsFilePortfolioConnected {
        get { return isFilePortfolioConnected; }
        set { NotifyPropertyChanged(() => IsFilePortfolioConnected, ref isFilePortfolioConnected, value); }
    }

    /// <summary>
    /// Defaults to true, so the open commands are available until something clears this flag.
    /// </summary>
    public bool CanOpenPortfolio {
        get { return canOpenPortfolio; }
        set { NotifyPropertyChanged(() => CanOpenPortfolio, ref canOpenPortfolio, value); }
    }
}
