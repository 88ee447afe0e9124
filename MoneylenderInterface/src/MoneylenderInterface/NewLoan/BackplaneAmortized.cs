/*
 * Backs a five-step wizard that creates an amortized loan, holding every value the wizard pages
 * bind to and moving between pages through string actions sent to one command. Back and Next go
 * through _ChangeStep, which sets the navigation flags, rebuilds the Finish tip, creates the next
 * page with this object as its DataContext and then records the step. The setters for account
 * number, borrower, lender and principal each call _AssignTips, so CanFinish and FinishTip follow
 * those four values as they are edited. Entering the Payment step runs _RefreshPaymentAmounts,
 * which asks the calculator for three candidate payments using the provider's portfolio settings.
 * The payment page's actions then copy one of those candidates into PaymentAmount.
 */
using MoneylenderInterface.BackplaneProcess;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.ViewModels.OtherRecords;
using MoneylenderInterface.ViewModels.Wizards;
using Evlatia.Scheduling;
using Nyx.UserInterface.ViewModels;
using System;
using System.Windows;

namespace MoneylenderInterface.NewLoan
{
    public class BackplaneAmortized : ViewModelBase, IBackplane
    {
        /// <summary>
        /// Placeholder shown in DisplayBorrower and DisplayLender while no record is selected; it
        /// is also their starting value.
        /// </summary>
        private const string st = "-Not Selected-";

        /// <summary>
        /// Source of new account numbers, the borrower and lender dialogs, the variable rate lookup
        /// and the portfolio's precision and interest settings.
        /// </summary>
        private IPortfolioAccess _AccessProvider;
        private bool canBack = false;
        private bool canNext = false;
        private bool canFinish = false;
        private object currentContent;
        private DelegateCommand processCommand;
        /// <summary>
        /// Changed only at the end of _ChangeStep; _Back and _Next compute the next step from it.
        /// </summary>
        private AmortizedCreationSteps currentStep;
        private string finishTip;
        private string accountNumber;
        private string strBorrower = BackplaneAmortized.st;
        private Borrower selectedBorrower;
        private string strLender = BackplaneAmortized.st;
        private Lender selectedLender;
        /// <summary>
        /// Backing field for IsApplication despite its name.
        /// </summary>
        private bool displayNewMenu = false;
        private DateTime openDate = DateTime.Today;
        private double principal;
        private double points;
        private ScheduleTypes interestSchedule;
        private int interestCount = 1;
        private DateTime interestStart = DateTime.Today;
        private DateTime interestEnd = DateTime.Today;
        private ScheduleEndTypes interestEndType;
        private double interestRate;
        private InterestScheduleSelection scheduleSelection = InterestScheduleSelection.Daily;
        private bool simpleInterest = false;
        private DailyInterestModifier interestModifier;
        private ScheduleTypes paySchedule;
        private double payment;
        private int payCount;
        private DateTime firstPayment = DateTime.Today;
        /// <summary>
        /// Starting text only; _RefreshPaymentAmounts replaces it before the Payment page is shown.
        /// </summary>
        private string amtPmtTitle = "Computed Amortized Payment\r\n$56,755.04";
        private double computedAmtPmt;
        private string iopTitle;
        private double computedIOP;
        private string advPmtTitle;
        private double computedAdvPmt;
        private bool useGracePeriod;
        private int gracePeriod = 1;
        private bool chargeLateFee = true;
        private LateFeeTypes lateFeeType = LateFeeTypes.PercentAmountDue;
        private double lateFeeAmount = 15.0;

        /// <summary>
        /// Leaves the provider unset and shows no page, so the provider-based actions and the
        /// payment refresh need the other constructor.
        /// </summary>
        public BackplaneAmortized()
        {
        }

        /// <summary>
        /// With silent set to true no page is built, so CurrentContent stays null and the
        /// navigation flags stay false until _ChangeStep is called.
        /// </summary>
        public BackplaneAmortized(IPortfolioAccess provider, bool silent = false)
        {
            _AccessProvider = provider;

            if (!silent)
            {
                _ChangeStep(AmortizedCreationSteps.AccountNumber);
            }
        }

        #region BackplaneProcess.IBackplane Properties

        [Field]
        public bool CanBack
        {
            get => this.canBack;
            set => this.SetValue(() => this.CanBack, ref this.canBack, value);
        }

        [Field]
        public bool CanNext
        {
            get => this.canNext;
            set => this.SetValue(() => this.CanNext, ref this.canNext, value);
        }

        [Field]
        public bool CanFinish
        {
            get => this.canFinish;
            set => this.SetValue(() => this.CanFinish, ref this.canFinish, value);
        }

        [Field]
        public object CurrentContent
        {
            get => this.currentContent;
            set => this.SetValue(() => this.CurrentContent, ref this.currentContent, value);
        }

        #endregion BackplaneProcess.IBackplane Properties

        #region Page Navigation

        /// <summary>
        /// Gets the command that processes action strings.
        /// </summary>
        [Field]
        public DelegateCommand DoSomething
        {
            get
            {
                // Created on first read; later reads return the same command instance.
                if (this.processCommand == null)
                {
                    this.processCommand = new DelegateCommand(Command_Process);
                }
                return this.processCommand;
            }
        }

        /// <summary>
        /// The command parameter must be a string, since the cast throws on any other type; a null
        /// or unknown action matches no case and does nothing.
        /// </summary>
        private void Command_Process(object sender)
        {
            string action = (string)sender;

            switch (action)
            {
                case "Back":
                    _Back();
                    return;

                case "Next":
                    _Next();
                    return;

                case "AutoAccountNumber":
                    // Assigning through the property, not the field, also refreshes the Finish
                    // tip.
                    AccountNumber = _AccessProvider.nextAccountNumber();
                    return;

                case "Borrower":
                    // The dialog opens in selecting mode. The pick is copied only when ShowDialog
                    // returns true, so cancelling keeps any earlier selection.
                    var ambvm = new ManageBorrowersVM(_AccessProvider) { IsSelecting = true };
                    bool? result = new Views.OtherRecords.ManageBorrowersWindow() { DataContext = ambvm, Owner = Application.Current.MainWindow }.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        SelectedBorrower = ambvm.SelectedBorrower;
                    }
                    return;

                case "BorrowerNew":
                    // A blank borrower is handed to the wizard to fill in and becomes the
                    // selection only if the wizard reports success.
                    Borrower newBorrower = new Borrower();
                    if (WizardManager.NewBorrower(_AccessProvider, newBorrower, System.Windows.Application.Current.MainWindow))
                    {
                        SelectedBorrower = newBorrower;
                    }
                    return;

                case "Lender":
                    var amlvm = new ManageLendersVM(_AccessProvider) { IsSelecting = true };
                    result = new Views.OtherRecords.ManageLendersWindow() { DataContext = amlvm, Owner = Application.Current.MainWindow }.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        SelectedLender = amlvm.SelectedLender;
                    }
                    return;

                case "LenderNew":
                    // A blank lender is handed to the wizard to fill in and becomes the selection
                    // only if the wizard reports success.
                    Lender newLender = new Lender();
                    if (WizardManager.NewLender(_AccessProvider, newLender, System.Windows.Application.Current.MainWindow))
                    {
                        SelectedLender = newLender;
                    }
                    return;

                case "regularPayment":
                    // The three payment actions copy values computed when the Payment step was
                    // last entered; changes made after that are not reflected until the step is
                    // entered again.
                    PaymentAmount = AmortizedPaymentAmount;
                    return;

                case "interestPayment":
                    PaymentAmount = InterestOnlyPaymentAmount;
                    return;

                case "advancedPayment":
                    PaymentAmount = AdvancedPaymentAmount;
                    return;
            }
        }

        /// <summary>
        /// Steps back one enum value with no bounds check of its own; it relies on CanBack being
        /// false on the first step.
        /// </summary>
        private void _Back()
        {
            _ChangeStep(currentStep - 1);
        }

        /// <summary>
        /// Steps forward one enum value with no bounds check of its own; it relies on CanNext being
        /// false on the last step.
        /// </summary>
        private void _Next()
        {
            _ChangeStep(currentStep + 1);
        }

        /// <summary>
        /// Assign the tip text for the Finish buttonby examining the existing data.
        /// </summary>
        private void _AssignTips()
        {
            // Finishing needs all four: a non-empty account number, a borrower, a lender and a
            // principal above zero.
            bool finish = false;
            finish = !string.IsNullOrEmpty(AccountNumber);
            finish = finish && SelectedBorrower != null;
            finish = finish && SelectedLender != null;
            finish = finish && PrincipalAmount > 0.0;

            CanFinish = finish;

            if (CanFinish)
            {
                FinishTip = "Complete the wizard and create this loan.";
            }
            else
            {
                // Missing items are joined with commas. For example, if the account number and the
                // lender are missing the tip reads "To finish set the account number, lender.";
                // "first" is true once any item has been added.
                string tip = "To finish set the";
                bool first = false;
                if (string.IsNullOrEmpty(AccountNumber))
                {
                    tip += " account number";
                    first = true;
                }
                if (SelectedBorrower == null)
                {
                    if (first)
                        tip += ",";
                    tip += " borrower";
                    first = true;
                }
                if (SelectedLender == null)
                {
                    if (first)
                        tip += ",";
                    tip += " lender";
                    first = true;
                }
                if (PrincipalAmount <= 0.0)
                {
                    if (first)
                        tip += ",";
                    tip += " principal";
                    first = true;
                }
                tip += ".";
                FinishTip = tip;
            }
        }

        private void _ChangeStep(AmortizedCreationSteps step)
        {
            // The Back button is disabled only on the first step.
            CanBack = step != AmortizedCreationSteps.AccountNumber;

            // The Next button is disabled only on the late fee step.
            CanNext = step != AmortizedCreationSteps.LateFee;

            // Tips are rebuilt on every page change as well as in the four setters, so CanFinish
            // is correct before the new page appears.
            _AssignTips();

            switch (step)
            {
                case AmortizedCreationSteps.AccountNumber:
                    // Each visit creates a new view bound to this same object, so values entered
                    // earlier are still shown on it.
                    CurrentContent = new LoanAccountNumber() { DataContext = this };
                    break;

                case AmortizedCreationSteps.InitialDisbursal:
                    CurrentContent = new Amortized.InitialDisbursal() { DataContext = this };
                    break;

                case AmortizedCreationSteps.PaymentSchedule:
                    CurrentContent = new Amortized.PaymentSchedule() { DataContext = this };
                    break;

                case AmortizedCreationSteps.Payment:
                    // The amounts are computed before the view is created so the page binds to the
                    // current values.
                    _RefreshPaymentAmounts();
                    CurrentContent = new Amortized.RegularPayment() { DataContext = this };
                    break;

                case AmortizedCreationSteps.LateFee:
                    CurrentContent = new LoanLateFee() { DataContext = this };
                    break;
            }
            // Assigned after the switch, so the step is recorded even when no case matches and
            // CurrentContent stays unchanged.
            currentStep = step;
        }

        #endregion Page Navigation

        [Field]
        public string FinishTip
        {
            get => this.finishTip;
            set
            {
                this.SetValue(() => this.FinishTip, ref this.finishTip, value);
            }
        }

        public string AccountNumber
        {
            get => this.accountNumber;
            set
            {
                this.SetValue(() => this.AccountNumber, ref this.accountNumber, value);
                _AssignTips();
            }
        }

        #region Initial Disbursal

        [Field]
        public string DisplayBorrower
        {
            get => this.strBorrower;
            set => this.SetValue(() => this.DisplayBorrower, ref this.strBorrower, value);
        }

        [Field]
        public Borrower SelectedBorrower
        {
            get => this.selectedBorrower;
            set
            {
                this.SetValue(() => this.SelectedBorrower, ref this.selectedBorrower, value);
                _AssignTips();

                // Borrowers are shown by FullName() and lenders by ToString(); clearing either one
                // puts back the placeholder.
                DisplayBorrower = this.SelectedBorrower == null ? st : this.SelectedBorrower.FullName();
            }
        }

        [Field]
        public string DisplayLender
        {
            get => this.strLender;
            set => this.SetValue(() => this.DisplayLender, ref this.strLender, value);
        }

        [Field]
        public Lender SelectedLender
        {
            get => this.selectedLender;
            set
            {
                this.SetValue(() => this.SelectedLender, ref this.selectedLender, value);
                _AssignTips();

                DisplayLender = this.SelectedLender == null ? st : this.SelectedLender.ToString();
            }
        }

        /// <summary>
        /// Stores its value in displayNewMenu; nothing in this class reads it.
        /// </summary>
        public bool IsApplication
        {
            get => this.displayNewMenu;
            set => this.SetValue(() => this.IsApplication, ref this.displayNewMenu, value);
        }

        public DateTime OpenDate
        {
            get => this.openDate;
            set => this.SetValue(() => this.OpenDate, ref this.openDate, value);
        }

        public double PrincipalAmount
        {
            get => this.principal;
            set
            {
                this.SetValue(() => this.PrincipalAmount, ref this.principal, value);
                _AssignTips();
            }
        }

        public double PointsPaid
        {
            get => this.points;
            set => this.SetValue(() => this.PointsPaid, ref this.points, value);
        }

        #endregion Initial Disbursal

        #region Payment Schedule

        public ScheduleTypes InterestSchedule
        {
            get => this.interestSchedule;
            set => this.SetValue(() => this.InterestSchedule, ref this.interestSchedule, value);
        }

        public int InterestCount
        {
            get => this.interestCount;
            set => this.SetValue(() => this.InterestCount, ref this.interestCount, value);
        }

        public DateTime InterestStart
        {
            get => this.interestStart;
            set => this.SetValue(() => this.InterestStart, ref this.interestStart, value);
        }

        public DateTime InterestEnd
        {
            get => this.interestEnd;
            set => this.SetValue(() => this.InterestEnd, ref this.interestEnd, value);
        }

        public ScheduleEndTypes InterestEndType
        {
            get => this.interestEndType;
            set => this.SetValue(() => this.InterestEndType, ref this.interestEndType, value);
        }

        public double InterestRate
        {
            get => this.interestRate;
            set => this.SetValue(() => this.InterestRate, ref this.interestRate, value);
        }

        public bool SimpleInterest
        {
            get => this.simpleInterest;
            set => this.SetValue(() => this.SimpleInterest, ref this.simpleInterest, value);
        }

        public InterestScheduleSelection ScheduleSelection
        {
            get => this.scheduleSelection;
            set => this.SetValue(() => this.ScheduleSelection, ref this.scheduleSelection, value);
        }

        public DailyInterestModifier InterestModifier
        {
            get => this.interestModifier;
            set => this.SetValue(() => this.InterestModifier, ref this.interestModifier, value);
        }

        public ScheduleTypes PaymentSchedule
        {
            get => this.paySchedule;
            set => this.SetValue(() => this.PaymentSchedule, ref this.paySchedule, value);
        }

        public double PaymentAmount
        {
            get => this.payment;
            set => this.SetValue(() => this.PaymentAmount, ref this.payment, value);
        }

        public int PaymentCount
        {
            get => this.payCount;
            set => this.SetValue(() => this.PaymentCount, ref this.payCount, value);
        }

        public DateTime FirstPayment
        {
            get => this.firstPayment;
            set => this.SetValue(() => this.FirstPayment, ref this.firstPayment, value);
        }

        public LoanInterestSetting ReadOnlyInterestSetting
        {
            get
            {
                // A new object is built on every read, so changing it does not change the wizard's
                // fields.
                LoanInterestSetting lis = new LoanInterestSetting();
                lis.Rate = this.InterestRate;
                lis.FirstInstance = this.InterestStart;
                lis.NoEnd = this.InterestEndType;
                lis.LastInstance = this.InterestEnd;
                // Interest follows the payment schedule unless the Separate choice is selected.
                lis.FollowPaymentSchedule = this.ScheduleSelection != InterestScheduleSelection.Separate;
                // The interest type is always an annual rate, whatever the other settings are.
                lis.InterestType = LoanInterestTypes.AnnualRate;
                lis.OccurrenceCount = this.InterestCount;
                lis.ScheduleType = this.InterestSchedule;
                return lis;
            }
        }

        /// <summary>
        /// Computes three candidate payments and their captions. The rate is read with
        /// VariableRateAmount at OpenDate, once for each calculation from a freshly built interest
        /// setting. Rounding uses the portfolio's CurrencyPrecision cast to int, together with the
        /// portfolio's interest modifier.
        /// </summary>
        public void _RefreshPaymentAmounts()
        {
            // Regular amortized payment over PaymentCount periods of PaymentSchedule.
            this.AmortizedPaymentAmount = MoneylenderEntities3.Calculator.CalculatorManager.CalculatePaymentAmount(
                    this.PrincipalAmount,
                    this.ReadOnlyInterestSetting.VariableRateAmount(this.OpenDate, this._AccessProvider),
                    this.PaymentSchedule,
                    this.PaymentCount,
                    this.InterestModifier,
                    (int)this._AccessProvider.PortfolioSettings.CurrencyPrecision,
                    this._AccessProvider.PortfolioSettings.InterestModifier);
            // Interest for one payment period on the full principal, with no principal repaid.
            this.InterestOnlyPaymentAmount = MoneylenderEntities3.Calculator.CalculatorManager.CalculatePeriodInterest(
                this.PrincipalAmount,
                    this.ReadOnlyInterestSetting.VariableRateAmount(this.OpenDate, this._AccessProvider),
                    this.PaymentSchedule,
                    this.InterestModifier,
                    (int)this._AccessProvider.PortfolioSettings.CurrencyPrecision,
                    this._AccessProvider.PortfolioSettings.InterestModifier);
            // The first payment date is adjusted by a schedule that carries only the payment
            // schedule type; the gap to the open date is measured from this adjusted date.
            DateTime adjDate = ScheduleManager.Adjust(new MoneylenderSchedule() { ScheduleType = this.PaymentSchedule }, this.FirstPayment);
            bool diffAdvanced;
            int diffVal;
            // For example, an adjusted date 45 days after the open date gives diffAdvanced true
            // and diffVal 45; one 10 days before gives false and 10; the same day gives true and
            // 0.
            if (adjDate != this.OpenDate)
            {
                if (adjDate < this.OpenDate)
                {
                    diffAdvanced = false;
                    // This branch measures from adjDate up to OpenDate. The
                    // cast to int truncates any fractional day toward zero.
                    diffVal = (int)this.OpenDate.Subtract(adjDate).TotalDays;
                }
                else
                {
                    diffAdvanced = true;
                    // This branch measures from OpenDate forward to adjDate and truncates in the
                    // same way.
                    diffVal = (int)adjDate.Subtract(this.OpenDate).TotalDays;
                }
            }
            else
            {
                diffAdvanced = true;
                diffVal = 0;
            }

            // Level payment that also takes into account the day gap and its direction worked out
            // above.
            this.AdvancedPaymentAmount = MoneylenderEntities3.Calculator.CalculatorManager.CalculateLevelPaymentAmount(
                    this.PrincipalAmount,
                    this.ReadOnlyInterestSetting.VariableRateAmount(this.OpenDate, this._AccessProvider),
                    this.PaymentSchedule,
                    this.PaymentCount,
                    this.InterestModifier,
                    diffVal,
                    diffAdvanced,
                    (int)this._AccessProvider.PortfolioSettings.CurrencyPrecision,
                    this._AccessProvider.PortfolioSettings.InterestModifier);
            // Each caption is a heading and a formatted amount separated by a CRLF line break, so
            // it shows on two lines.
            this.AmortizedPaymentDescription = "Amortized Payment\r\n" + Common.Format(this.AmortizedPaymentAmount);
            this.InterestOnlyDescription = "Interest Only\r\n" + Common.Format(this.InterestOnlyPaymentAmount);
            this.AdvancedPaymentDescription = "Adjusted Amortized\r\n" + Common.Format(this.AdvancedPaymentAmount);
        }

        [Field]
        public string AmortizedPaymentDescription
        {
            get => amtPmtTitle;
            set => SetValue(() => AmortizedPaymentDescription, ref amtPmtTitle, value);
        }

        [Field]
        public double AmortizedPaymentAmount
        {
            get => computedAmtPmt;
            set => SetValue(() => AmortizedPaymentAmount, ref computedAmtPmt, value);
        }

        [Field]
        public string InterestOnlyDescription
        {
            get => iopTitle;
            set => SetValue(() => InterestOnlyDescription, ref iopTitle, value);
        }

        [Field]
        public double InterestOnlyPaymentAmount
        {
            get => computedIOP;
            set => SetValue(() => InterestOnlyPaymentAmount, ref computedIOP, value);
        }

        [Field]
        public string AdvancedPaymentDescription
        {
            get => advPmtTitle;
            set => SetValue(() => AdvancedPaymentDescription, ref advPmtTitle, value);
        }

        [Field]
        public double AdvancedPaymentAmount
        {
            get => computedAdvPmt;
            set => SetValue(() => AdvancedPaymentAmount, ref computedAdvPmt, value);
        }

        #endregion Payment Schedule

        #region Late Fee

        /// <summary>
        /// Stores its value in useGracePeriod.
        /// </summary>
        public bool UsePortfolioGrace
        {
            get => this.useGracePeriod;
            set => this.SetValue(() => this.UsePortfolioGrace, ref this.useGracePeriod, value);
        }

        public int GracePeriod
        {
            get => this.gracePeriod;
            set => this.SetValue(() => this.GracePeriod, ref this.gracePeriod, value);
        }

        public bool ChargeLateFee
        {
            get => this.chargeLateFee;
            set => this.SetValue(() => this.ChargeLateFee, ref this.chargeLateFee, value);
        }

        public LateFeeTypes LateFeeType
        {
            get => this.lateFeeType;
            set => this.SetValue(() => this.LateFeeType, ref this.lateFeeType, value);
        }

        public double LateFeeAmount
        {
            get => this.lateFeeAmount;
            set => this.SetValue(() => this.LateFeeAmount, ref this.lateFeeAmount, value);
        }

        #endregion Late Fee

        /// <summary>
        /// The order of these values is the page order. _Back and _Next add or subtract one, and
        /// _ChangeStep treats the first and last values as the ends, so adding a step needs a new
        /// case there and may need new end checks.
        /// </summary>
        private enum AmortizedCreationSteps
        {
            AccountNumber,
            InitialDisbursal,
            PaymentSchedule,
            Payment,
            LateFee
        }
    }
}
