using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.LoanRecords;

namespace MoneylenderInterface.ViewModels.Loans
{
    /// <summary>
    /// A regular payment schedule as a RegularPaymentDialog edits it; its amount can be taken from
    /// the payment calculator.
    /// </summary>
    public class RegularPaymentVM : ViewModelBase
    {
        private readonly IPortfolioAccess portfolio;
        private LoanPaymentSetting setting;
        private RelayCommand doSomething;

        public RegularPaymentVM(IPortfolioAccess portfolio, LoanPaymentSetting setting)
        {
            this.portfolio = portfolio;
            Setting = setting;
        }

        public LoanPaymentSetting Setting { get => setting; set => SetProperty(() => Setting, ref setting, value); }

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(Execute));

        /// <summary>
        /// "Calculator" works out the payments for the loan's principal balance at the rate in force
        /// when the schedule starts, over the schedule's count (or the loan's), and takes the amount
        /// chosen.
        /// </summary>
        private void Execute(object parameter)
        {
            if ((string)parameter != "Calculator")
                return;
            var loan = new LoanData(portfolio, Setting.LoanID);
            var model = new RegularPaymentCalculatorModel(portfolio.PortfolioSettings)
            {
                Balance = loan.Loan.PrincipalBalance,
                Rate = loan.Rates.LastOrDefault(r => r.FirstInstance <= Setting.FirstInstance)?.Rate ?? loan.Rates.FirstOrDefault()?.Rate ?? 0,
                PaymentSchedule = Setting.ScheduleType,
                PaymentCount = Setting.OccurrenceCount > 0 ? Setting.OccurrenceCount : loan.Loan.PaymentCount,
                Modifier = loan.Loan.DailyInterestModifier,
            };
            model.Calculate();
            if (Common.ShowDialog(() => new RegularPaymentCalculator(), model) == true && model.IsAmountSelected)
            {
                Setting.PaymentAmount = model.SelectedAmount;
                OnPropertyChanged(() => Setting);
            }
        }
    }
}
