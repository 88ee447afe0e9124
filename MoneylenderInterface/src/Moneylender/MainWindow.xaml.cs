/*
 * Connects the main window's view-model to a loan portfolio, whether it is a new file, an existing
 * file or a network host, and then sets up the window for whatever is open. File opening runs on
 * its own STA thread. It tries the default password first and then asks the user for one until a
 * password works or the user cancels. Network connection first tests the host, then loops on a
 * login dialog. Both the file and network paths store the result in the shared data field and end
 * in SetData, which rebuilds the list, menus, settings and controls. The rest covers backups, CSV
 * export, settings changes and downloading an installer with progress reporting.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface;
using MoneylenderInterface.Controls;
using MoneylenderInterface.Networking;
using MoneylenderInterface.Views;
using MoneylenderInterface.Views.File;
using MineDex;
using Common = MoneylenderInterface.Common;

namespace MoneylenderInterface
{
    public partial class MainVM
    {
        /// <summary>
        /// Rebuilds the window from the data field. When data is null it resets to a no-portfolio
        /// state and returns early. Otherwise it merges the application's column choices into the
        /// portfolio settings, refreshes or checks the file, saves the settings and runs the
        /// one-off legacy checks. The file-open thread reaches it through the UI dispatcher.
        /// </summary>
        private void SetData()
        {
            IsPortfolioConnected = data != null;

            // For a network portfolio the as cast gives null, so the overdue-backup prompt only
            // applies to file portfolios, and it runs before the list is rebuilt.
            PromptForOverdueBackup(data as FilePortfolio);

            // The list view-model and the menus are rebuilt before the null check, so they are
            // also reset when nothing is open.
            ListVM = new LoanVMList(data);
            PopulateColumnsMenu();
            PopulateRecentDocumentsMenu();
            PopulateFileMenu();

            if (data == null)
            {
                mainView.Title = Program;
                IsFilePortfolioConnected = false;
                CanOpenNetwork = false;
                // With nothing open, a fresh MoneylenderPortfolio stands in as the current
                // settings, so code that reads Common.currentSettings still gets an object.
                Common.currentSettings = new MoneylenderPortfolio();
                // Passes the bitwise complement of None instead of any portfolio's own permission
                // set.
                SetControls(~UserPermissions.None);
                DetailsVM = new LoanDetailsPanelVM();
                updateLoanSelection();

                ElectronicPaymentEnabled = false;

                return;
            }

            data.SettingsChanged += Server_SettingsChanged;

            data.PortfolioSettings.ShowPromissoryNote = true;
            // Every column name in the application settings is flagged on the portfolio settings
            // before those settings become current, so LoadHeader sees the merged set.
            foreach (string columnName in Common.Settings.Columns)
                data.PortfolioSettings.FlagColumn(columnName);
            Common.currentSettings = data.PortfolioSettings;

            // The header, brushes and display loans are reset only after currentSettings is
            // swapped, so they read the new portfolio's values.
            mainView.ListColumns.LoadHeader();
            LoanListItem.ResetStandardBrushes();
            data.ResetDisplayLoans();

            ElectronicPaymentEnabled = data.PortfolioSettings.EnableAutoPay;

            if (mainView != null && mainView.noteViewer != null)
                mainView.noteViewer.UpdateImageList();

            IsFilePortfolioConnected = data.PortfolioType == PortfolioTypes.File;
            CanOpenNetwork = data.PortfolioType == PortfolioTypes.File;

            mainView.Title = $"{Program} - {data}";

            SetControls(data.CurrentPermissions);

            UpdateItemChangedDate();

            // A file portfolio is refreshed unless refreshing is disabled, in which case only
            // CheckFileStructure runs. A network portfolio does neither.
            if (IsFilePortfolioConnected && !Common.Settings.DisableRefreshing)
                RefreshPortfolio();
            else if (IsFilePortfolioConnected)
                ((FilePortfolio)data).CheckFileStructure();

            SavePortfolioSettings();

            // Auto-opening the network applies only to file portfolios and happens after the
            // settings are saved.
            if (IsFilePortfolioConnected && data.PortfolioSettings.AutoOpenNetwork)
                OpenNetwork();

            BackupNotifier.PortfolioSettingsChanged(data);
            // This runs every time a portfolio is set, but it returns at once unless the file was
            // last saved by a version older than 3.0.214.
            ApplyLegacyCalcFixes();
            EraseMissingPreviousLoanNumber();
        }
        private void ApplyLegacyCalcFixes()
        {
            if (data.PortfolioSettings.ApplicationVersion >= new Version(3, 0, 214) || data.PortfolioType != PortfolioTypes.File)
                return;

            // Recalculates without asking when fewer than 100 loans have a non-empty ParentLoanID.
            // For example, 40 such loans trigger a silent recalculation, while 250 bring up a
            // question. Declining shows instructions for recalculating by hand instead.
            bool doRecalc = data.Matches<MoneylenderEntities3.Records.Loan>(ll => ll.ParentLoanID != Guid.Empty).Length < 100;
            if (!doRecalc)
            {
                doRecalc = Common.QueryUser("Recalculate balances to apply important fixes to balance calculations?  You can work while this runs.", "Apply Calculation Fixes");
                if (!doRecalc)
                    Common.ReportError("An issue introduced in version 3.0.212 cause a problem with balance calculations.  If you used version 212 or 213, you'll need to select all loans and click Recalculate to correct your balances.  If you didn't use version 212 or 213, you can skip this process.");
            }

            if (doRecalc)
                new BackgroundRunnerDialog(mainView, RunRecalculate);
        }
        private void NewPortfolio()
        {
            var dlg = GetSaveFileDialog("New Portfolio");
            dlg.OverwritePrompt = true;
            System.Windows.Forms.DialogResult result;
            try
            {
                // If the first ShowDialog throws, InitialDirectory is cleared and the dialog is
                // shown once more. An exception on that second attempt propagates.
                result = dlg.ShowDialog();
            }
            catch
            {
                dlg.InitialDirectory = null;
                result = dlg.ShowDialog();
            }

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // OverwritePrompt lets the user confirm replacing a file, but an existing path is
                // then refused outright, so a new portfolio never replaces a file on disk.
                if (System.IO.File.Exists(dlg.FileName))
                {
                    Common.ReportError("If you really want to delete this portfolio and start over, you can delete the file in File Explorer and then create a new file.");
                    return;
                }

                // The portfolio is created on a BackgroundWorker off the UI thread, and
                // NewPortfolioWorker_RunWorkerCompleted handles the outcome.
                IsPortfolioOpening = true;
                var worker = new BackgroundWorker();
                worker.DoWork += delegate { CommonTasks.New.Complete(new CommonOpenOptions(), dlg.FileName); };
                worker.RunWorkerCompleted += NewPortfolioWorker_RunWorkerCompleted;

                worker.RunWorkerAsync();
                
            }
        }
        private void OpenPortfolio()
        {
            var openPortfolioDlg = GetOpenFileDialog("Open Portfolio");
            if (openPortfolioDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // EndsWith here is case-sensitive and compares the whole suffix. "book.mlp" goes
                // to UpgradeMLP2File, while "book.mlp3" and "BOOK.MLP" are opened directly.
                if (openPortfolioDlg.FileName.EndsWith(".mlp"))
                    UpgradeMLP2File(openPortfolioDlg.FileName);
                else
                    OpenFilePortfolio(openPortfolioDlg.FileName);
            }
        }
        /// <summary>
        /// Prefills the dialog with a host and port when given; a port of zero or less keeps the
        /// view-model's default. BeginConnectToNetwork calls back here after a failed test so the
        /// user can correct their entries.
        /// </summary>
        private void ConnectToNetwork(string hostName = null, int portNumber = -1)
        {
            var netsource = new NetworkPortfolioVM();
            if (!string.IsNullOrEmpty(hostName))
                netsource.HostName = hostName;
            if (portNumber > 0)
                netsource.PortNumber = portNumber;

            var dlg = new NetworkPortfolioDialog() { DataContext = netsource, Owner = mainView, };
            bool? remotePortfolio = dlg.ShowDialog();
            if (remotePortfolio == true)
            {
                BeginConnectToNetwork(netsource.HostName, netsource.PortNumber);
            }
        }
        private void HandleConnectionProblem(string problem)
        {
            Common.ReportError($"Communication error: {problem}  Double check that any data being submitted was properly saved.  If you experience further errors, restart Moneylender to reset your connection.");
        }
        private void BeginConnectToNetwork(string hostName, int portNumber)
        {
            // An empty host name, such as one left blank in the dialog, ends the attempt with no
            // message.
            if (string.IsNullOrEmpty(hostName))
                return;

            var checkHost = new NetworkPortfolioClient();
            // On a failed test, the test client is closed and the connect dialog reopens with the
            // same host and port. The two methods recurse until the test passes or the user
            // cancels.
            if (!checkHost.TestConnection(hostName, portNumber))
            {
                if (checkHost.ConnectionState == PortfolioConnectionStates.VersionMismatch)
                {
                    Common.ReportError($"The host is running a different version of Moneylender.  You have version {MoneylenderEntities3.Common.ApplicationVersion} and the host is using version { checkHost.HostVersion }. Both computers must be running the same version of Moneylender to share data over the network.");
                    checkHost.Close();
                    ConnectToNetwork(hostName, portNumber);
                    return;
                }

                Common.ReportError("Unable to detect a valid Moneylender Portfolio at the specified location.  Check the host and port and try again.");
                checkHost.Close();
                ConnectToNetwork(hostName, portNumber);
                return;
            }

            // The same LoginVM is reused across attempts, so the entered values stay in the
            // dialog. Cancelling ends the loop and closes the client. A successful login keeps the
            // client open as data and returns.
            bool retry = true;
            var netsource = new LoginVM();
            while (retry)
            {
                var dlg = new LoginDialog() { DataContext = netsource, Owner = mainView, };
                bool? retryLogin = dlg.ShowDialog();
                retry = retryLogin == true;
                if (retry)
                {
                    Guid sessionID;
                    if (checkHost.TryToLogIn(netsource.LoginID, netsource.Password, out sessionID))
                    {
                        data = checkHost;

                        checkHost.ConfirmClientSession(sessionID);
                        checkHost.HandleCommunicationError(HandleConnectionProblem);

                        // The "#net#" prefix tells a network entry apart from a file path in
                        // LastPortfolio; it is followed by the portfolio's string form.
                        Common.Settings.LastPortfolio = "#net#" + data;
                        Common.Settings.Save();

                        SetData();
                        return;
                    }
                    else
                        Common.ReportError("Unrecognized Login ID / Password combination.  Please try again.");
                }
            }
            checkHost.Close();
        }

        /// <summary>
        /// A path that does not exist returns silently. Opening runs on a new thread set to STA,
        /// because WPF windows such as the password dialog need an STA thread.
        /// </summary>
        public void OpenFilePortfolio(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
                return;

            IsPortfolioOpening = true;

            openFileThread = new Thread(OpenPortfolioFile);
            openFileThread.SetApartmentState(ApartmentState.STA);
            openFileThread.Start(fileName);
        }

        /// <summary>
        /// Runs on openFileThread. Every failure path sets data back to null and clears
        /// IsPortfolioOpening. Success hands off to SetData through Dispatcher.Invoke, which blocks
        /// this thread until SetData finishes.
        /// </summary>
        private void OpenPortfolioFile(object fileNameObj)
        {
            var fileName = fileNameObj as string;
            var ptf = new FilePortfolio();

            openFilePath = fileName;
            data = ptf;


            // The callbacks are registered before Open is called, so they are in place for the
            // open itself.
            ptf.BeginOpening(OpenFilePortfolioMonitor);
            ptf.UpdateProgress(OpenFilePortfolioProgress);
            ptf.InPortfolioSaving(OpenPortfolioSaving);

            if (!OpenPortfolioFileByPath(ptf, fileName))
            {
                data = null;
                IsPortfolioOpening = false;
                return;
            }


            if (ptf.CheckForPendingRequests())
            {
                // Declining closes the file and abandons the open; accepting clears the pending
                // requests and continues.
                if (!Common.QueryUser("This file was closed while in the middle of the compression process.  Some of the data has been lost.  Moneylender creates a backup automatically prior to compressing the file.  It is recommended that you use the backup file instead.  Continue to use this portfolio anyway?", "Open Corrupt Portfolio?"))
                {
                    data = null;
                    IsPortfolioOpening = false;
                    ptf.Close();
                    return;
                }

                ptf.ClearPendingRequests();
            }

            // The path is recorded as the last portfolio only after the open and the
            // pending-request check have passed.
            Common.Settings.LastPortfolio = fileName;
            Common.Settings.Save();

            if (ptf.IsUpgradeNecessary())
            {
                if (Common.QueryUser("This portfolio uses an older file format.  Would you like to upgrade to the new file format now?  Some features may not work properly until the upgrade is performed.", "Upgrade Portfolio"))
                {
                    // The backup name is made by replacing ".mlp3", so "book.mlp3" becomes
                    // "book_pre_upgrade.mlp3". Opening and the connection flags are turned off
                    // while the upgrade thread runs.
                    ptf.CreateBackup(fileName.Replace(".mlp3", "_pre_upgrade.mlp3"));
                    IsFilePortfolioConnected = false;
                    IsPortfolioConnected = false;
                    CanOpenPortfolio = false;
                    upgradeFileThread = new Thread(UpgradeFileThreadAction);
                    upgradeFileThread.SetApartmentState(ApartmentState.STA);
                    upgradeFileThread.Start();
                }
            }



            IsPortfolioOpening = false;
            mainView.Dispatcher.Invoke(new Action(SetData));
        }

        private bool OpenPortfolioFileByPath(FilePortfolio ptf, string filePath)
        {
            // Works in two stages: opening the path, then unlocking it with the default password.
            // Any state other than Open or PasswordRequired closes the file and fails without a
            // message.
            bool goodFile = ptf.Open(filePath);
            
            if (!goodFile)
            {
                Common.ReportError("Unable to open the file.  Check that it is not in use and that you have access to the file and try again.");
                return false;
            }

            goodFile = ptf.OpenActualFileWithPassword(FilePortfolio.DefaultPassword);
            if (ptf.ConnectionState != PortfolioConnectionStates.Open && ptf.ConnectionState != PortfolioConnectionStates.PasswordRequired)
            {
                ptf.Close();
                return false;
            }

            // A wrong password leaves the state at PasswordRequired, so the dialog is shown again.
            while (!goodFile && ptf.ConnectionState == PortfolioConnectionStates.PasswordRequired)
            {
                var passwordObj = new PasswordPanel();

                var dlg = new PasswordDialog() { Topmost = true, DataContext = passwordObj, };

                var passwordDlgResult = dlg.ShowDialog();
                // Only an explicit false result cancels; otherwise the password in the panel is
                // tried.
                if (passwordDlgResult == false)
                {
                    ptf.Close();
                    return false;
                }
                goodFile = ptf.OpenActualFileWithPassword(passwordObj.Password);
            }

            return goodFile;
        }

        private void PromptForOverdueBackup(FilePortfolio portfolio)
        {
            if (portfolio == null || portfolio.ConnectionState != PortfolioConnectionStates.Open)
                return;

            // The cast truncates the days: 89.9 becomes 89 and gives no prompt, while 90.2 becomes
            // 90 and asks.
            int daysSinceBackup = (int)DateTime.Now.Subtract(portfolio.PortfolioSettings.LastBackup).TotalDays;
            if (daysSinceBackup >= 90 && Common.QueryUser($"It has been {daysSinceBackup} days since this portfolio was last backed up.  Would you like to make a backup now?", "Backup Portfolio?"))
                BackupData();
        }

        /// <summary>
        /// Runs on upgradeFileThread. A null memory stream returns early. Otherwise the upgrade
        /// writes into the stream, opening is re-enabled, and OpenPortfolioFileSavingAfterUpgrade
        /// runs on the UI thread.
        /// </summary>
        private void UpgradeFileThreadAction()
        {
            var ptf = data as FilePortfolio;

            var outputStream = ptf.OpenMemoryStream(FilePortfolio.DefaultNewDatabasePassword);
            if (outputStream == null)
                return;

            ptf.TriggerFdaUpgrade(outputStream);

            CanOpenPortfolio = true;
            mainView.Dispatcher.Invoke(new Action(OpenPortfolioFileSavingAfterUpgrade));
        }


        private void ChangeServerSettings(bool launchSettingsWindow = false)
        {
            var dlg = new MoneylenderSettingsDialog();
            var dlgObj = new MoneylenderSettingsVM();
            dlg.DataContext = dlgObj;
            dlg.Owner = mainView;

            if (launchSettingsWindow)
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => dlg.LaunchSteamlinedSettings()));

            bool? settingsChanged = dlg.ShowDialog();
            if (settingsChanged == true)
            {
                // Application-wide changes and column flags are applied even when no portfolio is
                // open. The per-portfolio steps below run only when data is set.
                dlgObj.ApplyChanges();
                ListFontSize = Common.Settings.ListOfLoansFontSize;
                foreach (string columnName in Common.Settings.Columns)
                    Common.currentSettings.FlagColumn(columnName);
                mainView.ListColumns.LoadHeader();
                LoanListItem.ResetStandardBrushes();

                if (data == null)
                    return;
                data.ResetDisplayLoans();
                SavePortfolioSettings();
                PopulateStatusArea();
            }
        }
        

        private void BackupData()
        {
            // Only file portfolios can be backed up. An existing target needs a second
            // confirmation after the dialog's own overwrite prompt.
            if (data.PortfolioType != PortfolioTypes.File) return;

            var dlg = GetSaveFileDialog("Create a Backup File");
            dlg.OverwritePrompt = true;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (System.IO.File.Exists(dlg.FileName) && !Common.QueryUser("If you proceed, the existing file will be overwritten by a backup copy of the current portfolio.  Are you sure you want to replace the target file with a copy of the current file?", "Confirm Delete"))
                    return;

                if ((data as FilePortfolio).CreateBackup(dlg.FileName))
                    Common.ReportError("Backup created successfully.");
                else
                    Common.ReportError("There was a problem creating the backup file.  Please check that the target path is valid, that the current user has write permissions.  If a file exists to be overwritten, be sure that it is not in use by another program.");
            }
        }
        private void ExportData()
        {
            System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();
            if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                (data as FilePortfolio).ExportToCsv(folderDlg.SelectedPath);
                Common.ReportError("Portfolio exported to CSV files.");
            }
        }

        private void UpgradeSoftware()
        {
            if (!Common.QueryUser("Download the latest version of Moneylender 3 and start the installer?", "Update Software"))
                return;

            downloadPath = KnownFolders.GetPath(KnownFolder.Downloads) + "\\Moneylender3Setup.exe";
            try
            {
                // Any earlier installer at the Downloads path is deleted first. If the delete
                // throws, for example because the file is in use, the alternate download page is
                // opened in the browser instead.
                if (System.IO.File.Exists(downloadPath))
                    System.IO.File.Delete(downloadPath);
            }
            catch
            {
                Common.BrowseTo(AlternateUpdateDownloadURL);
                return;
            }

            WebClient client = new WebClient();
            client.DownloadFileCompleted += Client_DownloadFileCompleted;
            client.DownloadProgressChanged += Client_DownloadProgressChanged;
            // The download runs asynchronously; the flags below are set right after it starts, and
            // Client_DownloadFileCompleted handles the end.
            client.DownloadFileAsync(new Uri(UpdateDownloadURL), downloadPath);

            UpgradeInProgress = true;
            IsNewerVersionAvailable = false;
        }

        public long TotalDownloadBytes
        {
            get { return totalDownloadBytes; }
            // Set through SetProperty, which raises change notifications so bound progress
            // displays update.
            set { SetProperty<long>(() => TotalDownloadBytes, ref totalDownloadBytes, value); }
        }

        public long DownloadedBytes
        {
            get { return downloadedBytes; }
            set { SetProperty<long>(() => DownloadedBytes, ref downloadedBytes, value); }
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // WebClient reports TotalBytesToReceive as -1 when the server sends no length, so the
            // total can be -1 during the download.
            TotalDownloadBytes = e.TotalBytesToReceive;
            DownloadedBytes = e.BytesReceived;
        }
    }
}
