using MoneylenderEntities3;
using Evlatia.Scheduling;
using System;

namespace MoneylenderInterface.NewLoan
{
    /// <summary>
    /// View model for the informal loan wizard: account number, borrower and lender, then the
    /// amount, date and optional interest. An informal loan has no payment schedule.
    /// </summary>
    public class BackplaneInformal : LoanBackplane
    {
        private double loanAmount, interestRate;
        private bool useDailyInterest;
        private ScheduleTypes interestSchedule = ScheduleTypes.Monthly;
        private DateTime loanDate = DateTime.Today;

        /// <summary>
        /// When silent is true no page is built, as with BackplaneAmortized.
        /// </summary>
        public BackplaneInformal(IPortfolioAccess provider, bool silent = false)
            : base(provider)
        {
            if (!silent)
                ShowStep(0);
        }

        protected override int StepCount => 3;

        protected override object CreatePage(int step)
        {
            switch (step)
            {
                case 0: return new LoanAccountNumber() { DataContext = this };
                case 1: return new LoanParties() { DataContext = this };
                default: return new Informal.InformalTerms() { DataContext = this };
            }
        }

        protected override double OpeningAmount => LoanAmount;
        protected override string OpeningAmountName => "loan amount";

        public double LoanAmount { get => loanAmount; set { SetValue(() => LoanAmount, ref loanAmount, value); AssignTips(); } }
        public DateTime LoanDate { get => loanDate; set => SetValue(() => LoanDate, ref loanDate, value); }
        public double InterestRate { get => interestRate; set => SetValue(() => InterestRate, ref interestRate, value); }
        public bool UseDailyInterest { get => useDailyInterest; set => SetValue(() => UseDailyInterest, ref useDailyInterest, value); }
        public ScheduleTypes InterestSchedule { get => interestSchedule; set => SetValue(() => InterestSchedule, ref interestSchedule, value); }
    }
}
