using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using Attachment = MoneylenderInterface.Escrow.ViewModels.AttachmentVM;

namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// The loan details panel's view model: the loan shown, the portfolio it comes from, the window
    /// that owns the panel's dialogs, and the loan's records as the panel lists them. Made without a
    /// loan, it shows none. Each command (DoSomething, named by its parameter) writes its record and
    /// recalculates the loan; the recalculation, reported by the portfolio, reloads the panel.
    /// </summary>
    public partial class LoanDetailsPanelVM : ViewModelBase
    {
        private IPortfolioAccess panelPortfolio;
        private Window ownerWindow;
        private LoanData loanRecords;
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private RelayCommand doSomething;
        private Loan loan;
        private bool hasLoan;
        private bool canEscrow;
        private List<LineItem> payments;
        private LineItem selectedPayment;
        private List<Payment> selectedPayments;
        private LoanPaymentSetting selectedRegularPayment;
        private LoanPrincipalSetting selectedPrincipal;
        private LoanAdjustment selectedAdjustment;
        private List<LoanAdjustment> selectedAdjustments = new List<LoanAdjustment>();
        private bool hasAdjustment;
        private LoanInterestSetting selectedInterestRate;
        private LoanLateFeeSetting selectedLateFee;
        private LoanOtherFeeSettings selectedFee;

        // The names the panel's pieces give the portfolio, the owner window and the loan's records.
        private IPortfolioAccess _entities => panelPortfolio;
        private IPortfolioAccess db => panelPortfolio;
        private IPortfolioAccess PortfolioAccess => panelPortfolio;
        private Window _mainWindow => ownerWindow;
        private Window mainWindow => ownerWindow;
        private Window CallingWindow => ownerWindow;
        private LoanData _loanVM => loanRecords;
        private LoanData fLoanPhase => loanRecords;
        private LoanData _Loan => loanRecords;

        // Backing fields of the pieces' properties.
        private List<BorrowerSettingsRecord> _borrowerSettings = new List<BorrowerSettingsRecord>();
        private BorrowerSettingsRecord _selectedBorrower;
        private bool _hasBorrower;
        private bool _canBorrowerPrimary;
        private List<LenderSettingsRecord> _lenderSettings = new List<LenderSettingsRecord>();
        private LenderSettingsRecord _selectedLender;
        private bool _hasLender;
        private bool _canLenderPrimary;
        private ObservableCollection<LoanSpecialSetting> _specialSettings = new ObservableCollection<LoanSpecialSetting>();
        private LoanSpecialSetting _selectedSpecialSettings;
        private bool _hasSpecialSettings;
        private bool _allowExpenses;
        private ObservableCollection<LoanExpense> fExpenses = new ObservableCollection<LoanExpense>();
        private List<LoanExpense> fSelectedExpenses;
        private LoanExpense fSelectedExpense;
        private bool fHasExpense;
        private string fBorrowerNotes;
        private string fLenderNotes;
        private bool fBorrowerHasNotes;
        private bool fLenderHasNotes;
        private ObservableCollection<QuickNote> fNotes = new ObservableCollection<QuickNote>();
        private QuickNote fSelectedNote;
        private bool fHasNote;
        private ObservableCollection<Attachment> fAttachments = new ObservableCollection<Attachment>();
        private Attachment fSelectedAttachment;
        private bool fHasAttachment;
        private bool fAttachmentFolderSelected;
        private AccountType _SelectedAccount = AccountType.Principal;
        private List<LoanTransaction> _Transactions = new List<LoanTransaction>();
        private LoanTransaction _SelectedTransact;
        private LoanExtensionAccountSetting _SelectedExtension;
        private bool _HasExtension;

        public LoanDetailsPanelVM()
        {
            RegularPaymentSettings = new ObservableCollection<LoanPaymentSetting>();
            PrincipalSettings = new ObservableCollection<LoanPrincipalSetting>();
            Adjustments = new ObservableCollection<LoanAdjustment>();
            InterestRateSettings = new ObservableCollection<LoanInterestSetting>();
            LateFeeSettings = new ObservableCollection<LoanLateFeeSetting>();
            OtherFeeSettings = new ObservableCollection<LoanOtherFeeSettings>();
            ExtensionSettings = new ObservableCollection<LoanExtensionAccountSetting>();
        }

        /// <summary>
        /// The owner is the window the panel's dialogs open over (the main window when none).
        /// </summary>
        public LoanDetailsPanelVM(IPortfolioAccess portfolio, Loan loan, object owner)
            : this()
        {
            panelPortfolio = portfolio;
            ownerWindow = owner as Window;
            Loan = loan;
            Refresh();
        }

        public Loan Loan { get => loan; set => SetProperty(() => Loan, ref loan, value); }

        public bool HasLoan { get => hasLoan; set => SetProperty(() => HasLoan, ref hasLoan, value); }

        /// <summary>
        /// Whether the loan's type keeps an escrow account.
        /// </summary>
        public bool CanEscrow { get => canEscrow; set => SetProperty(() => CanEscrow, ref canEscrow, value); }

        /// <summary>
        /// The panel's commands; the parameter names the command (see ExecutePanelCommand).
        /// </summary>
        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(ExecutePanelCommand));

        /// <summary>
        /// The payment history, newest first: payments, missed due dates and late fees.
        /// </summary>
        public List<LineItem> Payments { get => payments; set => SetProperty(() => Payments, ref payments, value); }

        public LineItem SelectedPayment { get => selectedPayment; set => SetProperty(() => SelectedPayment, ref selectedPayment, value); }

        /// <summary>
        /// The payments of the rows selected in the history, set by the view.
        /// </summary>
        public List<Payment> SelectedPayments { get => selectedPayments; set => SetProperty(() => SelectedPayments, ref selectedPayments, value); }

        public ObservableCollection<LoanPaymentSetting> RegularPaymentSettings { get; private set; }

        public LoanPaymentSetting SelectedRegularPayment { get => selectedRegularPayment; set => SetProperty(() => SelectedRegularPayment, ref selectedRegularPayment, value); }

        public ObservableCollection<LoanPrincipalSetting> PrincipalSettings { get; private set; }

        public LoanPrincipalSetting SelectedPrincipal { get => selectedPrincipal; set => SetProperty(() => SelectedPrincipal, ref selectedPrincipal, value); }

        public ObservableCollection<LoanAdjustment> Adjustments { get; private set; }

        public LoanAdjustment SelectedAdjustment
        {
            get => selectedAdjustment;
            set
            {
                SetProperty(() => SelectedAdjustment, ref selectedAdjustment, value);
                HasAdjustment = value != null;
            }
        }

        /// <summary>
        /// The adjustments selected in the list, set by the view.
        /// </summary>
        public List<LoanAdjustment> SelectedAdjustments { get => selectedAdjustments; set => SetProperty(() => SelectedAdjustments, ref selectedAdjustments, value ?? new List<LoanAdjustment>()); }

        public bool HasAdjustment { get => hasAdjustment; set => SetProperty(() => HasAdjustment, ref hasAdjustment, value); }

        public ObservableCollection<LoanInterestSetting> InterestRateSettings { get; private set; }

        public LoanInterestSetting SelectedInterestRate { get => selectedInterestRate; set => SetProperty(() => SelectedInterestRate, ref selectedInterestRate, value); }

        public ObservableCollection<LoanLateFeeSetting> LateFeeSettings { get; private set; }

        public LoanLateFeeSetting SelectedLateFee { get => selectedLateFee; set => SetProperty(() => SelectedLateFee, ref selectedLateFee, value); }

        public ObservableCollection<LoanOtherFeeSettings> OtherFeeSettings { get; private set; }

        public LoanOtherFeeSettings SelectedFee { get => selectedFee; set => SetProperty(() => SelectedFee, ref selectedFee, value); }

        /// <summary>
        /// Reads the loan's records again and rebuilds every list of the panel.
        /// </summary>
        private void Refresh()
        {
            HasLoan = Loan != null;
            AllowExpenses = HasLoan;
            if (!HasLoan)
                return;
            loanRecords = new LoanData(panelPortfolio, Loan);
            CanEscrow = CalculatorManager.IsAmortizingLoan(Loan);
            BuildPaymentHistory();
            BuildRegularPayments();
            refreshPrincipalDisbursed();
            refreshAdjustments();
            refreshInterestRates();
            refreshLateFees();
            refreshFees();
            PopulateExtensions();
            RefreshSpecialSettings();
            RefreshBorrowerAssignments(false);
            RefreshLenderAssignments();
            UpdateExpensesList(true);
            UpdateNotesList(true);
            UpdateAttachments(true);
            RecalcTransactions();
        }

        /// <summary>
        /// When the loan shown has been recalculated, it is read again with its records. A
        /// recalculation reported from another thread (the nightly refresh) is handed to the thread
        /// the panel was made on.
        /// </summary>
        public void OnLoanRecalculated(Guid loanID)
        {
            if (Loan == null || Loan.LoanID != loanID)
                return;
            if (context != null && SynchronizationContext.Current != context)
            {
                context.Post(_ => OnLoanRecalculated(loanID), null);
                return;
            }
            Loan = panelPortfolio.Read<Loan>(loanID);
            Refresh();
        }

        /// <summary>
        /// Lists the postings of the selected account, oldest first.
        /// </summary>
        private void RecalcTransactions()
        {
            Transactions = loanRecords == null ? new List<LoanTransaction>() : new LoanData(panelPortfolio, Loan).GetTransactions(SelectedAccount);
        }

        private void RefreshLoanTransactionsList() => RecalcTransactions();

        private void RefreshAttachmentsList(bool reload) => UpdateAttachments(reload);

        /// <summary>
        /// The history under construction: the principal account's postings in date order, the
        /// position reached in them, and whether a posting waives the late fee at that position (an
        /// adjustment of the opposite amount on the same day).
        /// </summary>
        public class PaymentHistoryMerge
        {
            public List<LoanTransaction> TimelinePostings;
            public int PostingIndex;

            public bool WaivesLateFee(LoanTransaction transaction)
            {
                LoanTransaction fee = TimelinePostings[PostingIndex];
                return transaction.SourceRecordType == RecordID.LoanAdjustment && transaction.TransactionDate == fee.TransactionDate
                    && Math.Abs(transaction.Amount + fee.Amount) < 0.005;
            }

            public bool IsLateFeeWaiver(LoanTransaction transaction) => WaivesLateFee(transaction);
        }

        /// <summary>
        /// Detaches the selected lender from the loan, once confirmed, and recalculates the loan from
        /// the start of that lender's interest. The servicing lender is kept until another is made
        /// primary.
        /// </summary>
        private void DeleteLenderCommandExecute()
        {
            if (SelectedLender == null)
                return;
            if (SelectedLender.IsPrimary)
            {
                Common.ShowWarningMessage("This is the primary lender. Set another lender as the primary before deleting this one.");
                return;
            }
            if (!Common.ConfirmMessage("Permanently detach " + SelectedLender.Display + " from this loan?", "Confirm Delete"))
                return;
            _entities.Delete(SelectedLender.LenderSetting);
            _entities.calculateLoan(Loan.LoanID, SelectedLender.LenderSetting.InterestBegins);
        }

        /// <summary>
        /// One borrower of the loan as the panel lists it.
        /// </summary>
        public partial class BorrowerItem
        {
            private string _DisplayText;

            public bool IsPrimaryBorrower => IsPrimary;
        }
    }
}
