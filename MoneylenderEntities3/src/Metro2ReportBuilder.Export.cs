using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The public way in to the Metro 2 builder (called Metro2Export by the export window): it sets the
/// reporting period, builds a record for each reportable loan of the lender and writes the file.
/// </summary>
public partial class Metro2ReportBuilder
{
    /// <summary>
    /// Builds the records for the loans the lender services, for the period from start to end (both
    /// whole days). Applications are not reported, and a closed loan is reported until the report
    /// that first showed it closed. A loan whose record cannot be built (its data is incomplete) is
    /// left out and its account number is put in skipped. With saveChanges the advanced reporting
    /// state of the borrowers, borrower settings and loans is written to the portfolio.
    /// </summary>
    public List<Metro2AccountRecord> GenerateM2Records(MoneylenderEntities3.IPortfolioAccess portfolio, MoneylenderEntities3.Records.Lender lender, DateTime start, DateTime end, bool saveChanges, out List<string> skipped)
    {
        periodStart = start.Date;
        reportDate = end.Date.AddDays(1);
        skipped = new List<string>();
        List<Metro2AccountRecord> records = new List<Metro2AccountRecord>();
        foreach (MoneylenderEntities3.Records.LoanLenderSetting setting in portfolio.Matches<MoneylenderEntities3.Records.LoanLenderSetting>(s => s.LenderID == lender.LenderID && s.IsServicingLender))
        {
            MoneylenderEntities3.Records.Loan loan = portfolio.Read<MoneylenderEntities3.Records.Loan>(setting.LoanID);
            if (loan == null || loan.Closed == MoneylenderEntities3.LoanClosedStatuses.Application || loan.Closed == MoneylenderEntities3.LoanClosedStatuses.DeniedApplication)
                continue;
            if (loan.Closed != MoneylenderEntities3.LoanClosedStatuses.Open)
            {
                if (loan.M2ClosedReportedOn != DateTime.MinValue && loan.M2ClosedReportedOn != reportDate)
                    continue;
                loan.M2ClosedReportedOn = reportDate;
            }
            Metro2AccountRecord record = TryBuildRecord(portfolio, lender, loan, saveChanges);
            if (record == null)
                skipped.Add(loan.AccountNumber);
            else
                records.Add(record);
        }
        return records;
    }

    /// <summary>
    /// The text of the Metro 2 file: header, one line per record, trailer.
    /// </summary>
    public string GenerateM2FileContents(List<Metro2AccountRecord> records, MoneylenderEntities3.Records.Lender lender)
    {
        return BuildReport(records, lender);
    }
}
