using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.ViewModels.Loans
{
    /// <summary>
    /// All of a loan's payments in date order, for deleting several at once (ManagePaymentsDialog).
    /// </summary>
    public class ManagePaymentsVM : ViewModelBase
    {
        private readonly IPortfolioAccess portfolio;
        private readonly Loan loan;
        private List<Payment> payments;
        private List<Payment> selectedPayments = new List<Payment>();
        private RelayCommand doSomething;

        public ManagePaymentsVM(IPortfolioAccess portfolio, Loan loan)
        {
            this.portfolio = portfolio;
            this.loan = loan;
            Payments = new LoanData(portfolio, loan).Payments;
        }

        public List<Payment> Payments { get => payments; set => SetProperty(() => Payments, ref payments, value); }

        /// <summary>
        /// The payments selected in the list, set by the view.
        /// </summary>
        public List<Payment> SelectedPayments { get => selectedPayments; set => SetProperty(() => SelectedPayments, ref selectedPayments, value ?? new List<Payment>()); }

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(Execute));

        /// <summary>
        /// "Delete" deletes the selected payments, once confirmed, and recalculates the loan from the
        /// earliest of them.
        /// </summary>
        private void Execute(object parameter)
        {
            if ((string)parameter != "Delete" || SelectedPayments.Count == 0)
                return;
            if (!Common.Confirm("Are you sure you want to permanently delete these " + SelectedPayments.Count + " payments?", "Confirm Delete"))
                return;
            DateTime from = SelectedPayments.Min(p => p.PaymentDate);
            foreach (var payment in SelectedPayments)
                portfolio.Delete(payment);
            portfolio.calculateLoan(loan.LoanID, from);
            SelectedPayments = new List<Payment>();
            Payments = new LoanData(portfolio, loan).Payments;
        }
    }
}
