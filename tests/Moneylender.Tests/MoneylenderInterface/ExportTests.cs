using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using Common = global::MoneylenderInterface.Common;
using AchDisbursementVM = global::MoneylenderInterface.Interop.AchDisbursement.AchDisbursementVM;
using AchOdfiInfo = global::FendaFen.NACHA.AchOdfiInfo;
using ExportMetro2VM = global::MoneylenderInterface.Interop.Metro2.ExportMetro2VM;
using Form1098WizardVM = global::MoneylenderInterface.Interop.IrsFire.Form1098.Form1098WizardVM;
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
            var rate = portfolio.Matches<LoanInterestSetting>(r => r.LoanID == loan.LoanID).Single();
            rate.ScheduleType = global::Evlatia.Scheduling.ScheduleTypes.Monthly;
            portfolio.Write(rate);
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

        [Fact]
        public void TheAchFileCreditsEachBorrowerDebitsTheLenderAndMarksThePrincipalDisbursed()
        {
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending", TaxID = "1234567890", AccountHolderName = "First Lending LLC", BankRoutingNumber = "021000021", BankAccountNumber = "555000111" };
            portfolio.Write(lender);
            var principals = new List<LoanPrincipalSetting>();
            foreach (var (first, amount) in new[] { ("Ann", 1000.0), ("Bob", 250.5) })
            {
                var borrower = NewBorrower(first, "Lee");
                borrower.AccountHolderName = first + " Lee";
                borrower.BankRoutingNumber = "011000015";
                borrower.BankAccountNumber = "12345" + first;
                portfolio.Write(borrower);
                var loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, "A-" + first);
                var principal = new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = amount, DatePaid = DateTime.Today, Description = "Advance" };
                portfolio.Write(principal);
                principals.Add(principal);
            }
            // A down payment is no disbursement.
            portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = principals[0].LoanID, PrincipalAmount = -100, DatePaid = DateTime.Today, Description = "Down Payment" });

            var vm = new AchDisbursementVM(portfolio);
            Assert.Equal(new[] { 1000.0, 250.5 }, vm.DisbursementList.OrderByDescending(d => d.Amount).Select(d => d.Amount));
            Assert.All(vm.DisbursementList, d => Assert.True(d.Included));
            vm.OdfiInfo.CompanyName = "First Lending";
            vm.OdfiInfo.OdfiName = "Big Bank";
            vm.OdfiInfo.OdfiRoutingNumber = "021000021";
            vm.OdfiInfo.BankIssuedOriginNumber = "1234567890";
            vm.doNext();
            vm.doBack();
            // A file that cannot be written leaves the payouts to be offered again.
            Assert.ThrowsAny<IOException>(() => vm.WriteAchFile(Path.Combine(files.PathOf("missing"), "ach.txt")));
            Assert.All(principals, principal => Assert.True(portfolio.Read<LoanPrincipalSetting>(principal.LoanPrincipalID).ShouldDisburse));
            string path = files.PathOf("ach.txt");
            vm.WriteAchFile(path);

            string[] lines = File.ReadAllLines(path);
            Assert.All(lines, line => Assert.Equal(94, line.Length));
            var entries = lines.Where(line => line[0] == '6').ToArray();
            Assert.Equal(3, entries.Length);
            // Two credits to the borrowers' checking accounts (22), then the lender's debit (27) of their sum.
            Assert.Equal(new[] { "22", "22", "27" }, entries.Select(entry => entry.Substring(1, 2)));
            Assert.Equal("0000125050", entries[2].Substring(29, 10));
            Assert.Equal("1234567890", lines.Single(line => line[0] == '5').Substring(40, 10));
            foreach (var principal in principals)
            {
                var saved = portfolio.Read<LoanPrincipalSetting>(principal.LoanPrincipalID);
                Assert.False(saved.ShouldDisburse);
                Assert.Equal("Advance ACH " + vm.BatchDate.ToString("MM/dd"), saved.Description);
            }
            Assert.Equal("Big Bank", portfolio.Read<AchOdfiInfo>().Single().OdfiName);
        }

        [Fact]
        public void TheForm1098FireFileHasAFormForEachChosenBorrowerOnceTheirDataIsMended()
        {
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending", TaxID = "98-7654321", MailingAddress = "1 Bank St", MailingCity = "Albany", MailingState = "NY", MailingPostalCode = "12207", ServicePhone = "518-555-0100" };
            portfolio.Write(lender);
            foreach (var (first, zip) in new[] { ("Ann", "62701"), ("Bob", "6270") })
            {
                var borrower = NewBorrower(first, "Lee");
                borrower.MailingPostalCode = zip;
                portfolio.Write(borrower);
                var loan = NewLoan(lender, borrower, "T-" + first, 3000);
                portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = new DateTime(2024, 2, 15), Amount = 250 });
                portfolio.calculateLoan(loan.LoanID);
            }

            var vm = new Form1098WizardVM(portfolio) { TaxYear = 2024 };
            vm.DoSomething.Execute("Next");
            Assert.Equal(2, vm.Statements.Count);
            // Under 600 of interest no form is due; these are sent anyway.
            Assert.All(vm.Statements, statement => Assert.False(statement.SendForm));
            vm.Statements.ForEach(statement => statement.SendForm = true);
            vm.DoSomething.Execute("Next");
            var zipCode = Assert.Single(vm.Errors);
            Assert.Equal("MailingPostalCode", zipCode.Label);
            Assert.False(vm.CanNext);
            zipCode.NewValue = "62702";
            Assert.True(vm.CanNext);
            Assert.Equal("62702", portfolio.Read<Borrower>().Single(b => b.FirstName == "Bob").MailingPostalCode);
            vm.DoSomething.Execute("Next");
            vm.FilingMethod = "SelfFile";
            vm.DoSomething.Execute("Next");
            Assert.True(vm.CanFinish);
            vm.TransmitterControlCode = "ABC12";
            vm.ContactName = "Ann Clerk";
            string path = files.PathOf("1098.txt");
            vm.WriteFireFile(path);

            string[] records = File.ReadAllLines(path);
            Assert.Equal("TABBCF", string.Concat(records.Select(record => record[0])));
            Assert.Equal("2024987654321ABC12", records[0].Substring(1, 4) + records[0].Substring(6, 14));
            Assert.Equal("987654321FIRS", records[1].Substring(11, 13));
            var payees = records.Where(record => record[0] == 'B').ToArray();
            Assert.Equal(new[] { "LEE 2123456789T-Ann", "LEE 2123456789T-Bob" }, payees.Select(record => record.Substring(6, 19)));
            double interest = vm.Statements[0].AmountToReport;
            Assert.True(interest > 0);
            Assert.Equal(((long)Math.Round(interest * 100)).ToString("000000000000"), payees[0].Substring(54, 12));
            Assert.Equal("62702", payees[1].Substring(487, 11).Substring(2).Trim());
        }
    }
}