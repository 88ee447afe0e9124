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
using PrintTemplateVM = global::MoneylenderInterface.Templates.PrintTemplateVM;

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
    }
}
