using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

[assembly: InternalsVisibleTo("Moneylender.Tests")]

namespace MoneylenderInterface
{
    /// <summary>
    /// Members of the main view model that its parts call and no other file holds: the start's
    /// steps, the state of the open portfolio and of the File menu, and the portfolio's upkeep.
    /// </summary>
    public partial class MainVM
    {
        private double listFontSize = 12;
        private bool isPortfolioOpening;
        private bool canOpenNetwork;
        private bool electronicPaymentEnabled;
        private bool upgradeInProgress;
        private string openFilePath;
        private string downloadPath;
        private Thread openFileThread;
        private Thread upgradeFileThread;
        private long totalDownloadBytes;
        private long downloadedBytes;
        private List<FrameworkElement> columnsMenu;
        private LoanRefreshScheduler refresher;

        // File ▸ Import (MainWindow.Imports.cs).
        partial void ImportFromMLP2Wizard(string importMLP2FileName = null);
        partial void ImportBorrowersFromExcel();
        partial void ImportPaymentsFromExcel();
        partial void ImportLoansFromExcel();
        partial void UpgradeMLP2File(string mlp2FilePath);

        public double ListFontSize { get => listFontSize; set => Set(() => ListFontSize, ref listFontSize, value); }

        public bool IsPortfolioOpening { get => isPortfolioOpening; set => Set(() => IsPortfolioOpening, ref isPortfolioOpening, value); }

        /// <summary>
        /// Only a portfolio file on this computer can be shared on the network.
        /// </summary>
        public bool CanOpenNetwork { get => canOpenNetwork; set => Set(() => CanOpenNetwork, ref canOpenNetwork, value); }

        public bool ElectronicPaymentEnabled { get => electronicPaymentEnabled; set => Set(() => ElectronicPaymentEnabled, ref electronicPaymentEnabled, value); }

        public bool UpgradeInProgress { get => upgradeInProgress; set => Set(() => UpgradeInProgress, ref upgradeInProgress, value); }

        /// <summary>
        /// File ▸ Loan List Columns: every column the portfolio offers, ticked when the list shows it.
        /// </summary>
        public List<FrameworkElement> ColumnsMenu { get => columnsMenu; set => Set(() => ColumnsMenu, ref columnsMenu, value); }

        private void InitializeCommands()
        {
            _loanMenuChoice = new LikeMVVM(choice => loanCommandAction(choice));
        }

        /// <summary>
        /// An unlicensed start opens a new, empty demo portfolio once the main window is up.
        /// </summary>
        private void OpenNewDemoPortfolio()
        {
            string demoPath = Path.Combine(Path.GetTempPath(), "Moneylender Demo.mlp3");
            if (File.Exists(demoPath))
                File.Delete(demoPath);
            CommonTasks.New.Create(new CommonOpenOptions(), demoPath);
            SynchronizationContext.Current?.Post(state => OpenFilePortfolio(demoPath), null);
        }

        /// <summary>
        /// File ▸ Purchase / Activate: the licence's activation dialogs; an activated licence lifts the
        /// demo limits at once.
        /// </summary>
        private void PurchaseActivate()
        {
            var licenseManager = new Evlatia.LicenseManager("Moneylender Professional\\config300.dat", Common.ProductCode, true);
            _isLicensed = licenseManager.DoLicenseCheck();
            InitializeMoneylenderData();
        }

        /// <summary>
        /// File ▸ Close: the portfolio is closed and the window shows none.
        /// </summary>
        private void ClosePortfolio()
        {
            refresher?.Stop();
            _networkListener?.Stop();
            data = null;
            SetData();
            Refresh();
        }

        private void NewPortfolioWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsPortfolioOpening = false;
            if (e.Error != null)
            {
                Common.ReportError("The new portfolio could not be created: " + e.Error.Message);
                return;
            }
            OpenFilePortfolio(Common.Settings.LastPortfolio);
        }

        private void OpenFilePortfolioMonitor()
        {
            _isReindexing = true;
            mainView.Dispatcher.Invoke(new Action(() => _reindexProgressDialog?.Show()));
        }

        private void OpenFilePortfolioProgress(long current, long total, string message)
        {
            _statusMessage = message;
            _progressValue = total == 0 ? 0 : current * 100 / total;
        }

        private void OpenPortfolioSaving()
        {
            _isReindexing = false;
            mainView.Dispatcher.Invoke(new Action(() => _reindexProgressDialog?.Hide()));
        }

        private void OpenPortfolioFileSavingAfterUpgrade()
        {
            SetData();
        }

        /// <summary>
        /// The portfolio's settings changed (here or, for a network portfolio, on the host): they
        /// become the current ones and the list is drawn again.
        /// </summary>
        private void Server_SettingsChanged(object sender, PortfolioSettings settings)
        {
            mainView.Dispatcher.Invoke(new Action(() =>
            {
                Common.currentSettings = settings;
                Refresh();
            }));
        }

        /// <summary>
        /// Brings the portfolio's loans up to date in the background (each loan's amount due, or its
        /// calculation up to the horizon), once a day while it stays open.
        /// </summary>
        private void RefreshPortfolio()
        {
            refresher?.Stop();
            refresher = new LoanRefreshScheduler(data);
            refresher.Start();
        }

        /// <summary>
        /// Shares the open portfolio with other Moneylender instances on the network; its API (when
        /// enabled) sends statements with the user's e-mail settings and logs each day's requests
        /// into "Access Logs" in the default folder.
        /// </summary>
        internal void OpenNetwork()
        {
            _networkListener?.Stop();
            _networkListener = new NetworkListener(data);
            _networkListener.Start(Common.Settings.EmailSettings, Path.Combine(Common.Settings.DefaultFolder, "Access Logs"));
        }

        private void SavePortfolioSettings()
        {
            if (data != null)
                data.PortfolioSettings = Common.currentSettings;
        }

        private void PopulateStatusArea()
        {
            Refresh();
        }

        private void UpdateItemChangedDate()
        {
            _lastUpdateTicks = DateTime.Now.Ticks;
        }

        /// <summary>
        /// The portfolio computes the account number, the list's first column, and the columns the
        /// menu offers are those of the portfolio.
        /// </summary>
        private void PopulateColumnsMenu()
        {
            var settings = data?.PortfolioSettings ?? Common.currentSettings;
            settings.FlagColumn("LoanAccountNumber");
            var items = new List<FrameworkElement>();
            foreach (ColumnDefinition column in settings.Columns)
            {
                string name = column.ColumnName;
                if (name == "LoanAccountNumber")
                    continue;
                items.Add(new MenuItem
                {
                    Header = name,
                    IsCheckable = true,
                    IsChecked = Common.Settings.Columns.Contains(name),
                    Command = new RelayCommand(choice => ToggleColumn(name))
                });
            }
            ColumnsMenu = items;
        }

        /// <summary>
        /// Shows the column at the end of the list, or hides it.
        /// </summary>
        private void ToggleColumn(string name)
        {
            var columns = Common.Settings.Columns.ToList();
            if (!columns.Remove(name))
            {
                columns.Add(name);
                Common.currentSettings.FlagColumn(name);
            }
            Common.Settings.Columns = columns.ToArray();
            Common.Settings.Save();
            mainView.ListColumns.LoadHeader();
            if (data == null)
                return;
            data.ResetDisplayLoans();
            SavePortfolioSettings();
            Refresh();
        }

        /// <summary>
        /// A portfolio file joins the program's recent documents in the task bar.
        /// </summary>
        private void PopulateRecentDocumentsMenu()
        {
            if (data is FilePortfolio file)
                JumpList.AddToRecentCategory(file.GetFileName());
        }

        /// <summary>
        /// Builds the menus whose items come from the open portfolio.
        /// </summary>
        private void PopulateFileMenu()
        {
            getCustomLoanOptions();
            BuildReportsMenu();
            BuildTemplateMenuItems();
        }

        /// <summary>
        /// Works through every loan, recalculating it (BackgroundRunnerDialog reports the progress).
        /// </summary>
        private void RunRecalculate(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            var loans = data.Read<Loan>();
            for (int i = 0; i < loans.Length; i++)
            {
                data.calculateLoan(loans[i].LoanID);
                worker.ReportProgress((i + 1) * 100 / loans.Length);
            }
        }

        /// <summary>
        /// When the loan that took the last account number is gone, the number is given out again.
        /// </summary>
        private void EraseMissingPreviousLoanNumber()
        {
            var settings = data.PortfolioSettings;
            if (settings.NextAccountNumber <= 1)
                return;
            string previous = (settings.NextAccountNumber - 1).ToString(settings.AccountNumberFormat);
            if (data.FirstOrDefault<Loan>(loan => loan.AccountNumber == previous) != null)
                return;
            settings.NextAccountNumber--;
            data.PortfolioSettings = settings;
        }

        /// <summary>
        /// The installer has been downloaded: it is started and Moneylender ends so it can be
        /// replaced; a failed download sends the user to the download page.
        /// </summary>
        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            UpgradeInProgress = false;
            if (e.Cancelled || e.Error != null)
            {
                Common.BrowseTo(AlternateUpdateDownloadURL);
                return;
            }
            Process.Start(downloadPath);
            ExitApp?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// How a portfolio file is made: the password it gets.
    /// </summary>
    public class CommonOpenOptions
    {
        public string Password { get; set; } = FilePortfolio.DefaultNewDatabasePassword;
    }

    public static class CommonTasks
    {
        public static class New
        {
            /// <summary>
            /// Makes the new portfolio file and records it as the portfolio to open.
            /// </summary>
            public static void Complete(CommonOpenOptions options, string fileName)
            {
                Create(options, fileName);
                Common.Settings.LastPortfolio = fileName;
                Common.Settings.Save();
            }

            /// <summary>
            /// Makes an empty portfolio file with the options' password.
            /// </summary>
            public static void Create(CommonOpenOptions options, string fileName)
            {
                var portfolio = new FilePortfolio();
                if (!portfolio.Open(fileName) || !portfolio.OpenActualFileWithPassword(options.Password))
                    throw new IOException("Unable to create " + fileName);
                portfolio.Close();
            }
        }
    }
}

namespace MoneylenderInterface
{
    /// <summary>
    /// Where an import that the main view model runs stands.
    /// </summary>
    public enum ImportState
    {
        NotStarted,
        Running,
        Finished
    }
}
