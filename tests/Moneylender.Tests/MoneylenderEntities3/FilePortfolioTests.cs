using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.ListOfLoans;
using MoneylenderEntities3.Records;
using Xunit;
using Limits = MoneylenderEntities3.Common.Limits;

namespace Moneylender.Tests.MoneylenderEntities3
{
    [Collection("Portfolio files")]
    public class FilePortfolioTests
    {
        [Fact]
        public void ALoanWrittenWithItsPartiesIsFoundByBorrowerAfterReopeningWithThePassword()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("book.mlp3", "s3cret");
                var borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Ann", LastName = "Lee", EmailAddress = "ann@example.com" };
                var other = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Other" };
                var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
                portfolio.Write(borrower);
                portfolio.Write(other);
                portfolio.Write(lender);
                var first = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-1");
                var second = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-2");
                PortfolioFiles.AddLoan(portfolio, other, lender, "B-1");
                portfolio.Close();

                portfolio = new FilePortfolio();
                Assert.True(portfolio.Open(files.PathOf("book.mlp3")));
                Assert.False(portfolio.OpenActualFileWithPassword(FilePortfolio.DefaultPassword));
                Assert.Equal(PortfolioConnectionStates.PasswordRequired, portfolio.ConnectionState);
                Assert.True(portfolio.OpenActualFileWithPassword("s3cret"));
                Assert.Equal(PortfolioConnectionStates.Open, portfolio.ConnectionState);

                var loanIDs = portfolio.Matches<LoanBorrowerSetting>(s => s.BorrowerID == borrower.BorrowerID).Select(s => s.LoanID).ToArray();
                var loans = portfolio.Read<Loan>(loanIDs).OrderBy(l => l.AccountNumber).ToArray();
                Assert.Equal(new[] { "A-1", "A-2" }, loans.Select(l => l.AccountNumber));
                Assert.Equal(LoanType.Amortized, loans[0].LoanType);
                Assert.Equal(3, portfolio.Count<Loan>());

                var details = portfolio.GetDetails(first.LoanID);
                Assert.Equal("Lee", details.ServicingBorrower.LastName);
                Assert.Equal("ann@example.com", details.ServicingBorrower.EmailAddress);
                Assert.Equal("First Lending", details.ServicingLender.Company);
                Assert.Equal(6.5, details.Rates.Single().Rate);
                Assert.Equal(12, details.DueDates.Count);
                Assert.Equal(new DateTime(2024, 3, 15), details.DueDates[1]);
                portfolio.Close();
            }
        }

        [Fact]
        public void SettingsAndTheAccountCounterAreKeptInTheFile()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("settings.mlp3");
                var settings = portfolio.PortfolioSettings;
                settings.GracePeriod = 7;
                settings.CurrencySymbol = "€";
                settings.CurrencyAlignment = CurrencyAlignment.SymbolRight;
                settings.FeeSchedule["Recording"] = 35;
                settings.CustomFields[RecordID.Loan] = new List<Preferences.CustomField> { new Preferences.CustomField { FieldName = "Collateral", DisplayHeight = 2 } };
                settings.AccountNumberFormat = "L-0000";
                settings.NextAccountNumber = 41;
                portfolio.PortfolioSettings = settings;
                Assert.Equal("L-0041", portfolio.nextAccountNumber());
                portfolio.Close();

                var before = Common.Settings;
                portfolio = files.Open("settings.mlp3");
                settings = portfolio.PortfolioSettings;
                Assert.Same(settings, Common.Settings);
                Assert.Equal(7, settings.GracePeriod);
                Assert.Equal("1,234.50€", settings.FormatCurrency(1234.5));
                Assert.Equal(35, settings.FeeSchedule["Recording"]);
                Assert.Equal("Collateral", settings.CustomFields[RecordID.Loan].Single().FieldName);
                Assert.Contains(settings.Columns, c => c.ColumnName == "LoanCustomCollateral" && c.IsCustom);
                Assert.Contains(settings.Columns, c => c.ColumnName == "LoanAmountDue" && c.IsCurrency);
                Assert.Equal("L-0042", portfolio.nextAccountNumber());
                portfolio.Close();
                Assert.Same(before, Common.Settings);
            }
        }

        [Fact]
        public void InDemoModeALoanTakesThreePaymentsAndNotesKeepOnlyTheirOwnField()
        {
            Assert.True(Limits.DemoMode);
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("demo.mlp3");
                var loanID = Guid.NewGuid();
                var payments = Enumerable.Range(1, Limits.PaymentsPerLoan)
                    .Select(i => new Payment { PaymentID = Guid.NewGuid(), LoanID = loanID, PaymentDate = new DateTime(2024, i, 1), Amount = 100 * i }).ToList();
                payments.ForEach(portfolio.Write);
                Assert.Throws<InvalidOperationException>(() => portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loanID, Amount = 5 }));
                payments[0].Amount = 90;
                portfolio.Write(payments[0]);
                portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = Guid.NewGuid(), Amount = 5 });
                Assert.Equal(3, portfolio.Matches<Payment>(p => p.LoanID == loanID).Length);
                Assert.Equal(90, portfolio.Read<Payment>(payments[0].PaymentID).Amount);

                var note = new QuickNote { QuicknoteID = Guid.NewGuid(), LoanID = loanID, Title = "Call", Text = new string('x', 240) + new string('y', 60) };
                note.sync_from_raw();
                note.SaveExtraBinaryData(portfolio);
                portfolio.Write(note);
                var read = portfolio.Read<QuickNote>(note.QuicknoteID);
                read.RetrieveExtraBinaryData(portfolio);
                Assert.Equal(note.Text.Substring(0, 250), read.Text);
                portfolio.Close();
            }
        }

        [Fact]
        public void CustomValuesAndBinaryDataOfARecordAreKeptPerName()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("binary.mlp3");
                var record = Guid.NewGuid();
                var data = Enumerable.Range(0, 4500).Select(i => (byte)i).ToArray();
                portfolio.saveBinary(record, RecordID.Attachment, "Data", data);
                portfolio.saveBinary(record, RecordID.Attachment, "Thumbnail", new byte[] { 1, 2 });
                portfolio.SetCustomValue(RecordID.Borrower, record, "Employer", "Acme");
                portfolio.SetCustomValue(RecordID.Borrower, record, "Employer", "Acme Works");
                portfolio.SetCustomValue(RecordID.Lender, record, "Employer", "Elsewhere");
                portfolio.Close();

                portfolio = files.Open("binary.mlp3");
                Assert.Equal(data, portfolio.readBinary(record, RecordID.Attachment, "Data"));
                Assert.Equal(new byte[] { 1, 2 }, portfolio.readBinary(record, RecordID.Attachment, "Thumbnail"));
                Assert.Null(portfolio.readBinary(record, RecordID.Loan, "Data"));
                portfolio.saveBinary(record, RecordID.Attachment, "Data", new byte[] { 9 });
                Assert.Equal(new byte[] { 9 }, portfolio.readBinary(record, RecordID.Attachment, "Data"));
                portfolio.clearBinary(record, RecordID.Attachment, "Data");
                Assert.Null(portfolio.readBinary(record, RecordID.Attachment, "Data"));
                Assert.Equal(new Dictionary<string, string> { ["Employer"] = "Acme Works" }, portfolio.GetCustomValues(RecordID.Borrower, record));
                Assert.Equal("Elsewhere", portfolio.GetCustomValue(RecordID.Lender, record, "Employer"));
                Assert.Null(portfolio.GetCustomValue(RecordID.Lender, record, "Phone"));
                portfolio.Close();
            }
        }
    

        [Fact]
        public void TheLoanListShowsTheLoansOfTheStatusesAskedWithTheirLatenessAndColumns()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("list.mlp3");
                var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" };
                var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
                portfolio.Write(borrower);
                portfolio.Write(lender);
                var late = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-1");
                late.NextPaymentDue = DateTime.Today.AddDays(-40);
                portfolio.Write(late);
                var current = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-2");
                current.NextPaymentDue = DateTime.Today.AddDays(5);
                portfolio.Write(current);
                var paid = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-3");
                paid.Closed = LoanClosedStatuses.Satisfied;
                portfolio.Write(paid);
                var settings = portfolio.PortfolioSettings;
                settings.FlagColumn("BorrowerLastName");
                settings.FlagColumn("LoanAccountNumber");

                var rows = portfolio.GetLoans(new[] { LoanClosedStatuses.Open });

                Assert.Equal(2, rows.Length);
                var lateRow = rows.Single(r => r.LoanID == late.LoanID);
                Assert.Equal(LoanDisplayStatus.L30, lateRow.DisplayStatus);
                Assert.Equal(LoanDisplayStatus.Current, rows.Single(r => r.LoanID == current.LoanID).DisplayStatus);
                Assert.Equal("Lee", lateRow.DisplayValues[settings.GetColumnIndex("BorrowerLastName")]);
                Assert.Equal("A-1", lateRow.DisplayValues[settings.GetColumnIndex("LoanAccountNumber")]);
                Assert.Null(lateRow.DisplayValues[settings.GetColumnIndex("LoanAmountDue")]);
                Assert.Equal(LoanDisplayStatus.Satisfied, portfolio.GetLoan(paid.LoanID).DisplayStatus);
                portfolio.Close();
            }
        }
    }
}
