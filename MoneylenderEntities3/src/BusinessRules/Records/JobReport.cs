/*
 * Holds one report job's settings and progress: a ticket and report ID, a start and end date, a
 * lender, a loan status filter and the chosen loan IDs.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using System;
using System.Collections.Generic;

namespace BusinessRules.Records
{
    public class JobReport
    {
        public Guid TicketID { get; set; }
        public double Progress { get; set; }
        public Guid ReportID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Guid LenderID { get; set; }
        public ReportFilterLoanStatus LoanStatuses { get; set; }
        public List<Guid> SelectedLoans { get; set; }
    }
}
