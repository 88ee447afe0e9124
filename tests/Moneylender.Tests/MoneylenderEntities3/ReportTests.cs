using System;
using System.Linq;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using Xunit;

namespace Moneylender.Tests.MoneylenderEntities3
{
    [Collection("Portfolio files")]
    public class ReportTests
    {
        static Loan AddLoan(IPortfolioAccess portfolio, Lender lender, string accountNumber, string lastName, LoanClosedStatuses status, params (DateTime Date, double Amount)[] payments)
        {
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = lastName };
            portfolio.Write(borrower);
            var loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, accountNumber);
            loan.Closed = status;
            portfolio.Write(loan);
            foreach (var payment in payments)
                portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = payment.Date, Amount = payment.Amount });
            return loan;
        }

        static ReportTemplate NewTemplate(IPortfolioAccess portfolio, ReportTemplateTypes type, params ReportColumn[] columns)
        {
            var template = new ReportTemplate { ReportTemplateID = Guid.NewGuid(), ReportName = "Collections", ReportType = type, DefaultDates = ReportFilterDateTypes.Custom, StartDate = new DateTime(2024, 2, 1), EndDate = new DateTime(2024, 3, 31) };
            portfolio.Write(template);
            for (int i = 0; i < columns.Length; i++)
            {
                columns[i].ReportColumnID = Guid.NewGuid();
                columns[i].ReportTemplateID = template.ReportTemplateID;
                columns[i].ColumnSortNumber = i;
                portfolio.Write(columns[i]);
            }
            return template;
        }

        [Fact]
        public void APaymentSummaryListsThePaymentsOfItsDatesAndFiltersWithTheirTotals()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("reports.mlp3");
                var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
                portfolio.Write(lender);
                AddLoan(portfolio, lender, "A-1", "Lee", LoanClosedStatuses.Open, (new DateTime(2024, 2, 15), 250), (new DateTime(2024, 3, 15), 250));
                AddLoan(portfolio, lender, "B-1", "Moss", LoanClosedStatuses.Open, (new DateTime(2024, 3, 10), 400), (new DateTime(2024, 3, 20), 50));
                AddLoan(portfolio, lender, "C-1", "Nash", LoanClosedStatuses.Satisfied, (new DateTime(2024, 1, 20), 100));
                AddLoan(portfolio, lender, "D-1", "Orr", LoanClosedStatuses.Application, (new DateTime(2024, 3, 5), 300));
                var template = NewTemplate(portfolio, ReportTemplateTypes.PaymentSummary,
                    new ReportColumn { ColumnHeading = "Loan", ColumnDefinition = "Loan:AccountNumber", SummationOption = ReportSummationOption.StaticText, SummationText = "Total" },
                    new ReportColumn { ColumnHeading = "Borrower", ColumnDefinition = "Borrower:LastName", SummationOption = ReportSummationOption.Count },
                    new ReportColumn { ColumnHeading = "Collected", ColumnDefinition = "DateCollected", Format = ReportColumnFormats.ShortDate },
                    new ReportColumn { ColumnHeading = "Amount", ColumnDefinition = "Payment:Amount", SummationOption = ReportSummationOption.Sum, Format = ReportColumnFormats.Currency });
                portfolio.Write(new ReportFilter { ReportFilterID = Guid.NewGuid(), ReportTemplateID = template.ReportTemplateID, FieldName = "Payment:Amount", FilterType = ReportFilterTypes.GreaterEqual, Value = "100" });

                // C-1 was paid before the report's dates, D-1 is an application (not one of "all
                // loans"), and B-1's 50 is under the template's filter.
                var report = ReportRun.Create(template.ReportType);
                report.Run(portfolio, template, null);
                Assert.Equal(new[] { "A-1", "B-1", "A-1" }, report.Rows.Select(r => r.Values[0]));
                Assert.Equal(new[] { "Lee", "Moss", "Lee" }, report.Rows.Select(r => r.Values[1]));
                Assert.Equal(new object[] { 250.0, 400.0, 250.0 }, report.Rows.Select(r => r.Values[3]));
                Assert.Equal(new object[] { "Total", 3, 900.0, }, new[] { report.Totals[0], report.Totals[1], report.Totals[3] });
                Assert.Null(report.Totals[2]);
                Assert.Equal(portfolio.PortfolioSettings.CurrencyToString(900), report.FormatValue(report.Columns[3], report.Totals[3]));
                Assert.Equal("Collections", report.Heading.Tags["ReportTitle"]);
                Assert.Equal("Portfolio Total", report.Heading.Tags["LenderCompany"]);

                // A shorter period leaves out February, and with it the first payment of A-1.
                template.StartDate = new DateTime(2024, 3, 1);
                report.Run(portfolio, template, null);
                Assert.Equal(650.0, report.Totals[3]);
                portfolio.Close();
            }
        }
        /// <summary>
        /// Lends 1000 on 1 January 2024 at 12% a year, billed 88.85 on the 1st of each month from
        /// February; pays the bills given and calculates the loan.
        /// </summary>
        static Loan AddCalculatedLoan(IPortfolioAccess portfolio, Lender lender, string accountNumber, params DateTime[] paid)
        {
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = accountNumber };
            portfolio.Write(borrower);
            var start = new DateTime(2024, 1, 1);
            var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = accountNumber, LoanType = LoanType.Amortized, Closed = LoanClosedStatuses.Open, OriginationDate = start, GracePeriod = 10, DailyInterestModifier = DailyInterestModifier.Days365, PaymentCount = 12 };
            portfolio.Write(loan);
            portfolio.Write(new LoanBorrowerSetting { LoanBorrowerID = Guid.NewGuid(), LoanID = loan.LoanID, BorrowerID = borrower.BorrowerID, IsPrimary = true });
            portfolio.Write(new LoanLenderSetting { LoanLenderID = Guid.NewGuid(), LoanID = loan.LoanID, LenderID = lender.LenderID, IsServicingLender = true, OwnershipRatio = 1 });
            portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = 1000, DatePaid = start });
            portfolio.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = 12, InterestType = LoanInterestTypes.AnnualRate, ScheduleType = ScheduleTypes.Monthly, FirstInstance = start });
            portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = 88.85, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = start.AddMonths(1), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 12 });
            foreach (var date in paid)
                portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = date, Amount = 88.85, PaymentType = PaymentTypes.Regular });
            CalculatorManager.RecalculateLoan(portfolio, loan, DateTime.MinValue);
            return loan;
        }

        [Fact]
        public void AFinancialSummaryAddsUpEachLoansCalculatedAccounts()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("summary.mlp3");
                var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
                portfolio.Write(lender);
                AddCalculatedLoan(portfolio, lender, "A-1", new DateTime(2024, 2, 1), new DateTime(2024, 3, 1));
                AddCalculatedLoan(portfolio, lender, "B-1", new DateTime(2024, 2, 1));
                var template = NewTemplate(portfolio, ReportTemplateTypes.FinancialSummary,
                    new ReportColumn { ColumnDefinition = "AccountNumber", IsPrimary = true },
                    new ReportColumn { ColumnDefinition = "InterestEarned", SummationOption = ReportSummationOption.Sum },
                    new ReportColumn { ColumnDefinition = "InterestRepaid", SummationOption = ReportSummationOption.Sum },
                    new ReportColumn { ColumnDefinition = "OverallEndingBalance", SummationOption = ReportSummationOption.Sum },
                    new ReportColumn { ColumnDefinition = "AmountDue", SummationOption = ReportSummationOption.Sum },
                    new ReportColumn { ColumnDefinition = "RegularPaymentAmount" },
                    new ReportColumn { ColumnDefinition = "PerDiemInterest" });
                template.StartDate = new DateTime(2024, 1, 1);

                var report = ReportRun.Create(template.ReportType);
                report.Run(portfolio, template, null);
                // B-1 left its 1 March bill (9.21 interest, 79.64 principal) unpaid.
                Assert.Equal(new object[] { "A-1", 19.21, 19.21, 841.51, 0.0, 88.85, 0.28 }, report.Rows[0].Values);
                Assert.Equal(new object[] { "B-1", 19.21, 10.0, 921.15, 88.85, 88.85, 0.30 }, report.Rows[1].Values);
                Assert.Equal(new[] { 38.42, 29.21, 1762.66, 88.85 }, report.Totals.Skip(1).Take(4).Select(t => Math.Round((double)t, 2)));
                portfolio.Close();
            }
        }

        /// <summary>
        /// A filter on a field of a row's borrower still filters when the first row checked has
        /// no borrower; rows without one pass.
        /// </summary>
        [Fact]
        public void AFilterOnABorrowerFieldSkipsRowsWithoutABorrower()
        {
            var filter = new ReportFilter { FieldName = "Borrower:LastName", FilterType = ReportFilterTypes.Equals, Value = "Lee" };
            Assert.True(filter.FilterPasses(new { Borrower = (Borrower)null }, DateTime.Today));
            Assert.False(filter.FilterPasses(new { Borrower = new Borrower { LastName = "Moss" } }, DateTime.Today));
            Assert.True(filter.FilterPasses(new { Borrower = (Borrower)null }, DateTime.Today));
        }
    }
}
