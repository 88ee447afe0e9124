using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.BackplaneProcess;
using MoneylenderInterface.Interop.Excel.Borrowers;

namespace MoneylenderInterface.Interop.Excel.Loans
{
    /// <summary>
    /// File ▸ Import ▸ Loans from Excel: one loan a row, of the chosen kind, serviced by the chosen
    /// lender. The row's borrower is matched to one already on file by name, or added. Each loan
    /// gets its principal, rate and monthly payment settings and is calculated.
    /// </summary>
    public class ImportLoanWizardVM : ExcelImportVM
    {
        /// <summary>
        /// A row's borrower and the one on file it is taken to be (none: a new borrower).
        /// </summary>
        public class BorrowerMatch
        {
            public string Name { get; set; }
            public Borrower Existing { get; set; }
            public string Match => Existing == null ? "New borrower" : "On file";
        }

        private static readonly string[] loanFields = { "Account Number", "Loan Date", "Principal", "Rate", "Payment", "Payments", "First Payment" };
        private static readonly string[] borrowerFields = { "First Name", "Last Name", "Company", "Email", "Phone", "Address", "City", "State", "Zip" };
        private List<BorrowerMatch> matches = new List<BorrowerMatch>();
        private List<Lender> lenders = new List<Lender>();
        private Lender selectedLender;
        private LoanType selectedLoanType = LoanType.Amortized;

        public ImportLoanWizardVM() : base(null)
        {
        }

        public override string[] Fields => loanFields.Concat(borrowerFields).ToArray();

        public IEnumerable<ExcelColumnMapping> LoanMappings => Mappings.Where(mapping => loanFields.Contains(mapping.Field));

        public IEnumerable<ExcelColumnMapping> BorrowerMappings => Mappings.Where(mapping => borrowerFields.Contains(mapping.Field));

        public LoanType[] LoanTypes => new[] { LoanType.Amortized, LoanType.AmortizedDailyInterest, LoanType.FixedSchedule, LoanType.Precomputed, LoanType.Informal };

        public LoanType SelectedLoanType { get => selectedLoanType; set => SetProperty(() => SelectedLoanType, ref selectedLoanType, value); }

        public List<BorrowerMatch> Matches { get => matches; set => SetProperty(() => Matches, ref matches, value); }

        public List<Lender> Lenders { get => lenders; set => SetProperty(() => Lenders, ref lenders, value); }

        public Lender SelectedLender { get => selectedLender; set => SetProperty(() => SelectedLender, ref selectedLender, value); }

        protected override Func<object>[] Pages => new Func<object>[]
        {
            () => new ChooseFile { DataContext = this },
            () => new ChooseLoanWizard { DataContext = this },
            () => new WizardMapping { DataContext = this },
            () => new BorrowerMapping { DataContext = this },
            () => new BorrowerMatching { DataContext = this },
            () => new ChooseLender { DataContext = this },
            () => new PostProcessEdits { DataContext = this },
            () => new Summary { DataContext = this },
        };

        /// <summary>
        /// Runs the wizard over the portfolio, owned by the main window.
        /// </summary>
        public void ImportExcelLoans(Window mainView, IPortfolioAccess data)
        {
            Open(data);
            Common.ShowDialog(() => new MultistepWindow { Title = "Import Loans from Excel" }, this, mainView);
        }

        /// <summary>
        /// Starts the wizard on the portfolio: its lenders to choose from, the first chosen.
        /// </summary>
        public void Open(IPortfolioAccess data)
        {
            this.data = data;
            Lenders = data.Read<Lender>().OrderBy(lender => lender.ToString()).ToList();
            SelectedLender = Lenders.FirstOrDefault();
            Start();
        }

        protected override void GoTo(int next)
        {
            if (next == 4)
                MatchBorrowers();
            base.GoTo(next);
        }

        /// <summary>
        /// Matches each row's borrower to one on file by first and last name, or company.
        /// </summary>
        public void MatchBorrowers()
        {
            var known = data.Read<Borrower>().GroupBy(ImportBorrowersVM.Name).ToDictionary(group => group.Key, group => group.First());
            Matches = Rows.Select(row => RowBorrower(row)).Select(borrower => new BorrowerMatch
            {
                Name = (borrower.FirstName + " " + borrower.LastName + " " + borrower.Company).Trim(),
                Existing = known.TryGetValue(ImportBorrowersVM.Name(borrower), out Borrower existing) ? existing : null,
            }).ToList();
        }

        private Borrower RowBorrower(object[] row) => new Borrower
        {
            BorrowerID = Guid.NewGuid(), FirstName = Text(row, "First Name"), LastName = Text(row, "Last Name"), Company = Text(row, "Company"),
            EmailAddress = Text(row, "Email"), DayPhone = Text(row, "Phone"), MailingAddress = Text(row, "Address"), MailingCity = Text(row, "City"),
            MailingState = Text(row, "State"), MailingPostalCode = Text(row, "Zip"),
        };

        protected override string ImportRows()
        {
            MatchBorrowers();
            var accounts = new HashSet<string>(data.Read<Loan>().Select(loan => loan.AccountNumber));
            var added = new Dictionary<string, Borrower>();
            int imported = 0, skipped = 0, newBorrowers = 0, i = 0;
            foreach (var row in Rows)
            {
                var match = Matches[i++];
                string account = Text(row, "Account Number");
                DateTime opened = Date(row, "Loan Date");
                if (account.Length == 0 || accounts.Contains(account) || opened == DateTime.MinValue)
                {
                    skipped++;
                    continue;
                }
                Borrower borrower = match.Existing;
                if (borrower == null && match.Name.Length > 0)
                {
                    var fresh = RowBorrower(row);
                    if (!added.TryGetValue(ImportBorrowersVM.Name(fresh), out borrower))
                    {
                        borrower = fresh;
                        data.Write(borrower);
                        added[ImportBorrowersVM.Name(fresh)] = borrower;
                        newBorrowers++;
                    }
                }

                var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = account, LoanType = SelectedLoanType, Closed = LoanClosedStatuses.Open, OriginationDate = opened, GracePeriod = data.PortfolioSettings.GracePeriod, PaymentCount = (int)Number(row, "Payments") };
                data.Write(loan);
                if (borrower != null)
                    data.Write(new LoanBorrowerSetting { LoanBorrowerID = Guid.NewGuid(), LoanID = loan.LoanID, BorrowerID = borrower.BorrowerID, IsPrimary = true });
                if (SelectedLender != null)
                    data.Write(new LoanLenderSetting { LoanLenderID = Guid.NewGuid(), LoanID = loan.LoanID, LenderID = SelectedLender.LenderID, IsServicingLender = true, OwnershipRatio = 1 });
                // The loan was lent before it came in: its principal is not disbursed again.
                data.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = Number(row, "Principal"), DatePaid = opened, Description = "Principal", ShouldDisburse = false });
                data.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = Number(row, "Rate"), InterestType = LoanInterestTypes.AnnualRate, ScheduleType = ScheduleTypes.Monthly, FirstInstance = opened });
                if (SelectedLoanType != LoanType.Informal)
                {
                    DateTime first = Date(row, "First Payment");
                    data.Write(new LoanPaymentSetting
                    {
                        LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = Number(row, "Payment"), PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly,
                        FirstInstance = first == DateTime.MinValue ? opened.AddMonths(1) : first,
                        NoEnd = loan.PaymentCount > 0 ? ScheduleEndTypes.OccurrenceCount : ScheduleEndTypes.NoEnd, OccurrenceCount = loan.PaymentCount,
                    });
                }
                data.calculateLoan(loan.LoanID);
                accounts.Add(account);
                imported++;
            }
            return $"{imported} loans imported, {newBorrowers} new borrowers added." + (skipped > 0 ? $"  {skipped} rows were left out: no account number or loan date, or the account number is already on file." : "");
        }
    }
}
