/*
 * Drives a window that manages automatic payments for one loan. It checks the borrower's contact
 * details, connects to the AutoPay server, and swaps the window's CurrentContent between pages: a
 * message, a contact warning, an enrolment prompt, the overview, and the payment, recurrence and
 * bank account forms. WindowInitialize is the central path, run by the constructor, by GoHome and,
 * through ReloadAccount, after enrolment or a borrower edit. It connects synchronously, then
 * either stops on a page or starts a BackgroundWorker that fetches the portfolio status and fills
 * Payments. Views send string parameters through the single DoSomething command, and
 * ExecuteCommand routes each one to a handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using AutoPayIntercom;
using MoneylenderEntities3.Records;
using Evlatia;
using Evlatia.Scheduling;
using MineDex;
using Moneylender2;
using MoneylenderInterface.Interop.AutoPay;
using MoneylenderInterface.ViewModels.Wizards;

namespace MoneylenderInterface.Interop.AutoPay
{
    /// <summary>
    /// Setters call the base class's RaiseAndSetIfChanged with a lambda naming the property;
    /// several setters also update dependent flags after storing the value.
    /// </summary>
    public class AutoPayWindowVM : NotifyPropertyChanged, IDisposable
    {
        #region Constructors

        /// <summary>
        /// The loan account being managed. It is null only when the parameterless constructor was
        /// used, which SaveReturnFee checks for.
        /// </summary>
        private Account mAccount;
        private Window mMainWindow;
        /// <summary>
        /// Owner window for the edit dialog and the borrower wizard opened from this view model.
        /// </summary>
        public Window mainView { get => mMainWindow; set => mMainWindow = value; }

        #region Backing variables

        private bool mConnecting;
        private bool mConnected;
        private bool mConnectionFailed;
        /// <summary>
        /// Payment list from the last portfolio status fetch. It is filled on the worker thread and
        /// copied into Payments when the worker completes; it is not the value behind the Activity
        /// property.
        /// </summary>
        private List<AutoPayPayment> mActivity;
        /// <summary>
        /// Connection to the AutoPay endpoint. ConnectToServer closes it and sets it to null
        /// whenever identification does not succeed.
        /// </summary>
        private Nyx.Network.NyxConnection mAPcon;
        /// <summary>
        /// Protocol service registered on the connection; every server call in this class goes
        /// through it, and it is not cleared when identification fails.
        /// </summary>
        private AutoPayProtocol mAPp;
        /// <summary>
        /// Result of the last IdentifyPortfolio call; WindowInitialize chooses its failure message
        /// from it.
        /// </summary>
        private IdentifyPortfolioResponses mIdentified;
        private string mConnectionError;
        private ObservableCollection<AutoPayPayment> mPayments;
        private bool mEnableAutoPay;
        private bool mNeedEnable;
        private bool mReadyToManage;
        private AutoPayPayment mSelectedPayment;
        private bool mCanModifyPayment;
        private double mReturnFee;
        private PortfolioActivity mPortfolioActivity;
        private bool mCanInvite;
        private bool mHasRecurrence;
        private AutoPayRecurrence mRecurrence;
        private List<string> mIdentifierOptions;
        private string mSelectedIdentifier;
        private string mAccountNumber;
        private string mLenderName;
        private string mTemporaryMessage;
        private object mCurrentContent;
        private bool mSignedAuthorization;
        private string mAccountHolder;
        private string mRoutingNumber;
        private string mBankAccountNumber;
        private bool mIsChecking;
        private bool mIsBusiness;
        private string mBankInfoErrors;
        /// <summary>
        /// Characters AddBankAccount accepts in an account number: digits, hyphen and space.
        /// </summary>
        private const string AllowedCharacters = "0123456789- ";
        private double mPaymentAmount;
        private DateTime mPaymentDate;
        private ScheduleTypes mRecurrenceSchedule;
        private List<AutoPayPaymentMethod> mPaymentMethods;
        private AutoPayPaymentMethod mSelectedPaymentMethod;
        private bool mRecurrenceCapped;

        #endregion

        /// <summary>
        /// Sets the same defaults as the other constructor but leaves mAccount null and runs no
        /// initialisation, so no page is shown and no connection is made.
        /// </summary>
        public AutoPayWindowVM()
        {
            mConnectionError = "";
            mPayments = new ObservableCollection<AutoPayPayment>();
            mPortfolioActivity = new PortfolioActivity
            {
                IsActive = false,
                LastInvite = DateTime.MinValue
            };
            mCanInvite = true;
            mTemporaryMessage = "Temporary message goes here to let the user know that Moneylender is requesting info from the AutoPayServer.";
        }

        /// <summary>
        /// Runs WindowInitialize directly, so the contact check and the server connection attempt
        /// both happen during construction, on the caller's thread.
        /// </summary>
        public AutoPayWindowVM(Account account, Window mainWindow)
        {
            mConnectionError = "";
            mPayments = new ObservableCollection<AutoPayPayment>();
            mPortfolioActivity = new PortfolioActivity
            {
                IsActive = false,
                LastInvite = DateTime.MinValue
            };
            mCanInvite = true;
            mTemporaryMessage = "Temporary message goes here to let the user know that Moneylender is requesting info from the AutoPayServer.";
            mainView = mainWindow;
            WindowInitialize(account);
        }

        /// <summary>
        /// Loads the loan's settings into the bound properties, connects and chooses the page to
        /// show. Each call connects again, replacing any connection from an earlier call.
        /// </summary>
        private void WindowInitialize(Account account)
        {
            mAccount = account;

            // Incomplete contact details stop here, before any field is loaded or the server is
            // contacted. CheckContactInfo has already shown the attention page.
            if (CheckContactInfo()) return;

            ReturnFee = account.Loan.AutoPaymentReturnFee;
            EnableAutoPay = account.Loan.AutoPaymentEnabled;
            AccountNumber = account.Loan.AccountNumber;
            LenderName = account.Lender.ToString();
            // Builds the identifier choices from up to four record fields, skipping empty ones.
            // Only a physical address equal to the mailing address is dropped as a duplicate. For
            // example, identification A, collateral B, mailing C and physical C give A, B, C.
            List<string> options = new List<string>();
            if (!string.IsNullOrEmpty(account.Loan.AutoPayIdentification))
                options.Add(account.Loan.AutoPayIdentification);
            if (!string.IsNullOrEmpty(account.Loan.Collateral))
                options.Add(account.Loan.Collateral);
            if (!string.IsNullOrEmpty(account.Borrower.MailingAddress))
                options.Add(account.Borrower.MailingAddress);
            if (!string.IsNullOrEmpty(account.Borrower.PhysicalAddress) &&
                account.Borrower.PhysicalAddress != account.Borrower.MailingAddress)
                options.Add(account.Borrower.PhysicalAddress);
            IdentifierOptions = options;
            // The stored identifier is selected even when it is empty.
            SelectedIdentifier = account.Loan.AutoPayIdentification;

            // A failed identification leaves the user on a message page. The default case also
            // covers a version mismatch and a caught exception, which leave their text in
            // mConnectionError.
            if (!ConnectToServer())
            {
                switch (mIdentified)
                {
                    case IdentifyPortfolioResponses.NotFound:
                        TemporaryMessage = "This portfolio is not registered with the AutoPay server.  Register this portfolio to your account from the main menu at Portfolio > AutoPay.";
                        break;
                    case IdentifyPortfolioResponses.BadToken:
                    case IdentifyPortfolioResponses.BadHash:
                        TemporaryMessage = "This portfolio's connection to your account does not match the server's records.  Re-connect the portfolio to your account from Portfolio > AutoPay.";
                        break;
                    default:
                        TemporaryMessage = "Unable to confirm this portfolio with the AutoPay Server.  Additional Information: " + mConnectionError;
                        break;
                }

                CurrentContent = new TemporaryMessage { DataContext = this };
                return;
            }
            // A connected portfolio whose loan is not enabled gets the enrolment page, whose
            // "enable" command runs EnrollLoan.
            if (!EnableAutoPay)
            {
                CurrentContent = new ReadyToEnroll { DataContext = this };
                return;
            }

            // Only reached when the server identified the portfolio and the loan is enabled.
            LoadAutoPay();
        }
        /// <summary>
        /// Builds a new Account from the database by loan ID so that records written by enrolment
        /// or the borrower wizard are read again, then repeats the whole initialisation with it.
        /// </summary>
        private void ReloadAccount()
        {
            WindowInitialize(
                new Account(mAccount.MoneylenderDatabase, mAccount.Loan.LoanID));
        }

        /// <summary>
        /// Enables AutoPay
        /// </summary>
        private void LoadAutoPay()
        {
            // Writes the enabled and needs-update flags to the loan only when it is not already
            // enabled.
            if (!mAccount.Loan.AutoPaymentEnabled)
            {
                mAccount.Loan.AutoPaymentEnabled = true;
                mAccount.Loan.AutoPaymentNeedUpdate = true;
                ((IDataConnector)mAccount.MoneylenderDatabase).Write(mAccount.Loan);
            }

            // The status fetch runs on a worker thread. The completion handler fills Payments and
            // shows the overview.
            BackgroundWorker connectWorker = new BackgroundWorker();
            connectWorker.DoWork += ConnectWorker_DoWork;
            connectWorker.RunWorkerCompleted += ConnectWorker_RunWorkerCompleted;
            connectWorker.RunWorkerAsync();
        }

        #endregion

        #region Public properties

        public bool Connecting
        {
            get => mConnecting;
            set => RaiseAndSetIfChanged(() => Connecting, ref mConnecting, value);
        }

        public bool Connected
        {
            get => mConnected;
            set
            {
                // Every set also clears Connecting and recomputes ReadyToManage, even when the
                // value does not change.
                RaiseAndSetIfChanged(() => Connected, ref mConnected, value);
                Connecting = false;
                UpdateReadyState();
            }
        }

        public bool ConnectionFailed
        {
            get => mConnectionFailed;
            set => RaiseAndSetIfChanged(() => ConnectionFailed, ref mConnectionFailed, value);
        }

        /// <summary>
        /// Runs on the worker thread. It reuses the connection made by WindowInitialize and
        /// connects again only if that failed. On failure it sets ConnectionFailed and leaves
        /// mActivity as it was; a null status also returns without changing any field.
        /// </summary>
        private void ReconnectToServer()
        {
            if (!Connected)
            {
                ConnectToServer();
            }

            if (!Connected)
            {
                ConnectionFailed = true;
                return;
            }

            AutoPayProtocol.PortfolioStatus portfolioStatus =
                mAPp.GetPortfolioStatus(mAccount.Loan.LoanID);
            if (portfolioStatus == null)
            {
                return;
            }
            Activity = portfolioStatus.BorrowerStatus;
            // The payment list goes into the field, not into Payments. The completion handler
            // copies it later.
            mActivity = portfolioStatus.Payments;
            Recurrence = portfolioStatus.Recurrence;
        }

        /// <summary>
        /// Returns true only when the portfolio is identified. It stores any failure text in
        /// mConnectionError and mirrors the outcome in Connected.
        /// </summary>
        private bool ConnectToServer()
        {
            bool ret = false;
            Connecting = true;
            try
            {
                // A connection still open from an earlier call is closed before a new one replaces
                // it.
                if (mAPcon != null && mAPcon.GetState() != System.Data.ConnectionState.Closed)
                {
                    mAPcon.Close();
                }

                mAPcon = new Nyx.Network.NyxConnection();
                mAPcon.Connect(AutoPayProtocol.AutoPayEndpoint);
                mAPp = new AutoPayProtocol();
                // The protocol is registered on the connection before IdentifyPortfolio sends the
                // portfolio ID and the stored AutoPay token.
                mAPcon.RegisterService(mAPp);
                mIdentified = mAPp.IdentifyPortfolio(
                    mAccount.MoneylenderDatabase.PortfolioID,
                    mAccount.MoneylenderDatabase.PortfolioSettings.AutoPayToken);

                // Any answer other than Identified closes the connection, so later server calls
                // cannot use it.
                if (mIdentified != IdentifyPortfolioResponses.Identified)
                {
                    mAPcon.Close();
                    mAPcon = null;
                }

                if (mIdentified == IdentifyPortfolioResponses.VersionMismatch)
                {
                    mConnectionError = "Your copy of Moneylender is outdated.  You need to update to the latest version to continue using AutoPay.  From Moneylender's main menu, click File > Update to Latest Version.";
                }

                // Only Identified counts as success. An exception skips this line and leaves ret
                // false.
                ret = (mIdentified == IdentifyPortfolioResponses.Identified);
            }
            catch (Exception e)
            {
                mConnectionError = e.Message;
            }

            // Connecting is cleared and Connected is set on every path, including after an
            // exception.
            Connecting = false;
            Connected = ret;
            return ret;
        }

        public ObservableCollection<AutoPayPayment> Payments
        {
            get => mPayments;
            set => mPayments = value;
        }

        public bool EnableAutoPay
        {
            get => mEnableAutoPay;
            set
            {
                RaiseAndSetIfChanged(() => EnableAutoPay, ref mEnableAutoPay, value);
                // NeedEnable always holds the opposite of EnableAutoPay, and its setter recomputes
                // ReadyToManage.
                NeedEnable = !EnableAutoPay;
            }
        }

        public bool NeedEnable
        {
            get => mNeedEnable;
            set
            {
                RaiseAndSetIfChanged(() => NeedEnable, ref mNeedEnable, value);
                UpdateReadyState();
            }
        }

        /// <summary>
        /// Managing requires both an enabled loan and an identified connection. For example,
        /// Connected true with NeedEnable true gives false.
        /// </summary>
        private void UpdateReadyState() => ReadyToManage = (!NeedEnable && Connected);

        public bool ReadyToManage
        {
            get => mReadyToManage;
            set => RaiseAndSetIfChanged(() => ReadyToManage, ref mReadyToManage, value);
        }

        public AutoPayPayment SelectedPayment
        {
            get => mSelectedPayment;
            set
            {
                RaiseAndSetIfChanged(() => SelectedPayment, ref mSelectedPayment, value);
                // Only payments not yet submitted or still pending can be modified; a null
                // selection also gives false.
                CanModifyPayment = (SelectedPayment != null) &&
                                   (SelectedPayment.Status == AutoPaymentStatus.NotSubmitted ||
                                    SelectedPayment.Status == AutoPaymentStatus.Pending);
            }
        }

        public bool CanModifyPayment
        {
            get => mCanModifyPayment;
            set => RaiseAndSetIfChanged(() => CanModifyPayment, ref mCanModifyPayment, value);
        }

        public double ReturnFee
        {
            get => mReturnFee;
            set => RaiseAndSetIfChanged(() => ReturnFee, ref mReturnFee, value);
        }

        public PortfolioActivity Activity
        {
            get => mPortfolioActivity;
            set => RaiseAndSetIfChanged(() => Activity, ref mPortfolioActivity, value);
        }

        public bool CanInvite
        {
            get => mCanInvite;
            set => RaiseAndSetIfChanged(() => CanInvite, ref mCanInvite, value);
        }
        
        public bool HasRecurrence
        {
            get => mHasRecurrence;
            set => RaiseAndSetIfChanged(() => HasRecurrence, ref mHasRecurrence, value);
        }

        public AutoPayRecurrence Recurrence
        {
            get => mRecurrence;
            set
            {
                RaiseAndSetIfChanged(() => Recurrence, ref mRecurrence, value);
                // HasRecurrence follows whether a recurrence object is present, so StopRecurrence
                // setting null turns it off.
                HasRecurrence = (Recurrence != null);
            }
        }

        public List<string> IdentifierOptions
        {
            get => mIdentifierOptions;
            set => RaiseAndSetIfChanged(() => IdentifierOptions, ref mIdentifierOptions, value);
        }

        public string SelectedIdentifier
        {
            get => mSelectedIdentifier;
            set => RaiseAndSetIfChanged(() => SelectedIdentifier, ref mSelectedIdentifier, value);
        }

        public string AccountNumber
        {
            get => mAccountNumber;
            set => RaiseAndSetIfChanged(() => AccountNumber, ref mAccountNumber, value);
        }

        public string LenderName
        {
            get => mLenderName;
            set => RaiseAndSetIfChanged(() => LenderName, ref mLenderName, value);
        }

        public string TemporaryMessage
        {
            get => mTemporaryMessage;
            set => RaiseAndSetIfChanged(() => TemporaryMessage, ref mTemporaryMessage, value);
        }

        public object CurrentContent
        {
            get => mCurrentContent;
            set => RaiseAndSetIfChanged(() => CurrentContent, ref mCurrentContent, value);
        }

        private RelayCommand mDoSomething;
        /// <summary>
        /// The command is created on first access, and that one instance is reused by every
        /// binding.
        /// </summary>
        public RelayCommand DoSomething
        {
            get
            {
                if (mDoSomething == null)
                {
                    mDoSomething = new RelayCommand(ExecuteCommand);
                }

                return mDoSomething;
            }
        }

        /// <summary>
        /// Views pass a string parameter. Each known string runs one handler, and an unknown or
        /// non-string parameter does nothing. Matching is case-sensitive.
        /// </summary>
        private void ExecuteCommand(object parameter)
        {
            switch (parameter)
            {
                case "AutoPayNew":
                    ShowAddPayment();
                    break;
                case "AutoPayEdit":
                    EditPayment();
                    break;
                case "AutoPayDelete":
                    DeletePayment();
                    break;
                case "savePayment":
                    SavePayment();
                    break;
                case "addRecur":
                    ShowAddRecurrence();
                    break;
                case "stopRecur":
                    StopRecurrence();
                    break;
                case "saveRecurrence":
                    SaveRecurrence();
                    break;
                case "invite":
                    InviteBorrower();
                    break;
                case "editBorrower":
                    EditBorrower();
                    break;
                case "enable":
                    EnrollLoan();
                    break;
                case "sendLoan":
                    ResendLoan();
                    break;
                case "sendBwr":
                    ResendBorrower();
                    break;
                case "sendLndr":
                    ResendLender();
                    break;
                case "newBankAccount":
                    ShowNewBankAccount();
                    break;
                case "copyBorrowerBank":
                    CopyBorrowerBank();
                    break;
                case "addBank":
                    AddBankAccount();
                    break;
                case "goHome":
                    GoHome();
                    break;
            }
        }

        /// <summary>
        /// Shows the overview at once, then reruns the full initialisation. That run may replace
        /// the page, for example with a message page, and when the loan is enabled it refetches the
        /// payments in the background.
        /// </summary>
        private void GoHome()
        {
            TemporaryMessage = "";
            CurrentContent = new Overview { DataContext = this };
            WindowInitialize(mAccount);
        }

        /// <summary>
        /// Lets the user edit a payment that is not yet submitted or still pending. The edit is
        /// sent as a new payment that replaces the old one.
        /// </summary>
        private void EditPayment()
        {
            if (!Connected)
                return;

            if (SelectedPayment == null)
                return;

            if (SelectedPayment.Status != AutoPaymentStatus.NotSubmitted &&
                SelectedPayment.Status != AutoPaymentStatus.Pending) return;

            // The new payment is drawn from the chosen source of funds, or the borrower's first.
            AutoPayPaymentMethod source = SelectedPaymentMethod ?? mAPp.GetPaymentMethods(mAccount.Borrower.BorrowerID).FirstOrDefault();
            // The replacement gets a new ID; only the amount and date are copied from the selected
            // payment.
            AddPaymentRequest request = new AddPaymentRequest
            {
                Amount = SelectedPayment.Amount,
                Date = SelectedPayment.Date,
                LoanID = mAccount.Loan.LoanID,
                AutoPaymentID = Guid.NewGuid(),
                FundsSourceID = source?.MethodID ?? Guid.Empty,
                PaymentAccountType = source?.AccountType ?? PaymentAccountType.BankAccount
            };
            // The dialog edits the request object directly, so its amount and date after OK are
            // what gets sent.
            EditAutoPayment editWindow = new EditAutoPayment
            {
                DataContext = request,
                Owner = mainView
            };
            bool? editResult = editWindow.ShowDialog();
            if (editResult == true)
            {
                // The old payment is deleted on the server first. The new one is added only if the
                // delete succeeded, and the list changes only if the add also succeeds.
                if (mAPp.DeletePayment(SelectedPayment.AutoPayID))
                {
                    if (mAPp.AddPayment(request).HasFlag(AddPaymentResponses.Success))
                    {
                        // The replacement keeps the old list position, so a payment third in the
                        // list stays third, now with the new ID and Pending status.
                        int index = Payments.IndexOf(SelectedPayment);
                        Payments.Remove(SelectedPayment);
                        Payments.Insert(index, new AutoPayPayment
                        {
                            Amount = request.Amount,
                            Date = request.Date,
                            AutoPayID = request.AutoPaymentID,
                            Status = AutoPaymentStatus.Pending
                        });
                    }
                }
            }
        }

        private void DeletePayment()
        {
            if (!Connected || SelectedPayment == null)
                return;
            // The local row is removed only when the server confirms the delete.
            if (mAPp.DeletePayment(SelectedPayment.AutoPayID))
            {
                Payments.Remove(SelectedPayment);
            }
        }

        private void StopRecurrence()
        {
            if (!Connected)
                return;
            // Clearing Recurrence also clears HasRecurrence, but only after the server confirms
            // the cancellation.
            if (mAPp.CancelRecurrence(mAccount.Loan.LoanID))
                Recurrence = null;
        }

        /// <summary>
        /// Saves only the return fee. It reads a fresh copy of the loan from the database and
        /// changes that copy, so other in-memory changes to mAccount.Loan are not written here.
        /// </summary>
        public void SaveReturnFee()
        {
            if (mAccount == null) return;
            Loan loanToUpdate = ((IDataConnector)mAccount.MoneylenderDatabase).Read<Loan>(mAccount.Loan.LoanID);
            loanToUpdate.AutoPaymentReturnFee = ReturnFee;
            ((IDataConnector)mAccount.MoneylenderDatabase).Write(loanToUpdate);
        }

        /// <summary>
        /// Asks the database layer to send the borrower an enrolment invitation and reports the
        /// result with the borrower's email address.
        /// </summary>
        private void InviteBorrower()
        {
            if (!CanInvite) return;
            if (mAccount.MoneylenderDatabase.AutoPayReInvite(mAccount.Loan.LoanID))
                Common.ShowMessage("Enrollment invitation sent to " + mAccount.Borrower.EmailAddress);
            else
                Common.ShowMessage("Unable to send invitation email.");
        }

        /// <summary>
        /// Saves the chosen identifier to the loan, then enrols it. On success it recalculates the
        /// loan, sends an invitation and reloads the whole window; on failure it shows the message
        /// returned by enrolment.
        /// </summary>
        private void EnrollLoan()
        {
            mAccount.Loan.AutoPayIdentification = SelectedIdentifier;
            ((IDataConnector)mAccount.MoneylenderDatabase).Write(mAccount.Loan);
            string msg;
            if (mAccount.MoneylenderDatabase.AutoPayEnrollLoan(mAccount.Loan.LoanID, out msg))
            {
                mAccount.MoneylenderDatabase.calculateLoan(mAccount.Loan.LoanID);
                mAccount.MoneylenderDatabase.AutoPayReInvite(mAccount.Loan.LoanID);
                ReloadAccount();
            }
            else
            {
                Common.ShowMessage(msg);
            }
        }

        /// <summary>
        /// Only sets the flags and writes the loan record; nothing is sent to the server from this
        /// method.
        /// </summary>
        private void ResendLoan()
        {
            mAccount.Loan.AutoPaymentEnabled = true;
            mAccount.Loan.AutoPaymentNeedUpdate = true;
            ((IDataConnector)mAccount.MoneylenderDatabase).Write(mAccount.Loan);

            Common.ShowMessage("Loan resend signaled.");
        }

        /// <summary>
        /// Only marks the borrower active and needing sync and writes the record; no server call is
        /// made here.
        /// </summary>
        private void ResendBorrower()
        {
            mAccount.Borrower.AutoPayActive = true;
            mAccount.Borrower.NeedsSync = true;
            ((IDataConnector)mAccount.MoneylenderDatabase).Write(mAccount.Borrower);

            Common.ShowMessage("Borrower resend signaled.");
        }

        /// <summary>
        /// Only marks the lender as needing sync and writes the record.
        /// </summary>
        private void ResendLender()
        {
            mAccount.Lender.NeedsSync = true;
            ((IDataConnector)mAccount.MoneylenderDatabase).Write(mAccount.Lender);
            Common.ShowMessage("Lender resend signaled.");
        }

        private bool CheckContactInfo()
        {
            Borrower bw = mAccount.Borrower;
            if (string.IsNullOrEmpty(bw.EmailAddress) ||
                bw.EmailAddress.Length <= 4 ||
                !bw.EmailAddress.Contains("@") ||
                !bw.EmailAddress.Contains(".") ||
                (!TextFunctions.IsValidPhone(bw.DayPhone) &&
                 !TextFunctions.IsValidPhone(bw.EveningPhone) &&
                 !TextFunctions.IsValidPhone(bw.OtherPhone)) ||
                string.IsNullOrEmpty(bw.MailingAddress) ||
                string.IsNullOrEmpty(bw.MailingCity) ||
                string.IsNullOrEmpty(bw.MailingState) ||
                string.IsNullOrEmpty(bw.MailingPostalCode))
            {
                CurrentContent = new BorrowerNeedsAttention { DataContext = this };
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Reloads only when the wizard reports a change, so the edited details go through
        /// CheckContactInfo again.
        /// </summary>
        private void EditBorrower()
        {
            if (WizardManager.EditBorrower(mAccount.MoneylenderDatabase, mAccount.Borrower, mainView))
            {
                ReloadAccount();
            }
        }

        #region Bank Account Properties

        public bool SignedAuthorization
        {
            get => mSignedAuthorization;
            set => RaiseAndSetIfChanged(() => SignedAuthorization, ref mSignedAuthorization, value);
        }

        public string AccountHolder
        {
            get => mAccountHolder;
            set => RaiseAndSetIfChanged(() => AccountHolder, ref mAccountHolder, value);
        }

        public string RoutingNumber
        {
            get => mRoutingNumber;
            set => RaiseAndSetIfChanged(() => RoutingNumber, ref mRoutingNumber, value);
        }

        public string BankAccountNumber
        {
            get => mBankAccountNumber;
            set => RaiseAndSetIfChanged(() => BankAccountNumber, ref mBankAccountNumber, value);
        }

        public bool IsChecking
        {
            get => mIsChecking;
            set => RaiseAndSetIfChanged(() => IsChecking, ref mIsChecking, value);
        }

        public bool IsBusiness
        {
            get => mIsBusiness;
            set => RaiseAndSetIfChanged(() => IsBusiness, ref mIsBusiness, value);
        }

        public string BankInfoErrors
        {
            get => mBankInfoErrors;
            set => RaiseAndSetIfChanged(() => BankInfoErrors, ref mBankInfoErrors, value);
        }

        #endregion

        /// <summary>
        /// Clears the bank form to a personal checking account with no authorization ticked, then
        /// shows it.
        /// </summary>
        private void ShowNewBankAccount()
        {
            SignedAuthorization = false;
            AccountHolder = "";
            RoutingNumber = "";
            BankAccountNumber = "";
            IsChecking = true;
            IsBusiness = false;
            BankInfoErrors = "";
            CurrentContent = new BorrowerBankAccount { DataContext = this };
        }

        /// <summary>
        /// Fills the form from the bank details stored on the borrower record; SignedAuthorization
        /// is left unchanged.
        /// </summary>
        private void CopyBorrowerBank()
        {
            AccountHolder = mAccount.Borrower.AccountHolderName;
            RoutingNumber = mAccount.Borrower.BankRoutingNumber;
            BankAccountNumber = mAccount.Borrower.BankAccountNumber;
            IsChecking = mAccount.Borrower.BankIsChecking;
            IsBusiness = mAccount.Borrower.BankIsBusiness;
        }

        /// <summary>
        /// Collects every validation error before returning, so the user sees all problems at once,
        /// one per line. Only when the list is empty is the account sent to the server.
        /// </summary>
        private void AddBankAccount()
        {
            string errorMsg = "";
            if (!SignedAuthorization)
                errorMsg += "Only enter a bank account when you have written authorization from the borrower.  Borrowers can enter their bank account online if you don't have a signed authorization.\r\n";
            if (!Evlatia.Common.IsValidRoutingNumber(RoutingNumber))
                errorMsg += "The routing number is invalid.\r\n";
            // The account number must be non-empty and at most 17 characters long, with separators
            // counted, using only digits, hyphens and spaces. For example, "12-34 5" passes and
            // "12A" fails.
            if (string.IsNullOrEmpty(BankAccountNumber) || BankAccountNumber.Any(c => !AllowedCharacters.Contains(c)) || BankAccountNumber.Length > 17)
                errorMsg += "The account number is not valid.\r\n";
            if (!Connected)
                errorMsg += "Not connected to the AutoPay server.  Maybe try again later?\r\n";
            if (errorMsg.Length > 0)
            {
                BankInfoErrors = errorMsg;
                return;
            }

            // The account is always registered for the borrower, with the borrower's ID as owner.
            BankAccountRequest newBankAccountRequest = new BankAccountRequest
            {
                AccountHolderName = AccountHolder,
                AccountNumber = BankAccountNumber,
                BankIsBusiness = IsBusiness,
                BankIsChecking = IsChecking,
                IsBorrower = true,
                OwnerID = mAccount.Borrower.BorrowerID,
                RoutingNumber = RoutingNumber
            };

            // On a server failure the form stays open with the error. Success returns to the
            // overview.
            if (!mAPp.SendBankAccount(newBankAccountRequest))
            {
                BankInfoErrors = "Failed to set the bank account at the AutoPay server.";
                return;
            }

            GoHome();
        }

        #region Payment Form Properties
        
        public double PaymentAmount
        {
            get => mPaymentAmount;
            set => RaiseAndSetIfChanged(() => PaymentAmount, ref mPaymentAmount, value);
        }

        public DateTime PaymentDate
        {
            get => mPaymentDate;
            set => RaiseAndSetIfChanged(() => PaymentDate, ref mPaymentDate, value);
        }

        public ScheduleTypes RecurrenceSchedule
        {
            get => mRecurrenceSchedule;
            set => RaiseAndSetIfChanged(() => RecurrenceSchedule, ref mRecurrenceSchedule, value);
        }

        public List<AutoPayPaymentMethod> PaymentMethods
        {
            get => mPaymentMethods;
            set => RaiseAndSetIfChanged(() => PaymentMethods, ref mPaymentMethods, value);
        }

        public AutoPayPaymentMethod SelectedPaymentMethod
        {
            get => mSelectedPaymentMethod;
            set => RaiseAndSetIfChanged(() => SelectedPaymentMethod, ref mSelectedPaymentMethod, value);
        }

        public bool RecurrenceCapped
        {
            get => mRecurrenceCapped;
            set => RaiseAndSetIfChanged(() => RecurrenceCapped, ref mRecurrenceCapped, value);
        }
        #endregion

        /// <summary>
        /// Defaults the amount to the last regular payment setting, or 0 if there is none, and the
        /// date to tomorrow. It loads the borrower's payment methods from the server before showing
        /// the form.
        /// </summary>
        private void ShowAddPayment()
        {
            TemporaryMessage = "";
            PaymentAmount = mAccount.RegularPayments.LastOrDefault()?.PaymentAmount ?? 0;
            PaymentDate = DateTime.Today.AddDays(1);
            PaymentMethods = mAPp.GetPaymentMethods(mAccount.Borrower.BorrowerID);

            AddPaymentPage content = new AddPaymentPage { DataContext = this };
            CurrentContent = content;
        }

        /// <summary>
        /// Checks run in order and the first failure stops with its message. A confirmed payment is
        /// appended to the list, and GoHome then reloads the list from the server.
        /// </summary>
        private void SavePayment()
        {
            if (!Connected)
            {
                TemporaryMessage = "Not connected to AutoPay.";
                return;
            }
            if (PaymentAmount <= 0)
            {
                TemporaryMessage = "Payment must be greater than zero.";
                return;
            }
            // Today counts as too early. If today is the 10th, any date on the 10th is rejected
            // and midnight on the 11th is accepted.
            if (PaymentDate < DateTime.Today.AddDays(1))
            {
                TemporaryMessage = "Payment date must be at least one day in the future.";
                return;
            }
            if (SelectedPaymentMethod == null)
            {
                TemporaryMessage = "You must choose the source of funds.";
                return;
            }

            AddPaymentRequest request = new AddPaymentRequest
            {
                Amount = PaymentAmount,
                Date = PaymentDate,
                LoanID = mAccount.Loan.LoanID,
                AutoPaymentID = Guid.NewGuid(),
                FundsSourceID = SelectedPaymentMethod.MethodID,
                PaymentAccountType = SelectedPaymentMethod.AccountType
            };
            // AddPaymentResponses is treated as flags, and only the Success bit is checked.
            if (mAPp.AddPayment(request).HasFlag(AddPaymentResponses.Success))
            {
                AutoPayPayment payment = new AutoPayPayment
                {
                    Amount = request.Amount,
                    AutoPayID = request.AutoPaymentID,
                    Status = AutoPaymentStatus.Pending,
                    Date = request.Date
                };
                Payments.Add(payment);
            }
            // Runs whether or not the add succeeded, which clears TemporaryMessage.
            GoHome();
        }

        /// <summary>
        /// Prepares the recurrence form. Amount and date defaults match ShowAddPayment, and the
        /// capped option starts off.
        /// </summary>
        private void ShowAddRecurrence()
        {
            TemporaryMessage = "";
            PaymentAmount = mAccount.RegularPayments.LastOrDefault()?.PaymentAmount ?? 0;
            PaymentDate = DateTime.Today.AddDays(1);
            RecurrenceCapped = false;
            // The schedule defaults to that of the last regular payment setting, or biweekly when
            // the loan has none.
            LoanPaymentSetting existRecurringPayment = mAccount.RegularPayments.LastOrDefault();
            if (existRecurringPayment != null)
                RecurrenceSchedule = existRecurringPayment.ScheduleType;
            else
                RecurrenceSchedule = ScheduleTypes.Biweekly;
            PaymentMethods = mAPp.GetPaymentMethods(mAccount.Borrower.BorrowerID);

            AddRecurrencePage content = new AddRecurrencePage { DataContext = this };
            CurrentContent = content;
        }

        /// <summary>
        /// Applies the same checks as SavePayment, then sends the recurrence. The new recurrence
        /// shows after GoHome's reload fetches the portfolio status.
        /// </summary>
        private void SaveRecurrence()
        {
            if (!Connected)
            {
                TemporaryMessage = "Not connected to AutoPay.";
                return;
            }
            if (PaymentAmount <= 0)
            {
                TemporaryMessage = "Payment must be greater than zero.";
                return;
            }
            if (PaymentDate < DateTime.Today.AddDays(1))
            {
                TemporaryMessage = "Payment date must be at least one day in the future.";
                return;
            }
            if (SelectedPaymentMethod == null)
            {
                TemporaryMessage = "You must choose the source of funds.";
                return;
            }


            AutoPayProtocol handler = mAPp;
            // The cap equals the payment amount; IsCapped decides whether the server applies it.
            AddRecurrenceRequest args = new AddRecurrenceRequest
            {
                Amount = PaymentAmount,
                FirstInstance = PaymentDate,
                ScheduleType = RecurrenceSchedule,
                LoanID = mAccount.Loan.LoanID,
                IsCapped = RecurrenceCapped,
                PaymentCap = PaymentAmount,
                FundsSourceID = SelectedPaymentMethod.MethodID,
                PaymentAccountType = SelectedPaymentMethod.AccountType
            };

            handler.AddRecurrence(args);
            GoHome();
        }

        /// <summary>
        /// Closes the server connection if one is open; mAPp is left as it is.
        /// </summary>
        public void Dispose()
        {
            mAPcon?.Close();
        }

        /// <summary>
        /// Worker-thread body; it only runs the reconnect and status fetch.
        /// </summary>
        private void ConnectWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ReconnectToServer();
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, so Payments can be changed
        /// here.
        /// </summary>
        private void ConnectWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The list is cleared first. If no status was fetched it stays empty and the current
            // page is kept.
            Payments.Clear();
            if (mActivity == null)
                return;
            // Payments are shown in ascending date order, so the 5th, 1st and 3rd appear as 1st,
            // 3rd, 5th.
            foreach (AutoPayPayment payment in mActivity.OrderBy(p => p.Date))
                Payments.Add(payment);

            // The overview replaces any page only after a successful fetch.
            CurrentContent = new Overview {DataContext = this};
        }
        #endregion
    }
}
