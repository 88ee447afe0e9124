using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Reporting
{
    public partial class TotalsReport
    {
        /// <summary>
        /// The payments collected in the report's period on the loans with the report's status (and
        /// the target lender's loans), each with its loan and the loan's servicing borrower and
        /// lender.
        /// </summary>
        protected override void compileRows(BackgroundWorker worker, DoWorkEventArgs e)
        {
            DateTime after = DayAfter(Report.EndDate);
            srpcds = new List<SummaryOfPaymentsRecord>();
            foreach (Loan loan in filterLoans(data.Read<Loan>().ToList()))
            {
                LoanData bundle = new LoanData(data, loan);
                if (TargetLender != null && !bundle.LenderSettings.Any(s => s.LenderID == TargetLender.LenderID))
                    continue;
                foreach (Payment payment in bundle.Payments)
                {
                    SummaryOfPaymentsRecord record = new SummaryOfPaymentsRecord { Payment = payment, Loan = loan, Borrower = bundle.ServicingBorrower, Lender = bundle.ServicingLender };
                    if (record.DateCollected >= Report.StartDate && record.DateCollected < after)
                        srpcds.Add(record);
                }
            }
            srpcds = srpcds.OrderBy(r => r.DateCollected).ToList();
        }
    }
}
