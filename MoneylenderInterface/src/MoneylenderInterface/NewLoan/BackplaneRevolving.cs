using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Evlatia.Scheduling;
using System;

namespace MoneylenderInterface.NewLoan
{
    /// <summary>
    /// View model for the line-of-credit wizard: account number, borrower and lender, the line
    /// (limit, opening draw, interest), its payments, then late fees. WizardManager.WriteToLoan
    /// turns it into the loan's records.
    /// </summary>
    public class BackplaneRevolving : LoanBackplane
    {
        private double creditLimit, interestRate, minimumInterest, fixedPayment, fixedAdditional, initialDraw, lateFeeAmount;
        private bool useDailyInterest, noInterestIfPaid, basedOnInterest, usePortfolioGrace, chargeLateFee;
        private ScheduleTypes cycleSchedule = ScheduleTypes.Monthly;
        private DateTime openDate = DateTime.Today, drawDate = DateTime.Today;
        private int gracePeriod;
        private LateFeeTypes lateFeeType;

        /// <summary>
        /// When silent is true no page is built, as with BackplaneAmortized.
        /// </summary>
        public BackplaneRevolving(IPortfolioAccess provider, bool silent = false)
            : base(provider)
        {
            if (!silent)
                ShowStep(0);
        }

        protected override int StepCount => 5;

        protected override object CreatePage(int step)
        {
            switch (step)
            {
                case 0: return new LoanAccountNumber() { DataContext = this };
                case 1: return new LoanParties() { DataContext = this };
                case 2: return new Revolving.CreditLine() { DataContext = this };
                case 3: return new Revolving.LinePayments() { DataContext = this };
                default: return new LoanLateFee() { DataContext = this };
            }
        }

        protected override double OpeningAmount => CreditLimit;
        protected override string OpeningAmountName => "credit limit";

        public double CreditLimit { get => creditLimit; set { SetValue(() => CreditLimit, ref creditLimit, value); AssignTips(); } }
        public DateTime OpenDate { get => openDate; set => SetValue(() => OpenDate, ref openDate, value); }
        public double InitialDraw { get => initialDraw; set => SetValue(() => InitialDraw, ref initialDraw, value); }
        public DateTime DrawDate { get => drawDate; set => SetValue(() => DrawDate, ref drawDate, value); }
        public double InterestRate { get => interestRate; set => SetValue(() => InterestRate, ref interestRate, value); }
        public bool UseDailyInterest { get => useDailyInterest; set => SetValue(() => UseDailyInterest, ref useDailyInterest, value); }
        public double MinimumInterest { get => minimumInterest; set => SetValue(() => MinimumInterest, ref minimumInterest, value); }
        public bool NoInterestIfPaid { get => noInterestIfPaid; set => SetValue(() => NoInterestIfPaid, ref noInterestIfPaid, value); }
        public ScheduleTypes CycleSchedule { get => cycleSchedule; set => SetValue(() => CycleSchedule, ref cycleSchedule, value); }
        public bool BasedOnInterest { get => basedOnInterest; set => SetValue(() => BasedOnInterest, ref basedOnInterest, value); }
        public double FixedPaymentAmount { get => fixedPayment; set => SetValue(() => FixedPaymentAmount, ref fixedPayment, value); }
        public double FixedAdditional { get => fixedAdditional; set => SetValue(() => FixedAdditional, ref fixedAdditional, value); }
        public bool UsePortfolioGrace { get => usePortfolioGrace; set => SetValue(() => UsePortfolioGrace, ref usePortfolioGrace, value); }
        public int GracePeriod { get => gracePeriod; set => SetValue(() => GracePeriod, ref gracePeriod, value); }
        public bool ChargeLateFee { get => chargeLateFee; set => SetValue(() => ChargeLateFee, ref chargeLateFee, value); }
        public LateFeeTypes LateFeeType { get => lateFeeType; set => SetValue(() => LateFeeType, ref lateFeeType, value); }
        public double LateFeeAmount { get => lateFeeAmount; set => SetValue(() => LateFeeAmount, ref lateFeeAmount, value); }
    }
}
