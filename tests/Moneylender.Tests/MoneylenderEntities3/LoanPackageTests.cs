using System;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Xunit;

namespace Moneylender.Tests.MoneylenderEntities3
{
    [Collection("Portfolio files")]
    public class LoanPackageTests
    {
        [Fact]
        public void ALoanPackageMovesALoanWithItsRecordsIntoAnotherPortfolio()
        {
            using (var files = new PortfolioFiles())
            {
                var source = files.Open("source.mlp3");
                var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" };
                var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
                source.Write(borrower);
                source.Write(lender);
                var loan = PortfolioFiles.AddLoan(source, borrower, lender, "A-1");
                var payment = new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = new DateTime(2024, 2, 15), Amount = 250 };
                var part = new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = new DateTime(2024, 2, 15), Amount = 20, ParentID = payment.PaymentID };
                source.Write(payment);
                source.Write(part);
                var folder = new AttachmentFolder { AttachmentFolderID = Guid.NewGuid(), LoanID = loan.LoanID, Name = "Scans" };
                var attachment = new Attachment { AttachmentID = Guid.NewGuid(), LoanID = loan.LoanID, AttachmentFolderID = folder.AttachmentFolderID, FileName = "deed.pdf", Data = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray() };
                source.Write(folder);
                source.Write(attachment);
                attachment.WriteRecordBinaries(source);
                source.SetCustomValue(RecordID.Loan, loan.LoanID, "Collateral", "2012 pickup");

                var target = files.Open("target.mlp3", "other");
                Guid copyID = source.copyLoan(loan.LoanID, target, false);
                var kept = files.Open("kept.mlp3");
                Guid keptID = source.copyLoan(loan.LoanID, kept, true);
                kept.Close();
                target.Close();
                target = files.Open("target.mlp3", "other");

                Assert.NotEqual(loan.LoanID, copyID);
                Assert.Equal(loan.LoanID, keptID);
                var copy = target.GetDetails(copyID);
                Assert.Equal("A-1", copy.Loan.AccountNumber);
                Assert.Equal("Lee", copy.ServicingBorrower.LastName);
                Assert.Equal("First Lending", copy.ServicingLender.Company);
                Assert.Equal(6.5, copy.Rates.Single().Rate);
                Assert.Equal(250, copy.RegularPayments.Single().PaymentAmount);
                var copiedPayments = copy.Payments.OrderByDescending(p => p.Amount).ToList();
                Assert.Equal(new[] { 250.0, 20.0 }, copiedPayments.Select(p => p.Amount));
                Assert.DoesNotContain(copiedPayments, p => p.PaymentID == payment.PaymentID);
                Assert.Equal(copiedPayments[0].PaymentID, copiedPayments[1].ParentID);
                var copiedAttachment = target.Matches<Attachment>(a => a.LoanID == copyID).Single();
                Assert.Equal(target.Matches<AttachmentFolder>(f => f.LoanID == copyID).Single().AttachmentFolderID, copiedAttachment.AttachmentFolderID);
                copiedAttachment.ReadRecordBinaries(target);
                Assert.Equal(attachment.Data, copiedAttachment.Data);
                Assert.Equal("2012 pickup", target.GetCustomValue(RecordID.Loan, copyID, "Collateral"));
                Assert.Equal(2, source.Matches<Payment>(p => p.LoanID == loan.LoanID).Length);
                target.Close();
                source.Close();
            }
        }

        [Fact]
        public void DeletingALoanRemovesWhatBelongsToItAndNothingElse()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("delete.mlp3");
                var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" };
                var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
                portfolio.Write(borrower);
                portfolio.Write(lender);
                var gone = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-1");
                var kept = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-2");
                var account = new LoanAccount { AccountID = Guid.NewGuid(), LoanID = gone.LoanID, AccountType = AccountType.Principal };
                portfolio.Write(account);
                portfolio.Write(new LoanTransaction { TransactionID = Guid.NewGuid(), AccountID = account.AccountID, Amount = 1000, TransactionDate = gone.OriginationDate });
                portfolio.SetCustomValue(RecordID.Loan, gone.LoanID, "Collateral", "boat");
                Guid deleted = Guid.Empty;
                portfolio.LoanDeleted += id => deleted = id;

                portfolio.deleteLoan(gone.LoanID);

                Assert.Equal(gone.LoanID, deleted);
                Assert.Null(portfolio.Read<Loan>(gone.LoanID));
                Assert.Empty(portfolio.Matches<LoanBorrowerSetting>(s => s.LoanID == gone.LoanID));
                Assert.Empty(portfolio.Matches<LoanPaymentSetting>(s => s.LoanID == gone.LoanID));
                Assert.Empty(portfolio.GetTransactions(account.AccountID));
                Assert.Null(portfolio.GetCustomValue(RecordID.Loan, gone.LoanID, "Collateral"));
                Assert.NotNull(portfolio.Read<Loan>(kept.LoanID));
                Assert.Single(portfolio.Matches<LoanInterestSetting>(s => s.LoanID == kept.LoanID));
                Assert.NotNull(portfolio.Read<Borrower>(borrower.BorrowerID));
                portfolio.Close();
            }
        }
    }
}
