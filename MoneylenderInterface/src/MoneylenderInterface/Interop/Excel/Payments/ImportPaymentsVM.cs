using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Interop.Excel.Payments
{
    /// <summary>
    /// File ▸ Import ▸ Payments from Excel: one payment a row, on the loan its account number names
    /// (or on the selected loan when no account number is mapped); each loan paid is recalculated
    /// from its earliest imported payment.
    /// </summary>
    public class ImportPaymentsVM : ExcelImportVM
    {
        private static readonly string[] fields = { "Account Number", "Date", "Amount", "Description" };

        public ImportPaymentsVM(IPortfolioAccess data) : base(data)
        {
            Start();
        }

        /// <summary>
        /// The loan the rows are paid on when no column gives the account number.
        /// </summary>
        public Loan SelectedLoan { get; set; }

        public override string[] Fields => fields;

        protected override Func<object>[] Pages => new Func<object>[]
        {
            () => new ChooseExcelFile { DataContext = this },
            () => new PaymentMapFields { DataContext = this },
            () => new PreviewImport { DataContext = this },
            () => new ImportComplete { DataContext = this },
        };

        protected override string ImportRows()
        {
            var loans = data.Read<Loan>().GroupBy(loan => loan.AccountNumber ?? "").ToDictionary(group => group.Key, group => group.First());
            var paid = new Dictionary<Guid, DateTime>();
            int added = 0, skipped = 0;
            foreach (var row in Rows)
            {
                string account = Text(row, "Account Number");
                Loan loan = account.Length == 0 ? SelectedLoan : loans.TryGetValue(account, out Loan found) ? found : null;
                double amount = Number(row, "Amount");
                DateTime date = Date(row, "Date");
                if (loan == null || amount <= 0 || date == DateTime.MinValue)
                {
                    skipped++;
                    continue;
                }
                try
                {
                    data.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = date, DateApplied = date, Amount = amount, Description = Text(row, "Description") });
                }
                catch (InvalidOperationException)
                {
                    skipped++;
                    continue;
                }
                paid[loan.LoanID] = paid.TryGetValue(loan.LoanID, out DateTime earliest) && earliest < date ? earliest : date;
                added++;
            }
            foreach (var loan in paid)
                data.calculateLoan(loan.Key, loan.Value);
            return $"{added} payments imported on {paid.Count} loans." + (skipped > 0 ? $"  {skipped} rows were left out: no loan, amount or date, or the demo's payment limit." : "");
        }
    }
}
