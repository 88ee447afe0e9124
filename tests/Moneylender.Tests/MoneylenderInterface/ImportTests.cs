using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using Moneylender2;
using Xunit;
using Common = global::MoneylenderInterface.Common;
using ImportFromMLP2VM = global::MoneylenderInterface.Interop.ImportMLP2Wizard.ImportFromMLP2VM;
using ImportLoanWizardVM = global::MoneylenderInterface.Interop.Excel.Loans.ImportLoanWizardVM;
using Limits = global::MoneylenderEntities3.Common.Limits;
using MLP2Loan = Moneylender2.Records.Loan;
using MLP2Borrower = Moneylender2.Records.Borrower;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// File ▸ Import through the wizards' view models, in the demo the licence check leaves: a
    /// Moneylender 2 portfolio and an Excel workbook, both made by the test.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class ImportTests : IDisposable
    {
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly List<string> shown = new List<string>();
        readonly FilePortfolio portfolio;

        public ImportTests()
        {
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };
            Limits.SetDemoMode(true);
            portfolio = files.Open("imports.mlp3");
        }

        public void Dispose()
        {
            portfolio.Close();
            files.Dispose();
        }

        static LoanObject Record(LoanObject record, params (string Field, object Value)[] values)
        {
            foreach (var value in values)
                record[value.Field] = value.Value;
            return record;
        }

        [Fact]
        public void AMoneylender2PortfolioComesInWithItsLoanPartiesFeesAndTheDemosPayments()
        {
            string path = files.PathOf("old.mlp");
            var mlp2 = new phFileProvider(path);
            Assert.True(mlp2.Open());
            mlp2.MasterData.LoanTemplates["InitialRate"] = 9.5;
            mlp2[1, MLP2ObjectTypes.Lender] = Record(new MLP2Lender(), ("Company", "First Lending"));
            mlp2[7, MLP2ObjectTypes.Borrower] = Record(new MLP2Borrower(), ("FirstName", "Ann"), ("LastName", "Lee"), ("EmailAddress", "ann@example.com"));
            mlp2[3, MLP2ObjectTypes.Loan] = Record(new MLP2Loan(), ("LenderID", 1L), ("Borrower1", 7L), ("AccountNumber", "00001234"), ("Principal", 1000.0),
                ("InitialRate", 12.0), ("RegularPayment", 88.85), ("PaymentCount", 12), ("PaymentFrequency", (byte)PaymentSchedules.Monthly),
                ("OpenDate", new DateTime(2024, 1, 1)), ("FirstPayment", new DateTime(2024, 2, 1)), ("CloseDate", DateTime.MinValue));
            for (int month = 2; month <= 5; month++)
                mlp2[10 + month, MLP2ObjectTypes.Payment] = Record(new LoanPayment(), ("LoanID", 3L), ("Amount", 88.85), ("DateApplied", new DateTime(2024, month, 1)), ("DateReceived", new DateTime(2024, month, 1)));
            mlp2[4, MLP2ObjectTypes.ThirdParty] = Record(mlp2.CreateObject(MLP2ObjectTypes.ThirdParty), ("Company", "County Tax Office"));
            mlp2[5, MLP2ObjectTypes.AdditionalFee] = Record(mlp2.CreateObject(MLP2ObjectTypes.AdditionalFee), ("ThirdPartyID", 4L), ("LoanID", 3L), ("Amount", 120.0), ("DateCharged", new DateTime(2024, 3, 10)), ("SplitDescription", "Taxes"));
            mlp2.Close();

            using (var vm = new ImportFromMLP2VM(portfolio, null, path))
            {
                vm.doNext();
                Assert.True(vm.CanNext);
                vm.doNext();
                Assert.Equal("County Tax Office", Assert.Single(vm.EscrowFees).PayableTo);
                Assert.Empty(vm.OtherFees);
                vm.Import();
                Assert.Equal("Imported 1 lenders, 1 borrowers, 1 loans and 3 payments.  1 payments were left out.", vm.Status);
            }

            Loan loan = portfolio.Read<Loan>().Single(l => l.AccountNumber == "00001234");
            var data = new LoanData(portfolio, loan.LoanID);
            Assert.Equal("Lee", data.ServicingBorrower.LastName);
            Assert.Equal("First Lending", data.ServicingLender.Company);
            Assert.Equal(12, data.Rates.Single().Rate);
            Assert.Equal(9.5, portfolio.PortfolioSettings.DefaultInterestRate);
            var taxes = portfolio.Matches<EscrowDisbursement>(d => d.LoanID == loan.LoanID).Single();
            Assert.Equal(new object[] { 120.0, "County Tax Office" }, new object[] { taxes.Amount, taxes.PayableTo });
            var paid = portfolio.Matches<Payment>(p => p.LoanID == loan.LoanID).OrderBy(p => p.PaymentDate).ToArray();
            Assert.Equal(3, paid.Length);
            // Recalculated: 1000 at 1% a month, so the first payment pays 10.00 interest.
            Assert.Equal(10.00, paid[0].Interest, 2);
            Assert.Equal(921.15, paid[0].LoanBalance, 2);
            Assert.Equal(new DateTime(2024, 5, 1), portfolio.Read<Loan>(loan.LoanID).NextPaymentDue);
        }

        /// <summary>
        /// A workbook with one sheet of inline text and numbers (dates as day numbers), as Excel
        /// writes one.
        /// </summary>
        static void WriteWorkbook(string path, params object[][] rows)
        {
            var sheet = new StringBuilder("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            for (int r = 0; r < rows.Length; r++)
            {
                sheet.Append($"<row r=\"{r + 1}\">");
                for (int c = 0; c < rows[r].Length; c++)
                {
                    string cell = (char)('A' + c) + (r + 1).ToString();
                    object value = rows[r][c] is DateTime date ? date.ToOADate() : rows[r][c];
                    sheet.Append(value is string text ? $"<c r=\"{cell}\" t=\"inlineStr\"><is><t>{text}</t></is></c>" : $"<c r=\"{cell}\"><v>{Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)}</v></c>");
                }
                sheet.Append("</row>");
            }
            sheet.Append("</sheetData></worksheet>");
            const string rels = "http://schemas.openxmlformats.org/package/2006/relationships";
            const string doc = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            var parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
                ["_rels/.rels"] = $"<Relationships xmlns=\"{rels}\"><Relationship Id=\"rId1\" Type=\"{doc}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = $"<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"{doc}\"><sheets><sheet name=\"Loans\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = $"<Relationships xmlns=\"{rels}\"><Relationship Id=\"rId1\" Type=\"{doc}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = sheet.ToString(),
            };
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var part in parts)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                        writer.Write(part.Value);
                }
            }
        }

        [Fact]
        public void AWorkbookOfLoansComesInMatchedToTheBorrowersOnFile()
        {
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
            var ann = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Ann", LastName = "Lee" };
            portfolio.Write(lender);
            portfolio.Write(ann);
            string path = files.PathOf("loans.xlsx");
            WriteWorkbook(path,
                new object[] { "Account Number", "Loan Date", "Principal", "Rate", "Payment", "Payments", "First Name", "Last Name" },
                new object[] { "X-1", new DateTime(2024, 1, 1), 1000, 12, 88.85, 12, "Ann", "Lee" },
                new object[] { "X-2", new DateTime(2024, 1, 1), 2000, 12, 177.70, 12, "Bob", "Ray" });

            var vm = new ImportLoanWizardVM();
            vm.Open(portfolio);
            vm.FileName = path;
            for (int page = 0; page < 7; page++)
            {
                Assert.True(vm.CanNext, string.Join("; ", shown));
                vm.DoSomething.Execute("Next");
            }

            Assert.True(vm.CanFinish, string.Join("; ", shown));
            Assert.Equal("2 loans imported, 1 new borrowers added.", vm.Summary);
            Assert.Equal(new[] { "On file", "New borrower" }, vm.Matches.Select(match => match.Match));
            Assert.Equal(2, vm.Preview.Count);
            foreach (var (account, borrower, principal) in new[] { ("X-1", "Ann", 1000.0), ("X-2", "Bob", 2000.0) })
            {
                var data = new LoanData(portfolio, portfolio.Read<Loan>().Single(l => l.AccountNumber == account).LoanID);
                Assert.Equal(borrower, data.ServicingBorrower.FirstName);
                Assert.Equal(lender.LenderID, data.ServicingLender.LenderID);
                Assert.Equal(principal, data.Principal.Single().PrincipalAmount);
                Assert.Equal(new DateTime(2024, 2, 1), data.Loan.NextPaymentDue);
            }
            Assert.Equal(ann.BorrowerID, new LoanData(portfolio, portfolio.Read<Loan>().Single(l => l.AccountNumber == "X-1").LoanID).ServicingBorrower.BorrowerID);
            Assert.Equal(2, portfolio.Read<Borrower>().Length);
        }
    }
}
