using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using Common = global::MoneylenderInterface.Common;
using ExportMetro2VM = global::MoneylenderInterface.Interop.Metro2.ExportMetro2VM;
using LoanMetro2DataVM = global::MoneylenderInterface.Interop.Metro2.LoanMetro2DataVM;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The files the program writes for others (Metro 2, ACH, IRS FIRE), through their screens' view
    /// models on a portfolio made by the test.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class ExportTests : IDisposable
    {
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly List<string> shown = new List<string>();
        readonly FilePortfolio portfolio;

        public ExportTests()
        {
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };
            portfolio = files.Open("exports.mlp3");
        }

        public void Dispose()
        {
            portfolio.Close();
            files.Dispose();
        }

        Borrower NewBorrower(string first, string last)
        {
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = first, LastName = last, SSN = "123-45-6789", IsSSN = true, DOB = new DateTime(1980, 5, 6), DayPhone = "(555) 987-6543", MailingAddress = "1 Main St", MailingCity = "Springfield", MailingState = "IL", M2StateCode = "IL", MailingPostalCode = "62701", M2AddressIndicator = "Y", M2ResidenceCode = "O" };
            portfolio.Write(borrower);
            return borrower;
        }

        Loan NewLoan(Lender lender, Borrower borrower, string accountNumber, double principal)
        {
            var loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, accountNumber);
            portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = principal, DatePaid = loan.OriginationDate });
            return loan;
        }

        [Fact]
        public void TheMetro2FileReportsTheLoanWithItsOneLetterPortfolioTypeAndSavesWhatItReported()
        {
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending", M2IDNumber = "LENDER0001", EquifaxID = "EQ12345", ServicePhone = "555-123-4567" };
            portfolio.Write(lender);
            var loan = NewLoan(lender, NewBorrower("Ann", "Lee"), "M-1", 3000);
            var fields = new LoanMetro2DataVM { ShowOngoingValues = true };
            fields.LoadFromModel(loan);
            fields.PortfolioType = "I - Installment";
            fields.AccountType = fields.AccountTypeChoices.Single(type => type.GetName() == "00");
            fields.BoughtFrom = "Old Bank";
            fields.SyncToModel(loan);
            portfolio.Write(loan);
            portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = new DateTime(2024, 2, 15), Amount = 250 });
            portfolio.calculateLoan(loan.LoanID);

            var vm = new ExportMetro2VM(portfolio) { SelectedLender = lender, ReportStart = new DateTime(2024, 3, 1), ReportEnd = new DateTime(2024, 3, 31) };
            string path = files.PathOf("March.m2");
            vm.Export(path);

            string[] lines = File.ReadAllLines(path);
            Assert.Equal(3, lines.Length);
            Assert.Equal("M-1".PadRight(30) + "I00", lines[1].Substring(42, 33));
            Assert.Equal("K21Old Bank", lines[1].Substring(426, 11));
            Assert.Equal("Metro2 file created. ", shown.Single());
            loan = portfolio.Read<Loan>(loan.LoanID);
            Assert.Equal("I", loan.M2PortfolioType);
            Assert.Equal(new DateTime(2024, 4, 1), loan.M2BoughtFromReported);
            fields.LoadFromModel(loan);
            Assert.Equal("I - Installment", fields.PortfolioType);
        }
    }
}
