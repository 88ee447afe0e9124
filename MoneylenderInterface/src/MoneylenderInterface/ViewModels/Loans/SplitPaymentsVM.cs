using System;
using System.Collections.ObjectModel;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.ViewModels.Loans
{
    /// <summary>
    /// One amount received, entered as several payments of the loan (each with its own date, amount
    /// and type), for a SplitPayments dialog. The caller saves the payments when accepted.
    /// </summary>
    public class SplitPaymentsVM : ViewModelBase
    {
        private readonly Loan loan;
        private Payment selectedPayment;
        private RelayCommand doSomething;

        public SplitPaymentsVM(IPortfolioAccess portfolio, Loan loan)
        {
            this.loan = loan;
            Payments = new ObservableCollection<Payment>();
        }

        public ObservableCollection<Payment> Payments { get; }

        public Payment SelectedPayment { get => selectedPayment; set => SetProperty(() => SelectedPayment, ref selectedPayment, value); }

        /// <summary>
        /// The total of the payments entered.
        /// </summary>
        public double Total => Payments.Sum(p => p.Amount);

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(Execute));

        /// <summary>
        /// "Add" adds a payment dated today (or the day after the last one), "Remove" removes the
        /// selected one.
        /// </summary>
        private void Execute(object parameter)
        {
            switch ((string)parameter)
            {
                case "Add":
                    var date = Payments.Count == 0 ? DateTime.Today : Payments.Max(p => p.PaymentDate).AddDays(1);
                    SelectedPayment = new Payment { LoanID = loan.LoanID, PaymentDate = date, PaymentType = Common.currentSettings.PaymentDefaultType };
                    Payments.Add(SelectedPayment);
                    break;
                case "Remove":
                    if (SelectedPayment != null)
                        Payments.Remove(SelectedPayment);
                    break;
            }
            OnPropertyChanged(() => Total);
        }
    }
}
