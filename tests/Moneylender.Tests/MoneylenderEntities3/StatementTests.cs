using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using PdfSharp.Pdf.IO;
using SmtpSink;
using Xunit;

namespace Moneylender.Tests.MoneylenderEntities3
{
    /// <summary>
    /// Statements, letters and checks built from templates for a loan: tags filled, PDF drawn.
    /// </summary>
    [Collection("Portfolio files")]
    public class StatementTests
    {
        /// <summary>
        /// A loan of Jane Q. Borrower with First Lending: balance 9,876.54, next due 15 Apr 2024,
        /// payments of 250.00 on 15 Feb and 260.10 on 15 Mar 2024.
        /// </summary>
        internal static Loan StatementLoan(FilePortfolio portfolio)
        {
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Jane", MiddleName = "Q.", LastName = "Borrower", EmailAddress = "jane@borrower.example" };
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending", EmailAddress = "service@lending.example" };
            portfolio.Write(borrower);
            portfolio.Write(lender);
            Loan loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-100");
            loan.OverallBalance = 9876.54;
            loan.NextPaymentDue = new DateTime(2024, 4, 15);
            portfolio.Write(loan);
            portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = new DateTime(2024, 2, 15), Amount = 250 });
            portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = new DateTime(2024, 3, 15), Amount = 260.10 });
            return loan;
        }

        /// <summary>
        /// A one-page letter-size template with one text box holding the given text.
        /// </summary>
        internal static Template TextTemplate(FilePortfolio portfolio, TemplateType type, string text)
        {
            var template = new Template { TemplateID = Guid.NewGuid(), Title = "Statement", TemplateType = type, PaperWidth = 8.5, PaperHeight = 11, Width = 8.5, Height = 11, EmailSubject = "Statement for <Borrower1FormattedName>", EmailBody = "Your balance is <LoanOverallBalance>." };
            portfolio.Write(template);
            portfolio.Write(new TemplateText { TemplateTextID = Guid.NewGuid(), TemplateID = template.TemplateID, PageNumber = 1, Left = 96, Top = 96, Width = 600, Height = 300, Data = text });
            return template;
        }

        /// <summary>
        /// The text shown by a PDF's pages (the strings of its text operators).
        /// </summary>
        internal static string PdfText(byte[] pdf, out int pages)
        {
            var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
            pages = document.PageCount;
            var text = new StringBuilder();
            foreach (var page in document.Pages)
                for (int i = 0; i < page.Contents.Elements.Count; i++)
                {
                    string content = Encoding.GetEncoding(1252).GetString(page.Contents.Elements.GetDictionary(i).Stream.UnfilteredValue);
                    foreach (Match m in Regex.Matches(content, @"\((.*?)\)\s*Tj"))
                        text.Append(m.Groups[1].Value.Replace(@"\(", "(").Replace(@"\)", ")")).Append(' ');
                }
            return text.ToString();
        }

        [Fact]
        public void ATemplatesTagsAreFilledFromTheLoan()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("tags.mlp3");
                Loan loan = StatementLoan(portfolio);
                var template = TextTemplate(portfolio, TemplateType.Statement, "");

                GraphicsDocumentFormat document;
                new TemplateDocument(template, portfolio, DateTime.Today, DateTime.MaxValue).ToPDF(loan, out document, null);
                string text = document.ReplaceStringsWith("Dear <Borrower1FormattedName>: balance <LoanOverallBalance>, next due <LoanNextPaymentDate>. Paid <LoanRecentPayment1Amount> on <LoanRecentPayment1Date>, <LoanRecentPayment2Amount> on <LoanRecentPayment2Date>.<Borrower2Ampersand>");

                Assert.Equal(string.Format("Dear Jane Q. Borrower: balance $9,876.54, next due {0:d}. Paid $260.10 on {1:d}, $250.00 on {2:d}.",
                    new DateTime(2024, 4, 15), new DateTime(2024, 3, 15), new DateTime(2024, 2, 15)), text);

                // With long dates the due payment's number is still printed as a number.
                portfolio.PortfolioSettings.UseLongDates = true;
                new TemplateDocument(template, portfolio, DateTime.Today, DateTime.MaxValue).ToPDF(loan, out document, null);
                Assert.Matches(@"^\d+$", document.ReplaceStringsWith("<LoanDuePaymentNumber>"));
                portfolio.Close();
            }
        }

        [Fact]
        public void AStatementForALoanIsDrawnAsAPdf()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("pdf.mlp3");
                Loan loan = StatementLoan(portfolio);
                var template = TextTemplate(portfolio, TemplateType.Statement, "<Borrower1FormattedName>\r\nBalance: <LoanOverallBalance>");
                portfolio.Write(new TemplateShape { TemplateShapeID = Guid.NewGuid(), TemplateID = template.TemplateID, PageNumber = 2, Left = 96, Top = 96, Width = 200, Height = 2, BorderColor = System.Drawing.Color.Black.ToArgb(), BorderThickness = 1, ShapeType = TemplateShapeTypes.Line });

                byte[] pdf = new TemplateDocument(template, portfolio, DateTime.Today, DateTime.MaxValue).ToPDF(loan);

                int pages;
                string text = PdfText(pdf, out pages);
                Assert.Equal(2, pages);
                Assert.Contains("Jane Q. Borrower", text);
                Assert.Contains("Balance: $9,876.54", text);
                portfolio.Close();
            }
        }

        [Fact]
        public void APayoffStatementShowsTheCalculatorsPayoffAmount()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("payoff.mlp3");
                // 1000 lent on Jan 1 2024 at 12%, two payments of 88.85: 841.51 owed after Mar 1,
                // and 15 days of interest (4.14) to Mar 16.
                var borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Jane", LastName = "Borrower" };
                portfolio.Write(borrower);
                var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = "P-1", LoanType = LoanType.Amortized, OriginationDate = new DateTime(2024, 1, 1), GracePeriod = 10, DailyInterestModifier = DailyInterestModifier.Days365, PaymentCount = 12 };
                portfolio.Write(loan);
                portfolio.Write(new LoanBorrowerSetting { LoanBorrowerID = Guid.NewGuid(), LoanID = loan.LoanID, BorrowerID = borrower.BorrowerID, IsPrimary = true });
                portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = 1000, DatePaid = loan.OriginationDate });
                portfolio.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = 12, InterestType = LoanInterestTypes.AnnualRate, ScheduleType = ScheduleTypes.Monthly, FirstInstance = loan.OriginationDate });
                portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = 88.85, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = new DateTime(2024, 2, 1), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 12 });
                portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = new DateTime(2024, 2, 1), Amount = 88.85 });
                portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = new DateTime(2024, 3, 1), Amount = 88.85 });
                PayoffQuote quote = CalculatorManager.GetCalculator(portfolio, loan).GetPayoffQuote(new DateTime(2024, 3, 16), false, false);
                var template = TextTemplate(portfolio, TemplateType.PayoffQuote, "<Borrower1FormattedName> pays <PayoffAmount>: <PayoffBalanceAmount> and <PayoffDailyInterestAmount> interest");

                byte[] pdf = new TemplateDocument(template, portfolio, DateTime.Today, DateTime.MaxValue) { AdditionalPrintData = quote }.ToPDF(loan);

                int pages;
                Assert.Contains("Jane Borrower pays $845.65: $841.51 and $4.14 interest", PdfText(pdf, out pages));
                portfolio.Close();
            }
        }

        [Fact]
        public void ACheckShowsItsAmountInWordsAndDigits()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("check.mlp3");
                Loan loan = StatementLoan(portfolio);
                var template = TextTemplate(portfolio, TemplateType.Check, "");
                var check = new NewPayment { Amount = 12.34, CheckNumber = 1001, Date = new DateTime(2024, 3, 1), PayTo = "County Tax Office" };

                GraphicsDocumentFormat document;
                new TemplateDocument(template, portfolio, DateTime.Today, DateTime.MaxValue) { AdditionalPrintData = check }.ToPDF(loan, out document, null);

                Assert.Equal("Pay County Tax Office Twelve and 34/100 (12.34) $12.34 #1001",
                    document.ReplaceStringsWith("Pay <CheckPayToTheOrderOf> <CheckAmountWrittenWhole> and <CheckAmountWrittenFraction> (<CheckAmountWhole>.<CheckAmountFraction>) <CheckAmount> #<CheckNumber>"));
                portfolio.Close();
            }
        }
            [Fact]
        public void AStatementIsEmailedWithItsPdfThroughSmtp()
        {
            using (var files = new PortfolioFiles())
            using (var server = new SmtpSinkServer())
            {
                var portfolio = files.Open("mail.mlp3");
                Loan loan = StatementLoan(portfolio);
                var template = TextTemplate(portfolio, TemplateType.Statement, "Balance: <LoanOverallBalance>");
                var smtp = new TemplatePrinter.SmtpEmailParameters { SmtpServer = "127.0.0.1", SmtpPort = server.Port, SmtpEmailAddress = "statements@lending.example", SmtpAccount = "statements", SmtpPassword = "secret" };

                string error;
                Assert.True(new TemplatePrinter(template, portfolio, DateTime.Today).SendEmail("First Lending", "jane@borrower.example", "service@lending.example", loan, null, smtp, out error), error);

                Assert.True(server.WaitForMessages(1, 5000));
                string mail = server.Messages.Single();
                Func<string, string> header = name => Regex.Match(mail, "^" + name + @":\s*(.*?)\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Groups[1].Value;
                Assert.Equal("Statement for Jane Q. Borrower", header("Subject"));
                Assert.Contains("jane@borrower.example", header("To"));
                Assert.Contains("service@lending.example", header("Reply-To"));
                string boundary = Regex.Match(mail, @"boundary=""?([^"";\r\n]+)").Groups[1].Value;
                string part = mail.Split(new[] { "--" + boundary }, StringSplitOptions.None).Single(p => p.Contains("application/pdf"));
                Assert.Equal("Statement.pdf", Regex.Match(part, @"name=""?([^"";\r\n]+)").Groups[1].Value);
                byte[] pdf = Convert.FromBase64String(Regex.Replace(part.Substring(part.IndexOf("\r\n\r\n") + 4), @"\s", ""));
                int pages;
                Assert.Contains("Balance: $9,876.54", PdfText(pdf, out pages));
                portfolio.Close();
            }
        }
    }
}
