using System;
using AutoPayIntercom;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The portfolio's enrolment with the AutoPay service (AutoPayIntercom): the portfolio's key is
    /// kept in its settings (AutoPayToken), and a loan is enrolled by sending the service its
    /// servicing lender, its primary borrower and the loan.
    /// </summary>
    public partial class FilePortfolio
    {
        public EnrollmentResponse AutoPayEnrollPortfolio(string userName, string password)
        {
            using (var client = new AutoPayClient(PortfolioID, settings.AutoPayToken))
            {
                var response = client.Enroll(userName, password, out byte[] key);
                if (response == EnrollmentResponse.SuccessNeedR2 || response == EnrollmentResponse.PortfolioSuccess)
                {
                    if (key != null && key.Length > 0)
                        settings.AutoPayToken = key;
                    settings.EnableAutoPay = true;
                    PortfolioSettings = settings;
                }
                return response;
            }
        }

        public bool AutoPayEnrollLoan(Guid loanID, out string message)
        {
            var loan = new LoanData(this, loanID);
            message = CheckAutoPay(loan);
            if (message != null)
                return false;
            var lender = loan.ServicingLender;
            var borrower = loan.ServicingBorrower;
            using (var client = new AutoPayClient(PortfolioID, settings.AutoPayToken))
            {
                var response = client.AddLender(new AutoPayLender
                {
                    LenderID = lender.LenderID, PortfolioID = PortfolioID, Company = lender.Company, ServicePhone = lender.ServicePhone,
                    Email = lender.EmailAddress, Address = lender.MailingAddress, Address2 = lender.MailingAddress2, City = lender.MailingCity,
                    State = lender.MailingState, Zip = lender.MailingPostalCode, Country = lender.MailingCountry, TaxID = lender.TaxID,
                    OverrideBank = lender.OverrideBank, AccountNumber = lender.BankAccountNumber, RoutingNumber = lender.BankRoutingNumber,
                    AccountHolderName = lender.AccountHolderName, BankIsChecking = lender.BankIsChecking, BankIsBusiness = lender.BankIsBusiness
                });
                if (response == AddPaymentResponses.Success)
                    response = client.AddBorrower(ToAutoPay(borrower));
                if (response == AddPaymentResponses.Success)
                    response = client.AddLoan(new AutoPayLoan { LoanID = loanID, PortfolioID = PortfolioID, BorrowerID = borrower.BorrowerID, LenderID = lender.LenderID });
                if (response != AddPaymentResponses.Success)
                {
                    message = "AutoPay did not take the loan (" + response + ").";
                    return false;
                }
            }
            loan.Loan.AutoPaymentEnabled = true;
            Write(loan.Loan);
            return true;
        }

        /// <summary>
        /// Sends the loan's primary borrower to AutoPay again, which invites the borrower.
        /// </summary>
        public bool AutoPayReInvite(Guid loanID)
        {
            var loan = new LoanData(this, loanID);
            if (CheckAutoPay(loan) != null)
                return false;
            using (var client = new AutoPayClient(PortfolioID, settings.AutoPayToken))
                return client.AddBorrower(ToAutoPay(loan.ServicingBorrower)) == AddPaymentResponses.Success;
        }

        private string CheckAutoPay(LoanData loan)
        {
            if (!settings.EnableAutoPay)
                return "This portfolio is not enrolled in AutoPay.";
            if (loan.Loan == null || loan.ServicingBorrower == null || loan.ServicingLender == null)
                return "The loan needs a primary borrower and a servicing lender.";
            return null;
        }

        private AutoPayBorrower ToAutoPay(Borrower borrower)
        {
            return new AutoPayBorrower
            {
                BorrowerID = borrower.BorrowerID, PortfolioID = PortfolioID, FirstName = borrower.FirstName, LastName = borrower.LastName,
                Company = borrower.Company, Email = borrower.EmailAddress, Address = borrower.MailingAddress, Address2 = borrower.MailingAddress2,
                City = borrower.MailingCity, State = borrower.MailingState, Zip = borrower.MailingPostalCode, Country = borrower.MailingCountry,
                Phone = borrower.DayPhone
            };
        }
    }
}
