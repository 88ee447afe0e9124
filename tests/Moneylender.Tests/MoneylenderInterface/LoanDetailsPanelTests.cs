using System;
using System.Linq;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Controls;
using MoneylenderInterface.LoanRecords;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using Common = global::MoneylenderInterface.Common;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The loan details panel's commands on a loan made in a portfolio file: 1000 lent on Jan 1 2024
    /// at 12%, 88.85 due on the 1st of each month from Feb 1 (12 times), 10 days of grace. The panel
    /// listens to the portfolio's recalculations as the loan list makes it do; each dialog is
    /// answered by the test from what it edits.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class LoanDetailsPanelTests : IDisposable
    {
        static readonly DateTime Jan1 = new DateTime(2024, 1, 1), Feb1 = new DateTime(2024, 2, 1), Mar1 = new DateTime(2024, 3, 1), Apr1 = new DateTime(2024, 4, 1);
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly FilePortfolio portfolio;
        readonly Loan loan;

        public LoanDetailsPanelTests()
        {
            portfolio = files.Open("panel.mlp3");
            loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = "P-1", LoanType = LoanType.Amortized, OriginationDate = Jan1, GracePeriod = 10, DailyInterestModifier = DailyInterestModifier.Days365, PaymentCount = 12 };
            portfolio.Write(loan);
            portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = 1000, DatePaid = Jan1 });
            portfolio.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = 12, InterestType = LoanInterestTypes.AnnualRate, ScheduleType = ScheduleTypes.Monthly, FirstInstance = Jan1 });
            portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = 88.85, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = Feb1, NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 12 });
            Common.Prompt = (text, caption, askYesNo) => true;
        }

        public void Dispose()
        {
            Common.Dialog = (create, dataContext, owner) => false;
            portfolio.Close();
            files.Dispose();
        }

        void Pay(DateTime date, double amount) => portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = date, Amount = amount });

        LoanDetailsPanelVM Panel()
        {
            portfolio.calculateLoan(loan.LoanID);
            var panel = new LoanDetailsPanelVM(portfolio, portfolio.Read<Loan>(loan.LoanID), null);
            portfolio.LoanRecalculated += panel.OnLoanRecalculated;
            return panel;
        }

        Payment PaymentOn(DateTime date) => portfolio.Matches<Payment>(p => p.LoanID == loan.LoanID).Single(p => p.PaymentDate == date);

        [Fact]
        public void ANewPaymentLowersTheBalance()
        {
            var panel = Panel();
            Assert.Equal(1000, panel.Loan.PrincipalBalance);
            Common.Dialog = (create, dataContext, owner) =>
            {
                var payment = ((PaymentDialogVM)dataContext).Payment;
                payment.PaymentDate = Feb1;
                payment.Amount = 88.85;
                return true;
            };

            panel.DoSomething.Execute("PaymentNew");

            // 10.00 of interest, 78.85 of principal.
            Assert.Equal(921.15, panel.Loan.PrincipalBalance, 2);
            Assert.Contains(panel.Payments, row => row.Payment != null && row.Payment.Amount == 88.85);
        }

        [Fact]
        public void PaymentsChosenTogetherInTheHistoryAreDeletedTogether()
        {
            Pay(Feb1, 88.85);
            Pay(Mar1, 88.85);
            Pay(Apr1, 88.85);
            var panel = Panel();
            var chosen = panel.Payments.Where(row => row.Payment != null && row.Payment.PaymentDate != Apr1).ToList();
            panel.SelectedPayment = chosen[0];
            panel.SelectedPayments = chosen.Select(row => row.Payment).ToList();

            panel.DoSomething.Execute("PaymentDelete");

            Assert.Equal(Apr1, portfolio.Matches<Payment>(p => p.LoanID == loan.LoanID).Single().PaymentDate);
            Assert.Equal(new[] { Apr1 }, panel.Payments.Where(row => row.Payment != null).Select(row => row.Payment.PaymentDate));
        }

        [Fact]
        public void ALateFeeIsChargedAfterTheGracePeriod()
        {
            Pay(Feb1, 88.85);
            Pay(new DateTime(2024, 3, 20), 88.85);
            var panel = Panel();
            Common.Dialog = (create, dataContext, owner) =>
            {
                var fee = ((LoanLateFeeVM)dataContext).Fee;
                fee.FeeAmount = 25;
                fee.FeeType = LateFeeTypes.FixedAmount;
                fee.EffectiveDate = Jan1;
                return true;
            };

            panel.DoSomething.Execute("LateFeeNew");

            Assert.Equal(25, panel.LateFeeSettings.Single().FeeAmount);
            // Due Mar 1, 10 days of grace: the fee comes on Mar 11 and the Mar 20 payment pays it first.
            Assert.Equal(25, PaymentOn(new DateTime(2024, 3, 20)).Fees);
            Assert.Contains(panel.Payments, row => row.Late && row.Description == "Late fee on " + new DateTime(2024, 3, 11).ToShortDateString());
        }

        [Fact]
        public void AWaivedLateFeeIsShownWaivedAndNoLongerDue()
        {
            portfolio.Write(new LoanLateFeeSetting { LateFeeID = Guid.NewGuid(), LoanID = loan.LoanID, FeeAmount = 25, FeeType = LateFeeTypes.FixedAmount, EffectiveDate = Jan1 });
            Pay(Feb1, 88.85);
            Pay(new DateTime(2024, 3, 20), 88.85);
            var panel = Panel();
            panel.SelectedAccount = AccountType.AmountDue;
            panel.SelectedTransaction = panel.Transactions.Single(t => t.SourceRecordType == RecordID.LoanLateFeeSetting && t.TransactionDate == new DateTime(2024, 3, 11));

            panel.DoSomething.Execute("TransactionCommand");

            var fee = panel.Payments.Single(row => row.Late && row.Description.StartsWith("Late fee on " + new DateTime(2024, 3, 11).ToShortDateString()));
            Assert.True(fee.Waived);
            Assert.EndsWith(" (waived)", fee.Description);
            Assert.Equal(0, PaymentOn(new DateTime(2024, 3, 20)).Fees);
        }

        [Fact]
        public void ANewRateFromMarch1ChangesTheInterestFromThen()
        {
            Pay(Feb1, 88.85); Pay(Mar1, 88.85); Pay(Apr1, 88.85);
            var panel = Panel();
            Assert.Equal(8.41, PaymentOn(Apr1).Interest, 2);
            Common.Dialog = (create, dataContext, owner) =>
            {
                // The rate dialog's view model is the program's own (InterestVM); its setting is read
                // as the dialog binds it.
                var rate = (LoanInterestSetting)dataContext.GetType().GetProperty("Interest").GetValue(dataContext);
                rate.Rate = 24;
                rate.FirstInstance = Mar1;
                return true;
            };

            panel.DoSomething.Execute("InterestRateNew");

            Assert.Equal(new[] { 12.0, 24.0 }, panel.InterestRateSettings.Select(r => r.Rate));
            // 841.51 at 2% a month instead of 1%.
            Assert.Equal(16.83, PaymentOn(Apr1).Interest, 2);
            Assert.Equal(9.21, PaymentOn(Mar1).Interest, 2);
        }

        /// <summary>
        /// Paid on Feb 1 and Apr 1 only: the history shows both payments, newest first, with the
        /// missed Mar 1 due date between them, and the later due dates without a payment as one row.
        /// </summary>
        [Fact]
        public void TheHistoryListsPaymentsAndMissedDueDates()
        {
            Pay(Feb1, 88.85); Pay(Apr1, 88.85);

            var rows = Panel().Payments;

            Assert.Equal(4, rows.Count);
            Assert.True(rows[0].Missed);
            Assert.Equal("No payments for the " + new DateTime(2024, 5, 1).ToShortDateString() + " due date and 8 more", rows[0].Description);
            Assert.Equal(Apr1, rows[1].Payment.PaymentDate);
            Assert.Equal("No payments for the " + Mar1.ToShortDateString() + " due date", rows[2].Description);
            Assert.Equal(Feb1, rows[3].Payment.PaymentDate);
        }

        /// <summary>
        /// A folder cannot go inside its own subfolder; it can go back to the top.
        /// </summary>
        [Fact]
        public void AnAttachmentFolderMovesAnywhereButIntoItself()
        {
            var outer = new AttachmentFolder { AttachmentFolderID = Guid.NewGuid(), LoanID = loan.LoanID, Name = "Deeds" };
            var inner = new AttachmentFolder { AttachmentFolderID = Guid.NewGuid(), LoanID = loan.LoanID, Name = "Scans", ParentFolderID = outer.AttachmentFolderID };
            portfolio.Write(outer);
            portfolio.Write(inner);
            portfolio.Write(new Attachment { AttachmentID = Guid.NewGuid(), LoanID = loan.LoanID, FileName = "deed.pdf", AttachmentFolderID = inner.AttachmentFolderID, Data = new byte[] { 1 } });
            var panel = Panel();

            panel.EditFolderDestination(outer, inner.AttachmentFolderID);
            Assert.Equal(Guid.Empty, portfolio.Read<AttachmentFolder>(outer.AttachmentFolderID).ParentFolderID);

            panel.EditFolderDestination(inner, Guid.Empty);
            Assert.Equal(Guid.Empty, portfolio.Read<AttachmentFolder>(inner.AttachmentFolderID).ParentFolderID);
        }

        /// <summary>
        /// An attachment of an executable type is not written out and opened: the user is told to
        /// export it instead.
        /// </summary>
        [Fact]
        public void AnExecutableAttachmentIsNotOpened()
        {
            portfolio.Write(new Attachment { AttachmentID = Guid.NewGuid(), LoanID = loan.LoanID, FileName = "Invoice.SCR", Data = new byte[] { 1 } });
            var panel = Panel();
            var shown = new System.Collections.Generic.List<string>();
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };

            panel.SelectedAttachment = panel.Attachments.Single(a => !a.IsGroup);
            panel.OpenSelectedAttachment();

            Assert.Contains(shown, text => text.Contains("potentially dangerous file type"));
        }

        /// <summary>
        /// A listed setting whose borrower is missing cannot be made primary: the real primary
        /// borrower stays primary and nothing throws.
        /// </summary>
        [Fact]
        public void ABorrowerSettingWithoutItsBorrowerIsNotMadePrimary()
        {
            var lee = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" };
            portfolio.Write(lee);
            var leeSetting = new LoanBorrowerSetting { LoanBorrowerID = Guid.NewGuid(), LoanID = loan.LoanID, BorrowerID = lee.BorrowerID, IsPrimary = true };
            var orphan = new LoanBorrowerSetting { LoanBorrowerID = Guid.NewGuid(), LoanID = loan.LoanID, BorrowerID = Guid.NewGuid() };
            portfolio.Write(leeSetting);
            portfolio.Write(orphan);
            var panel = Panel();

            panel.SelectedBorrower = panel.BorrowerSettings.Single(b => b.Borrower == null);
            panel.DoSomething.Execute("BorrowerPrimary");

            Assert.True(portfolio.Read<LoanBorrowerSetting>(leeSetting.LoanBorrowerID).IsPrimary);
            Assert.False(portfolio.Read<LoanBorrowerSetting>(orphan.LoanBorrowerID).IsPrimary);
        }
    }
}
