using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using Common = global::MoneylenderInterface.Common;
using EditReportVM = global::MoneylenderInterface.Reports.ViewModels.EditReportVM;
using ImportTemplatesVM = global::MoneylenderInterface.Templates.ImportTemplatesVM;
using Limits = global::MoneylenderEntities3.Common.Limits;
using OneFileStore = global::MoneylenderInterface.OneFileStore;
using ReportManagerVM = global::MoneylenderInterface.Reports.ViewModels.ReportManagerVM;
using ReportViewerVM = global::MoneylenderInterface.Reports.ViewModels.ReportViewerVM;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The Reports menu's screens through their view models, on portfolios made here, in demo mode
    /// as an unlicensed program runs; the messages they would show are kept.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class ReportScreenTests : IDisposable
    {
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly List<string> shown = new List<string>();
        readonly string templatesFile = Common.DefaultTemplatesFile;

        public ReportScreenTests()
        {
            Limits.SetDemoMode(true);
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };
        }

        public void Dispose()
        {
            Common.DefaultTemplatesFile = templatesFile;
            files.Dispose();
        }

        static Loan AddLoanWithPayments(IPortfolioAccess portfolio, params double[] amounts)
        {
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" };
            portfolio.Write(lender);
            portfolio.Write(borrower);
            var loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-1");
            for (int i = 0; i < amounts.Length; i++)
                portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = new DateTime(2024, 2 + i, 15), Amount = amounts[i] });
            return loan;
        }

        static Guid NewPaymentReport(IPortfolioAccess portfolio)
        {
            var edit = new EditReportVM(portfolio, Guid.Empty);
            edit.Report.ReportName = "Payments Received";
            edit.Report.ReportType = ReportTemplateTypes.Payment;
            edit.AddColumn("Date", "PaymentDate", ReportColumnFormats.ShortDate);
            edit.AddColumn("Amount", "Amount", ReportColumnFormats.Currency, ReportSummationOption.Sum);
            edit.Save();
            return edit.Report.ReportTemplateID;
        }

        [Fact]
        public void AUserReportIsCreatedEditedAndRunOnTheSelectedLoan()
        {
            var portfolio = files.Open("reports.mlp3");
            var loan = AddLoanWithPayments(portfolio, 250, 100, 300);
            Guid id = NewPaymentReport(portfolio);

            var manager = new ReportManagerVM(portfolio);
            Assert.Equal("Payments Received", manager.Reports.Single().ReportName);

            // Edited: a filter on the amount, and the columns put the other way round.
            var edit = new EditReportVM(portfolio, id);
            Assert.Equal(new[] { "Date", "Amount" }, edit.Columns.Select(c => c.ColumnHeading));
            edit.AddFilter("Amount", ReportFilterTypes.GreaterEqual, "200");
            edit.SelectedColumn = edit.Columns[1];
            edit.DoSomething.Execute("ColumnUp");
            edit.Save();

            var stored = portfolio.Read<ReportTemplate>(id);
            var viewer = new ReportViewerVM(portfolio, stored, new List<Loan> { loan });
            var results = viewer.Results;
            Assert.Equal(new[] { "Amount", "Date" }, results.Columns.Select(c => c.ColumnHeading));
            Assert.Equal(new object[] { 250d, 300d }, results.Rows.Select(r => r.Values[0]));
            Assert.Equal(550d, results.Totals[0]);

            string pdf = files.PathOf("report.pdf");
            viewer.SavePdf(pdf);
            Assert.StartsWith("%PDF", File.ReadAllText(pdf).Substring(0, 4));
        }

        [Fact]
        public void TheManagerCopiesHidesMovesAndDeletesReportsWithTheirColumnsAndFilters()
        {
            var portfolio = files.Open("manager.mlp3");
            Guid id = NewPaymentReport(portfolio);
            var filter = new EditReportVM(portfolio, id);
            filter.AddFilter("Amount", ReportFilterTypes.Greater, "0");
            filter.Save();
            var manager = new ReportManagerVM(portfolio);

            manager.SelectedReport = manager.Reports.Single();
            manager.DoSomething.Execute("ReportCopy");
            var copy = manager.SelectedReport;
            Assert.Equal("Payments Received2", copy.ReportName);
            Assert.NotEqual(id, copy.ReportTemplateID);
            Assert.Equal(2, portfolio.Matches<ReportColumn>(c => c.ReportTemplateID == copy.ReportTemplateID).Length);
            Assert.Equal(2, portfolio.Matches<ReportColumn>(c => c.ReportTemplateID == id).Length);

            // The copy shares the original's place on the menu until it leaves the menu and comes
            // back at its end; then it moves above the original.
            Assert.False(manager.CanMoveUp);
            manager.DoSomething.Execute("ReportMenu");
            Assert.False(portfolio.Read<ReportTemplate>(copy.ReportTemplateID).ShowOnMenu);
            Assert.Equal(new[] { id, copy.ReportTemplateID }, manager.Reports.Select(r => r.ReportTemplateID));
            manager.DoSomething.Execute("ReportMenu");
            Assert.Equal(2, portfolio.Read<ReportTemplate>(copy.ReportTemplateID).SortOrder);
            Assert.True(manager.CanMoveUp);
            manager.DoSomething.Execute("ReportUp");
            Assert.Equal(new[] { copy.ReportTemplateID, id }, manager.Reports.Select(r => r.ReportTemplateID));

            manager.SelectedReports = manager.Reports.Where(r => r.ReportTemplateID == copy.ReportTemplateID).ToList();
            manager.SelectedReport = manager.SelectedReports[0];
            manager.DoSomething.Execute("ReportDelete");
            Assert.Equal(id, manager.Reports.Single().ReportTemplateID);
            Assert.Empty(portfolio.Matches<ReportColumn>(c => c.ReportTemplateID == copy.ReportTemplateID));
            Assert.Empty(portfolio.Matches<ReportFilter>(f => f.ReportTemplateID == copy.ReportTemplateID));
            Assert.Single(portfolio.Read<ReportFilter>());
        }

        [Fact]
        public void AReportExportedToATemplateFileIsImportedIntoAnotherPortfolioUnderAFreeName()
        {
            var first = files.Open("first.mlp3");
            Guid id = NewPaymentReport(first);
            var manager = new ReportManagerVM(first);
            manager.SelectedReports = manager.Reports.ToList();
            string exported = files.PathOf("export.mlp3template");
            var file = new OneFileStore(exported);
            manager.Export(file);
            file.RenderNow();
            first.Close();

            var second = files.Open("second.mlp3");
            NewPaymentReport(second);
            Common.DefaultTemplatesFile = exported;
            using (var import = new ImportTemplatesVM(second) { ShowStatements = false })
            {
                Assert.Equal("Payments Received", import.Templates.Single().Name);
                import.DoSomething.Execute("all");
                import.DoSomething.Execute("ImportItems");
            }

            var imported = second.Read<ReportTemplate>(id);
            Assert.Equal("Payments Received2", imported.ReportName);
            Assert.Equal(new[] { "PaymentDate", "Amount" }, second.Matches<ReportColumn>(c => c.ReportTemplateID == id).OrderBy(c => c.ColumnSortNumber).Select(c => c.ColumnDefinition));
            Assert.Contains("Import complete.", shown);
        }

        [Fact]
        public void ResettingTheReportsLeavesNoFilterOfTheOldOnes()
        {
            var portfolio = files.Open("reset.mlp3");
            Guid id = NewPaymentReport(portfolio);
            string shipped = files.PathOf("shipped.mlp3template");
            var file = new OneFileStore(shipped);
            OneFileStore.Copy(portfolio, file, id);
            file.RenderNow();
            var edit = new EditReportVM(portfolio, id);
            edit.AddFilter("Amount", ReportFilterTypes.Greater, "0");
            edit.Save();
            Common.DefaultTemplatesFile = shipped;

            new ReportManagerVM(portfolio).DoSomething.Execute("ReportRevert");

            Assert.Equal(id, portfolio.Read<ReportTemplate>().Single().ReportTemplateID);
            Assert.Equal(2, portfolio.Read<ReportColumn>().Length);
            Assert.Empty(portfolio.Read<ReportFilter>());
        }

        [Fact]
        public void ResetBringsBackTheReportsThatComeWithMoneylenderAndEachRuns()
        {
            var portfolio = files.Open("shipped.mlp3");
            var loan = AddLoanWithPayments(portfolio, 250, 250);
            portfolio.Write(new LoanExpense { ExpenseID = Guid.NewGuid(), LoanID = loan.LoanID, ExpenseDate = DateTime.Today, Amount = 40, Category = "Filing" });
            portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = DateTime.Today, Amount = 250 });
            portfolio.calculateLoan(loan.LoanID);
            Guid own = NewPaymentReport(portfolio);

            new ReportManagerVM(portfolio).DoSomething.Execute("ReportRevert");

            var reports = new ReportManagerVM(portfolio).Reports;
            Assert.DoesNotContain(reports, r => r.ReportTemplateID == own);
            Assert.Equal(6, reports.Count);
            foreach (var report in reports)
            {
                var results = new ReportViewerVM(portfolio, report, new List<Loan> { loan }).Results;
                Assert.True(results.Rows.Count > 0, report.ReportName);
            }
            var expenses = new ReportViewerVM(portfolio, reports.Single(r => r.ReportType == ReportTemplateTypes.PortfolioExpenses), new List<Loan> { loan }).Results;
            Assert.Equal(new object[] { "A-1", DateTime.Today, "Filing", 40.0 }, expenses.Rows.Single().Values);
            Assert.Equal(40.0, expenses.Totals[3]);
        }
    }
}
