using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using SmtpSink;
using Xunit;
using Common = global::MoneylenderInterface.Common;
using Limits = global::MoneylenderEntities3.Common.Limits;
using BackplaneTemplate = global::MoneylenderInterface.Templates.NewTemplate.BackplaneTemplate;
using ImportTemplatesVM = global::MoneylenderInterface.Templates.ImportTemplatesVM;
using ManageTemplatesVM = global::MoneylenderInterface.Templates.ManageTemplatesVM;
using OneFileStore = global::MoneylenderInterface.OneFileStore;
using PrintTemplateVM = global::MoneylenderInterface.Templates.PrintTemplateVM;
using SelectionChoice = global::MoneylenderInterface.Templates.SelectionChoice;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The Templates menu's screens through their view models, on portfolios made here, in demo
    /// mode as an unlicensed program runs.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class TemplateScreenTests : IDisposable
    {
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly List<string> shown = new List<string>();

        public TemplateScreenTests()
        {
            Limits.SetDemoMode(true);
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };
        }

        public void Dispose() => files.Dispose();

        /// <summary>
        /// A second loan whose borrower has no e-mail address.
        /// </summary>
        static Loan LoanWithoutEmail(IPortfolioAccess portfolio)
        {
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Sam", LastName = "Post" };
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
            portfolio.Write(borrower);
            portfolio.Write(lender);
            var loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, "B-200");
            loan.OverallBalance = 1234.5;
            portfolio.Write(loan);
            return loan;
        }

        [Fact]
        public void AStatementTemplateIsSavedAsOnePdfForTheChosenLoans()
        {
            var portfolio = files.Open("print.mlp3");
            var first = StatementTests.StatementLoan(portfolio);
            var second = LoanWithoutEmail(portfolio);
            StatementTests.TextTemplate(portfolio, TemplateType.Coupon, "Coupon <LoanAccountNumber>");
            var statement = StatementTests.TextTemplate(portfolio, TemplateType.Statement, "Balance: <LoanOverallBalance>");

            var vm = new PrintTemplateVM(portfolio, new List<Loan> { first, second });
            vm.SelectedTemplate = vm.Templates.Single(t => t.TemplateID == statement.TemplateID);
            string pdf = files.PathOf("statements.pdf");
            vm.SavePdf(pdf);

            int pages;
            string text = StatementTests.PdfText(File.ReadAllBytes(pdf), out pages);
            Assert.Equal(2, pages);
            Assert.Contains("Balance: $9,876.54", text);
            Assert.Contains("Balance: $1,234.50", text);
            portfolio.Close();
        }

        [Fact]
        public void AStatementIsEmailedToBorrowersWithAnAddressAndTheOthersArePrinted()
        {
            var saved = Common.Settings.EmailSettings;
            using (var server = new SmtpSinkServer())
            {
                var portfolio = files.Open("mail.mlp3");
                var first = StatementTests.StatementLoan(portfolio);
                var second = LoanWithoutEmail(portfolio);
                var statement = StatementTests.TextTemplate(portfolio, TemplateType.Statement, "Balance: <LoanOverallBalance>");
                Common.Settings.EmailSettings = new TemplatePrinter.SmtpEmailParameters { SmtpServer = "127.0.0.1", SmtpPort = server.Port, SmtpEmailAddress = "statements@lending.example", SmtpAccount = "statements", SmtpPassword = "secret" };
                try
                {
                    var vm = new PrintTemplateVM(portfolio, new List<Loan> { first, second }) { SelectedTemplate = statement };

                    Assert.Equal(new[] { true, false }, vm.Tasks.Select(t => t.WillEmail));
                    Assert.Equal(new[] { false, true }, vm.Tasks.Select(t => t.WillPrint));
                    var results = vm.SendEmails();

                    Assert.Equal("1 of 1 messages sent.", results.OverallResults);
                    Assert.True(vm.Tasks[0].EmailSuccess);
                    Assert.True(server.WaitForMessages(1, 5000));
                    Assert.Contains("jane@borrower.example", server.Messages.Single());
                }
                finally
                {
                    Common.Settings.EmailSettings = saved;
                    portfolio.Close();
                }
            }
        }

        [Fact]
        public void TheNewTemplateWizardSavesTheTemplateWithItsChainedReport()
        {
            var portfolio = files.Open("wizard.mlp3");
            var report = new ReportTemplate { ReportTemplateID = Guid.NewGuid(), ReportName = "Payments", ReportType = ReportTemplateTypes.Payment };
            portfolio.Write(report);
            var wizard = new BackplaneTemplate(portfolio);

            // The first page needs a name and a paper, and a custom paper its size.
            wizard.TemplateName = "Welcome Letter";
            Assert.False(wizard.CanNext);
            Assert.False(wizard.CanFinish);
            wizard.PaperType = TemplatePaperType.Custom;
            Assert.False(wizard.CanNext);
            wizard.CustomWidth = 6;
            wizard.CustomHeight = 4;
            Assert.True(wizard.CanNext);
            Assert.Equal(6, wizard.PaperWidth);
            wizard.TemplateWidth = 6;
            wizard.TemplateHeight = 4;
            wizard.EmailSubject = "Welcome, <Borrower1FormattedName>";
            wizard.SelectedReport = wizard.ReportList.Single();
            wizard.ChainCommand.Execute("chainReport");
            var saved = wizard.Finish();

            var template = portfolio.Read<Template>(saved.TemplateID);
            Assert.Equal("Welcome Letter", template.Title);
            Assert.Equal(TemplateType.Statement, template.TemplateType);
            Assert.Equal(new[] { 6d, 4d, 6d, 4d }, new[] { template.PaperWidth, template.PaperHeight, template.Width, template.Height });
            Assert.Equal("Welcome, <Borrower1FormattedName>", template.EmailSubject);
            Assert.True(template.ShowOnMenu);
            var chain = portfolio.Matches<TemplateChain>(c => c.TemplateID == template.TemplateID).Single();
            Assert.Equal(TemplateChain.ChainTypes.Report, chain.ChainType);
            Assert.Equal(report.ReportTemplateID, chain.ChildID);
            Assert.Equal(1, chain.Order);
            portfolio.Close();
        }

        [Fact]
        public void ATemplateIsCopiedExportedImportedElsewhereAndDeletedWithItsItems()
        {
            string saved = Common.DefaultTemplatesFile;
            try
            {
                var first = files.Open("first.mlp3");
                var letter = StatementTests.TextTemplate(first, TemplateType.Statement, "Dear <Borrower1FormattedName>");
                var manager = new ManageTemplatesVM(first);
                manager.SelectedTemplates = manager.Templates.ToList();
                manager.DoSomething.Execute("TemplateCopy");
                var copy = first.Read<Template>().Single(t => t.TemplateID != letter.TemplateID);
                Assert.Equal("Statement2", copy.Title);
                Assert.Equal("Dear <Borrower1FormattedName>", first.Matches<TemplateText>(t => t.TemplateID == copy.TemplateID).Single().Data);

                manager.SelectedTemplates = manager.Templates.Where(t => t.TemplateID == letter.TemplateID).ToList();
                string exported = files.PathOf("letters.mlp3template");
                using (var file = new OneFileStore(exported))
                    manager.Export(file);
                manager.DoSomething.Execute("TemplateDelete");
                Assert.Equal(copy.TemplateID, first.Read<Template>().Single().TemplateID);
                Assert.Single(first.Read<TemplateText>());
                first.Close();

                var second = files.Open("second.mlp3");
                Common.DefaultTemplatesFile = exported;
                using (var import = new ImportTemplatesVM(second) { ShowStatements = true })
                {
                    import.DoSomething.Execute("all");
                    import.DoSomething.Execute("ImportItems");
                }
                Assert.Equal("Statement", second.Read<Template>(letter.TemplateID).Title);
                Assert.Equal("Dear <Borrower1FormattedName>", second.Matches<TemplateText>(t => t.TemplateID == letter.TemplateID).Single().Data);
                second.Close();
            }
            finally
            {
                Common.DefaultTemplatesFile = saved;
            }
        }

        [Fact]
        public void ABatchLetterGoesToTheLoansItsChoiceSelects()
        {
            var portfolio = files.Open("batch.mlp3");
            var first = StatementTests.StatementLoan(portfolio);
            var second = LoanWithoutEmail(portfolio);
            second.NextPaymentDue = new DateTime(2024, 6, 1);
            second.Closed = LoanClosedStatuses.Satisfied;
            portfolio.Write(second);
            var vm = new PrintTemplateVM(portfolio, new List<Loan> { first });

            vm.Batch = vm.Batches.Single(b => b.Choice == SelectionChoice.AllLoans);
            Assert.Equal(new[] { "A-100", "B-200" }, vm.Tasks.Select(t => t.DisplayLabel));
            vm.Batch = vm.Batches.Single(b => b.Choice == SelectionChoice.ClosedLoans);
            Assert.Equal("B-200", vm.Tasks.Single().DisplayLabel);
            vm.Batch = vm.Batches.Single(b => b.Choice == SelectionChoice.NextPaymentBetweenDates);
            Assert.True(vm.Batch.NeedDates);
            vm.StartDate = new DateTime(2024, 4, 1);
            vm.EndDate = new DateTime(2024, 4, 30);
            Assert.Equal("A-100", vm.Tasks.Single().DisplayLabel);
            vm.Batch = vm.Batches.Single(b => b.Choice == SelectionChoice.PaymentsRecievedBetweenDates);
            vm.StartDate = new DateTime(2024, 3, 1);
            Assert.Equal("A-100", vm.Tasks.Single().DisplayLabel);
            portfolio.Close();
        }
    }
}
