using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Evlatia.Scheduling;
using System;

namespace MoneylenderInterface.NewLoan
{
    /// <summary>
    /// View model for the cash, payday and title loan wizard: account number, borrower and
    /// lender, the terms (amount, interest, calculation engine and payments), then late fees.
    /// </summary>
    public class BackplaneCash : LoanBackplane
    {
        private double principal, interestRate, paymentAmount, lateFeeAmount;
        private DateTime openDate = DateTime.Today, firstPayment = DateTime.Today;
        private int paymentCount, gracePeriod;
        private ScheduleTypes paymentSchedule = ScheduleTypes.Monthly;
        private LoanInterestTypes interestType;
        private LoanType cashLoanEngine = LoanType.Payday;
        private bool usePortfolioGrace, chargeLateFee;
        private LateFeeTypes lateFeeType;

        /// <summary>
        /// When silent is true no page is built, as with BackplaneAmortized.
        /// </summary>
        public BackplaneCash(IPortfolioAccess provider, bool silent = false)
            : base(provider)
        {
            if (!silent)
                ShowStep(0);
        }

        protected override int StepCount => 4;

        protected override object CreatePage(int step)
        {
            switch (step)
            {
                case 0: return new LoanAccountNumber() { DataContext = this };
                case 1: return new LoanParties() { DataContext = this };
                case 2: return new Cash.CashTerms() { DataContext = this };
                default: return new LoanLateFee() { DataContext = this };
            }
        }

        protected override double OpeningAmount => PrincipalAmount;
        protected override string OpeningAmountName => "principal";

        public double PrincipalAmount { get => principal; set { SetValue(() => PrincipalAmount, ref principal, value); AssignTips(); } }
        public DateTime OpenDate { get => openDate; set => SetValue(() => OpenDate, ref openDate, value); }
        public double InterestRate { get => interestRate; set => SetValue(() => InterestRate, ref interestRate, value); }
        public LoanInterestTypes InterestType { get => interestType; set => SetValue(() => InterestType, ref interestType, value); }
        public LoanType CashLoanEngine { get => cashLoanEngine; set => SetValue(() => CashLoanEngine, ref cashLoanEngine, value); }
        public ScheduleTypes PaymentSchedule { get => paymentSchedule; set => SetValue(() => PaymentSchedule, ref paymentSchedule, value); }
        public int PaymentCount { get => paymentCount; set => SetValue(() => PaymentCount, ref paymentCount, value); }
        public DateTime FirstPayment { get => firstPayment; set => SetValue(() => FirstPayment, ref firstPayment, value); }
        public double PaymentAmount { get => paymentAmount; set => SetValue(() => PaymentAmount, ref paymentAmount, value); }
        public bool UsePortfolioGrace { get => usePortfolioGrace; set => SetValue(() => UsePortfolioGrace, ref usePortfolioGrace, value); }
        public int GracePeriod { get => gracePeriod; set => SetValue(() => GracePeriod, ref gracePeriod, value); }
        public bool ChargeLateFee { get => chargeLateFee; set => SetValue(() => ChargeLateFee, ref chargeLateFee, value); }
        public LateFeeTypes LateFeeType { get => lateFeeType; set => SetValue(() => LateFeeType, ref lateFeeType, value); }
        public double LateFeeAmount { get => lateFeeAmount; set => SetValue(() => LateFeeAmount, ref lateFeeAmount, value); }
    }
}
