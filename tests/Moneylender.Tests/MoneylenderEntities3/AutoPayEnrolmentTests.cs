using System;
using AutoPayIntercom;
using MoneylenderEntities3.Records;
using Xunit;

namespace Moneylender.Tests.MoneylenderEntities3
{
    [Collection("Portfolio files")]
    public class AutoPayEnrolmentTests
    {
        [Fact]
        public void AnEnrolledPortfolioKeepsItsKeyAndEnrolsLoansWithTheirParties()
        {
            // The AutoPay stand-in the AutoPay tests start (AUTOPAY_SERVER points at it).
            global::Moneylender.Tests.AutoPayIntercom.EnrolledPortfolio.Server.AddMember("lender@example.com", "pw");
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("autopay.mlp3");
                var borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Ann", LastName = "Lee" };
                var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
                portfolio.Write(borrower);
                portfolio.Write(lender);
                var loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-1");

                Assert.False(portfolio.AutoPayEnrollLoan(loan.LoanID, out string message));
                Assert.Equal("This portfolio is not enrolled in AutoPay.", message);
                Assert.Equal(EnrollmentResponse.BadLogin, portfolio.AutoPayEnrollPortfolio("lender@example.com", "wrong"));
                Assert.False(portfolio.PortfolioSettings.EnableAutoPay);
                Assert.Equal(EnrollmentResponse.SuccessNeedR2, portfolio.AutoPayEnrollPortfolio("lender@example.com", "pw"));
                portfolio.Close();

                portfolio = files.Open("autopay.mlp3");
                Assert.True(portfolio.PortfolioSettings.EnableAutoPay);
                Assert.Equal(32, portfolio.PortfolioSettings.AutoPayToken.Length);
                Assert.True(portfolio.AutoPayEnrollLoan(loan.LoanID, out message), message);
                Assert.True(portfolio.Read<Loan>(loan.LoanID).AutoPaymentEnabled);
                Assert.True(portfolio.AutoPayReInvite(loan.LoanID));
                portfolio.Close();
            }
        }
    }
}
