/*
 * Nine selection values numbered 0 to 8 in declaration order, with SelectedLoan as the default.
 */
namespace MoneylenderInterface.Templates
{
    public enum SelectionChoice
    {
        SelectedLoan, AllLoans, OpenLoans, ClosedLoans,
        PaymentBetweenDates, NextPaymentBetweenDates, CurrentPaymentBetweenDates, 
        LoansDue, PaymentsRecievedBetweenDates
    }
}
