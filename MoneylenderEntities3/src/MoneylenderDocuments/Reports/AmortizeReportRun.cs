/*
 * Turns a loan's calculated amortization schedule into numbered report rows and adds the rows that
 * fall within the report's date range. compileRows must run first, because it fills the line list
 * that addRows filters and that AmortizeLines exposes. SetPortfolioAccess swaps in the data source
 * and compiles at once, with no progress reporting. After that call, AmortizeLines holds the whole
 * schedule, not filtered by date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Reporting;
using MoneylenderEntities3.Calculator;

namespace MoneylenderDocuments.Reports
{
    public class AmortizeReportRun : ReportRun
    {
        /// <summary>
        /// Stays null until compileRows runs with a current loan, and while it is null addRows adds
        /// no rows.
        /// </summary>
        private List<AmortizeReportPayment> lines;

        protected override void addRows(ReportFilter[] filters)
        {
            if (lines == null)
            {
                return;
            }
            

            // Sets the loan, primary borrower and servicing lender IDs before any row is added,
            // using Guid.Empty where no matching setting exists.
            if (CurrentLoan != null)
            {
                loanID = CurrentLoan.Value;
                LoanBorrowerSetting bpri = data.FirstOrDefault<LoanBorrowerSetting>(ll => ll.LoanID == loanID && ll.IsPrimary == true);
                borrowerID = bpri == null ? Guid.Empty : bpri.BorrowerID;
                LoanLenderSetting lls = data.FirstOrDefault<LoanLenderSetting>(ll => ll.LoanID == loanID && ll.IsServicingLender == true);
                lenderID = lls == null ? Guid.Empty : lls.LenderID;
            }

            foreach (AmortizeReportPayment amp in lines)
            {
                // Both report dates are inclusive bounds here.
                if (amp.PaymentDate >= Report.StartDate && amp.PaymentDate <= Report.EndDate)
                {
                    AddGenericRow(amp);
                }
            }
        }

        protected override void compileRows(BackgroundWorker chief, DoWorkEventArgs e)
        {
            if (CurrentLoan == null)
            {
                return;
            }

            CalculatedLoan calcLoan = CalculatorManager.BuildAmortizationSchedule(data, data.Read<Loan>(CurrentLoan.Value));

            lines = new List<AmortizeReportPayment>();
            // c is both the progress counter and the 1-based payment number. It is incremented
            // only in the initializer, after progress has been reported.
            int c = 1;
            foreach (Payment p in calcLoan.Payments)
            {
                if (chief != null)
                {
                    // Multiplying before the integer division keeps precision, so 4 payments
                    // report 25, 50, 75 and 100. An empty schedule never enters the loop, so Count
                    // is never zero here.
                    chief.ReportProgress(c * 100 / calcLoan.Payments.Count);
                }
                // JustPIAmount sums only principal and interest, so fees are left out of it.
                AmortizeReportPayment amp = new AmortizeReportPayment()
                {
                    Amount = p.Amount,
                    Balance = p.LoanBalance,
                    Description = p.Description,
                    Interest = p.Interest,
                    PaymentDate = p.PaymentDate,
                    PaymentNumber = c++,
                    Principal = p.Principal,
                    Fees = p.Fees,
                    JustPIAmount = p.Principal + p.Interest
                };
                lines.Add(amp);
            }
        }

        public void SetPortfolioAccess(IPortfolioAccess so)
        {
            this.data = so;
            compileRows(null, null);
        }

        public List<AmortizeReportPayment> AmortizeLines { get { return lines; } }

        /// <summary>
        /// The header uses the loan template and is given no loan when no current loan is set.
        /// </summary>
        protected override DocumentTextManager CreateTextManager(ReportTextData report)
        {
            DocumentTextManager dtm = new DocumentTextManager(TemplateType.ReportHeaderLoan, data.PortfolioSettings);
            dtm.Set(report, CurrentLoan == null ? null : data.Read<Loan>(CurrentLoan.Value), data);
            return dtm;
        }
    }
}

namespace MoneylenderEntities3.Reporting
{
    public class AmortizeReportPayment
    {
        [StoreItemProperty(MineDex.FieldTypes.Money)]
        public double Amount { get; set; }
        public double JustPIAmount { get; set; }
        public double Balance { get; set; }
        public string Description { get; set; }
        public DateTime PaymentDate { get; set; }
        public double Principal { get; set; }
        public double Interest { get; set; }
        public double Fees { get; set; }

        public int PaymentNumber { get; set; }
    }
}
