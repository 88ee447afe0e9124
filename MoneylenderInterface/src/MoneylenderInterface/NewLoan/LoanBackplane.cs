using MoneylenderInterface.BackplaneProcess;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.ViewModels.OtherRecords;
using MoneylenderInterface.ViewModels.Wizards;
using System;
using System.Linq;
using System.Windows;

namespace MoneylenderInterface.NewLoan
{
    /// <summary>
    /// What the line-of-credit, informal and cash loan wizards share with the amortized one
    /// (BackplaneAmortized): one page per step with Back and Next, the account number, the
    /// borrower and lender, and the Finish rule: account number, borrower, lender and an amount
    /// above zero. The pages call DoSomething with the same action strings.
    /// </summary>
    public abstract class LoanBackplane : ViewModelBase, IBackplane
    {
        private const string NotSelected = "-Not Selected-";

        protected readonly IPortfolioAccess access;
        private int step;
        private bool canBack, canNext, canFinish, isApplication;
        private object currentContent;
        private DelegateCommand doSomething;
        private string finishTip, accountNumber, displayBorrower = NotSelected, displayLender = NotSelected;
        private Borrower selectedBorrower;
        private Lender selectedLender;

        protected LoanBackplane(IPortfolioAccess access)
        {
            this.access = access;
        }

        /// <summary>
        /// The number of steps; CanNext is false on the last one.
        /// </summary>
        protected abstract int StepCount { get; }

        /// <summary>
        /// The page of a step, bound to this view model.
        /// </summary>
        protected abstract object CreatePage(int step);

        /// <summary>
        /// The amount the loan is opened with, which must be above zero to finish.
        /// </summary>
        protected abstract double OpeningAmount { get; }

        /// <summary>
        /// The amount's name in the Finish tip.
        /// </summary>
        protected abstract string OpeningAmountName { get; }

        protected void ShowStep(int newStep)
        {
            CanBack = newStep > 0;
            CanNext = newStep < StepCount - 1;
            AssignTips();
            CurrentContent = CreatePage(newStep);
            step = newStep;
        }

        public bool CanBack { get => canBack; set => SetValue(() => CanBack, ref canBack, value); }
        public bool CanNext { get => canNext; set => SetValue(() => CanNext, ref canNext, value); }
        public bool CanFinish { get => canFinish; set => SetValue(() => CanFinish, ref canFinish, value); }
        public object CurrentContent { get => currentContent; set => SetValue(() => CurrentContent, ref currentContent, value); }
        public string FinishTip { get => finishTip; set => SetValue(() => FinishTip, ref finishTip, value); }

        public DelegateCommand DoSomething => doSomething ?? (doSomething = new DelegateCommand(Command_Process));

        private void Command_Process(object parameter)
        {
            switch ((string)parameter)
            {
                case "Back":
                    ShowStep(step - 1);
                    return;
                case "Next":
                    ShowStep(step + 1);
                    return;
                case "AutoAccountNumber":
                    AccountNumber = access.nextAccountNumber();
                    return;
                case "Borrower":
                    var borrowers = new ManageBorrowersVM(access) { IsSelecting = true };
                    if (new Views.OtherRecords.ManageBorrowersWindow() { DataContext = borrowers, Owner = Application.Current.MainWindow }.ShowDialog() == true)
                        SelectedBorrower = borrowers.SelectedBorrower;
                    return;
                case "BorrowerNew":
                    var borrower = new Borrower();
                    if (WizardManager.NewBorrower(access, borrower, Application.Current.MainWindow))
                        SelectedBorrower = borrower;
                    return;
                case "Lender":
                    var lenders = new ManageLendersVM(access) { IsSelecting = true };
                    if (new Views.OtherRecords.ManageLendersWindow() { DataContext = lenders, Owner = Application.Current.MainWindow }.ShowDialog() == true)
                        SelectedLender = lenders.SelectedLender;
                    return;
                case "LenderNew":
                    var lender = new Lender();
                    if (WizardManager.NewLender(access, lender, Application.Current.MainWindow))
                        SelectedLender = lender;
                    return;
            }
        }

        /// <summary>
        /// Enables Finish and names what is still missing in its tip.
        /// </summary>
        protected void AssignTips()
        {
            string missing = string.Join(",", new[]
            {
                string.IsNullOrEmpty(AccountNumber) ? " account number" : null,
                SelectedBorrower == null ? " borrower" : null,
                SelectedLender == null ? " lender" : null,
                OpeningAmount > 0.0 ? null : " " + OpeningAmountName
            }.Where(item => item != null));
            CanFinish = missing.Length == 0;
            FinishTip = CanFinish ? "Complete the wizard and create this loan." : "To finish set the" + missing + ".";
        }

        public string AccountNumber
        {
            get => accountNumber;
            set { SetValue(() => AccountNumber, ref accountNumber, value); AssignTips(); }
        }

        public string DisplayBorrower { get => displayBorrower; set => SetValue(() => DisplayBorrower, ref displayBorrower, value); }

        public Borrower SelectedBorrower
        {
            get => selectedBorrower;
            set
            {
                SetValue(() => SelectedBorrower, ref selectedBorrower, value);
                AssignTips();
                DisplayBorrower = value == null ? NotSelected : value.FullName();
            }
        }

        public string DisplayLender { get => displayLender; set => SetValue(() => DisplayLender, ref displayLender, value); }

        public Lender SelectedLender
        {
            get => selectedLender;
            set
            {
                SetValue(() => SelectedLender, ref selectedLender, value);
                AssignTips();
                DisplayLender = value == null ? NotSelected : value.ToString();
            }
        }

        public bool IsApplication { get => isApplication; set => SetValue(() => IsApplication, ref isApplication, value); }
    }
}
