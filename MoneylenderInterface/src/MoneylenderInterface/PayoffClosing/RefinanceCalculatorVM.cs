using System;
using System.Linq;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// The refinance calculator: a new loan that pays off this one, at a new rate over a new term
    /// of monthly payments, for the payoff amount or more (the rest goes to the borrower).
    /// Refinance writes the new loan and the old loan's payoff payment.
    /// </summary>
    public class RefinanceCalculatorVM : ViewModelBase
    {
        /// <summary>
        /// The new loan's principal that pays off the old loan; the ACH disbursement leaves
        /// principal of this description out.
        /// </summary>
        public const string PayoffDescription = "Payoff Refinanced Loan";

        private readonly LoanData details;
        private readonly Preferences settings;
        private double payoffAmount;
        private double newRate;
        private double newLoanAmount;
        private int term;
        private double newPayment;
        private double totalInterest;

        public RefinanceCalculatorVM(LoanData details)
        {
            this.details = details;
            settings = details.Access.PortfolioSettings;
            payoffAmount = CalculatorManager.GetCalculator(details.Access, details.Loan).GetPayoffQuote(DateTime.Today, settings.DefaultInterestOnDayOfClosing, false).TotalPayoff;
            newLoanAmount = payoffAmount;
            newRate = details.Rates.LastOrDefault(rr => rr.FirstInstance <= DateTime.Today)?.Rate ?? 0;
            term = Math.Max(1, details.DueDates.Count(dd => dd > DateTime.Today));
            Recalculate();
        }

        /// <summary>
        /// The new loan, once Refinance has written it.
        /// </summary>
        public Guid NewLoanID { get; private set; }

        public double PayoffAmount { get => payoffAmount; set { if (SetProperty(() => PayoffAmount, ref payoffAmount, value)) NewLoanAmount = value; } }

        public double NewRate { get => newRate; set { if (SetProperty(() => NewRate, ref newRate, value)) Recalculate(); } }

        public double NewLoanAmount { get => newLoanAmount; set { if (SetProperty(() => NewLoanAmount, ref newLoanAmount, value)) Recalculate(); } }

        /// <summary>
        /// The number of monthly payments.
        /// </summary>
        public int Term { get => term; set { if (SetProperty(() => Term, ref term, value)) Recalculate(); } }

        public double NewPayment { get => newPayment; private set => SetProperty(() => NewPayment, ref newPayment, value); }

        public double TotalInterest { get => totalInterest; private set => SetProperty(() => TotalInterest, ref totalInterest, value); }

        private void Recalculate()
        {
            if (Term < 1)
                return;
            NewPayment = CalculatorManager.CalculatePaymentAmount(NewLoanAmount, NewRate, ScheduleTypes.Monthly, Term, details.Loan.DailyInterestModifier, settings.CurrencyPrecision, settings.InterestModifier);
            TotalInterest = settings.RoundCurrency(NewPayment * Term - NewLoanAmount);
        }

        /// <summary>
        /// Writes the new loan today, for the same borrowers and lenders, with the new rate and
        /// payments; its principal pays off the old loan, which gets the payoff payment. Both are
        /// calculated.
        /// </summary>
        public void Refinance()
        {
            IPortfolioAccess data = details.Access;
            Loan old = details.Loan;
            DateTime today = DateTime.Today;
            var loan = new Loan
            {
                LoanID = Guid.NewGuid(),
                AccountNumber = data.nextAccountNumber(),
                Closed = LoanClosedStatuses.Open,
                LoanType = old.LoanType == LoanType.AmortizedDailyInterest ? LoanType.AmortizedDailyInterest : LoanType.Amortized,
                DailyInterestModifier = old.DailyInterestModifier,
                CompoundingInterest = old.CompoundingInterest,
                GracePeriod = old.GracePeriod,
                Collateral = old.Collateral,
                OriginationDate = today,
                PaymentCount = Term,
                IsRefinance = true
            };
            data.Write(loan);
            foreach (var setting in details.BorrowerSettings)
            {
                var borrower = new LoanBorrowerSetting();
                Evlatia.Common.CopyProperties(setting, borrower);
                borrower.LoanBorrowerID = Guid.NewGuid();
                borrower.LoanID = loan.LoanID;
                data.Write(borrower);
            }
            foreach (var setting in details.LenderSettings)
            {
                var lender = new LoanLenderSetting();
                Evlatia.Common.CopyProperties(setting, lender);
                lender.LoanLenderID = Guid.NewGuid();
                lender.LoanID = loan.LoanID;
                data.Write(lender);
            }
            var rate = new LoanInterestSetting { InterestType = LoanInterestTypes.AnnualRate };
            var oldRate = details.Rates.LastOrDefault();
            if (oldRate != null)
                Evlatia.Common.CopyProperties(oldRate, rate);
            rate.LoanInterestID = Guid.NewGuid();
            rate.LoanID = loan.LoanID;
            rate.Rate = NewRate;
            rate.FirstInstance = today;
            rate.NoEnd = ScheduleEndTypes.NoEnd;
            data.Write(rate);
            data.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = NewPayment, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = today.AddMonths(1), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = Term });
            data.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = PayoffAmount, DatePaid = today, Description = PayoffDescription, ShouldDisburse = false });
            if (NewLoanAmount > PayoffAmount)
                data.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = settings.RoundCurrency(NewLoanAmount - PayoffAmount), DatePaid = today, Description = "Loan Disbursed" });
            data.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = old.LoanID, PaymentDate = today, Amount = PayoffAmount, PaymentType = PaymentTypes.Payoff, Description = "Refinanced as " + loan.AccountNumber });
            data.calculateLoan(old.LoanID);
            data.calculateLoan(loan.LoanID);
            NewLoanID = loan.LoanID;
        }
    }
}
