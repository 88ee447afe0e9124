using System;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Interop.Excel.Borrowers
{
    /// <summary>
    /// File ▸ Import ▸ Borrowers from Excel: one borrower a row; a row naming a borrower already in
    /// the portfolio (same first and last name, or company) is left out.
    /// </summary>
    public class ImportBorrowersVM : ExcelImportVM
    {
        private static readonly string[] fields = { "First Name", "Last Name", "Company", "Email", "Phone", "Address", "City", "State", "Zip" };

        public ImportBorrowersVM(IPortfolioAccess data) : base(data)
        {
            Start();
        }

        public override string[] Fields => fields;

        protected override Func<object>[] Pages => new Func<object>[]
        {
            () => new ChooseExcelFile { DataContext = this },
            () => new BorrowerMapFields { DataContext = this },
            () => new PreviewImport { DataContext = this },
            () => new ImportComplete { DataContext = this },
        };

        protected override string ImportRows()
        {
            var known = data.Read<Borrower>().Select(Name).ToList();
            int added = 0, skipped = 0;
            foreach (var row in Rows)
            {
                var borrower = new Borrower
                {
                    BorrowerID = Guid.NewGuid(), FirstName = Text(row, "First Name"), LastName = Text(row, "Last Name"), Company = Text(row, "Company"),
                    EmailAddress = Text(row, "Email"), DayPhone = Text(row, "Phone"), MailingAddress = Text(row, "Address"), MailingCity = Text(row, "City"),
                    MailingState = Text(row, "State"), MailingPostalCode = Text(row, "Zip"),
                };
                string name = Name(borrower);
                if (name.Trim().Length == 0 || known.Contains(name))
                {
                    skipped++;
                    continue;
                }
                data.Write(borrower);
                known.Add(name);
                added++;
            }
            return $"{added} borrowers imported." + (skipped > 0 ? $"  {skipped} rows were left out: their borrower is already on file or has no name." : "");
        }

        internal static string Name(Borrower borrower) => ((borrower.FirstName ?? "") + " " + (borrower.LastName ?? "") + " " + (borrower.Company ?? "")).Trim().ToLowerInvariant();
    }
}
