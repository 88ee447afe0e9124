using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// The loan-closing wizard. After the closing date it reads the loan's balances on that day as
    /// the loan calculator quotes them, shows a page for each surplus or shortage to be settled, an
    /// overview and the last confirmation; Finish closes the loan: satisfied when nothing is owed,
    /// else unsatisfied with its principal charged off, a balance surplus and an escrow surplus
    /// refunded and an escrow shortage written off.
    /// </summary>
    public class LoanClosingVM : ViewModelBase
    {
        public enum ClosingSteps
        {
            ClosingDate,
            BalanceSurplus,
            EscrowShortage,
            EscrowSurplus,
            Overview,
            Complete
        }

        private readonly IPortfolioAccess data;
        private readonly Guid loanID;
        private readonly Preferences settings;
        private DateTime closingDate = DateTime.Today;
        private ClosingSteps currentStep;
        private PayoffQuote quote;
        private double escrowBalance;

        public LoanClosingVM(IPortfolioAccess data, Loan loan)
        {
            this.data = data;
            loanID = loan.LoanID;
            AccountNumber = loan.AccountNumber;
            settings = data.PortfolioSettings;
            BorrowerName = new LoanData(data, loan).ServicingBorrower?.FormattedName;
        }

        public string AccountNumber { get; }

        public string BorrowerName { get; }

        public DateTime ClosingDate { get => closingDate; set => SetProperty(() => ClosingDate, ref closingDate, value); }

        public ClosingSteps CurrentStep
        {
            get => currentStep;
            private set
            {
                SetProperty(() => CurrentStep, ref currentStep, value);
                OnPropertyChanged(nameof(CanGoBack));
                OnPropertyChanged(nameof(CanGoNext));
                OnPropertyChanged(nameof(CanFinish));
            }
        }

        public bool CanGoBack => CurrentStep != ClosingSteps.ClosingDate;

        public bool CanGoNext => CurrentStep != ClosingSteps.Complete;

        public bool CanFinish => CurrentStep == ClosingSteps.Complete;

        // What the loan owes on the closing day (read when the date is left).
        public double Principal => quote?.Principal ?? 0;

        public double Interest => settings.RoundCurrency((quote?.Interest ?? 0) + (quote?.DailyInterest ?? 0));

        public double Fees => quote?.Fees ?? 0;

        public double Balance => settings.RoundCurrency((quote?.OverallBalance ?? 0) + (quote?.DailyInterest ?? 0));

        public double EscrowBalance => escrowBalance;

        public double BalanceSurplus => Math.Max(0, -Balance);

        public double EscrowShortage => Math.Max(0, -EscrowBalance);

        public double EscrowSurplus => Math.Max(0, EscrowBalance);

        public LoanClosedStatuses ClosedStatus => Balance > 0 ? LoanClosedStatuses.Unsatisfied : LoanClosedStatuses.Satisfied;

        /// <summary>
        /// The principal still owed is charged off when the loan closes unsatisfied.
        /// </summary>
        public double ChargeOffAmount => ClosedStatus == LoanClosedStatuses.Unsatisfied ? Math.Max(0, Principal) : 0;

        public string Outcome => ClosedStatus == LoanClosedStatuses.Satisfied
            ? "The loan closes as satisfied."
            : "The loan closes as unsatisfied, charging off " + settings.FormatCurrency(ChargeOffAmount) + " of principal.";

        /// <summary>
        /// The steps from the date on: the pages of the surpluses and shortage there are, the
        /// overview and the confirmation.
        /// </summary>
        private IEnumerable<ClosingSteps> Steps()
        {
            yield return ClosingSteps.ClosingDate;
            if (BalanceSurplus > 0)
                yield return ClosingSteps.BalanceSurplus;
            if (EscrowShortage > 0)
                yield return ClosingSteps.EscrowShortage;
            if (EscrowSurplus > 0)
                yield return ClosingSteps.EscrowSurplus;
            yield return ClosingSteps.Overview;
            yield return ClosingSteps.Complete;
        }

        public void NextStep()
        {
            if (CurrentStep == ClosingSteps.ClosingDate)
                ReadBalances();
            CurrentStep = Steps().SkipWhile(ss => ss != CurrentStep).Skip(1).DefaultIfEmpty(ClosingSteps.Complete).First();
        }

        public void PreviousStep()
        {
            CurrentStep = Steps().TakeWhile(ss => ss != CurrentStep).DefaultIfEmpty(ClosingSteps.ClosingDate).Last();
        }

        /// <summary>
        /// The loan's balances on the closing day, with the interest accrued since it was last
        /// charged, and its escrow balance.
        /// </summary>
        private void ReadBalances()
        {
            var calculator = CalculatorManager.GetCalculator(data, data.Read<Loan>(loanID));
            quote = calculator.GetPayoffQuote(ClosingDate, settings.DefaultInterestOnDayOfClosing, false);
            escrowBalance = settings.RoundCurrency(calculator.GetAccount(AccountType.Escrow).Balance);
            foreach (string name in new[] { nameof(Principal), nameof(Interest), nameof(Fees), nameof(Balance), nameof(EscrowBalance), nameof(BalanceSurplus), nameof(EscrowShortage), nameof(EscrowSurplus), nameof(ClosedStatus), nameof(ChargeOffAmount), nameof(Outcome) })
                OnPropertyChanged(name);
        }

        /// <summary>
        /// Closes the loan on the closing date and calculates it again.
        /// </summary>
        public void Finish()
        {
            if (quote == null)
                ReadBalances();
            if (BalanceSurplus > 0)
                data.Write(new LoanAdjustment { AdjustmentID = Guid.NewGuid(), LoanID = loanID, Account = AccountType.Principal, Amount = BalanceSurplus, AdjustmentDate = ClosingDate, Description = "Balance Surplus Refunded" });
            if (EscrowShortage > 0)
                data.Write(new LoanAdjustment { AdjustmentID = Guid.NewGuid(), LoanID = loanID, Account = AccountType.Escrow, Amount = EscrowShortage, AdjustmentDate = ClosingDate, Description = "Escrow Shortage Written Off" });
            if (EscrowSurplus > 0)
                data.Write(new EscrowDisbursement { EscrowDisbrsementID = Guid.NewGuid(), LoanID = loanID, Amount = EscrowSurplus, Date = ClosingDate, State = EscrowDisbursementStates.Paid, Description = "Escrow Surplus Refunded", PayableTo = BorrowerName });
            var loan = data.Read<Loan>(loanID);
            loan.Closed = ClosedStatus;
            loan.ClosedDate = ClosingDate;
            loan.ChargeOffAmount = ChargeOffAmount;
            data.Write(loan);
            data.calculateLoan(loanID);
            CurrentStep = ClosingSteps.Complete;
        }
    }
}
