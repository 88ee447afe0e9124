using System;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3
{
    public partial class StatementData
    {
        /// <summary>
        /// The value of a 1098 or 1096 tag for the loan being printed, for the calendar year before
        /// the target date. The 1096 counts and totals cover every loan the loan's servicing lender
        /// services. A value that the form leaves blank is null.
        /// </summary>
        private object GetTaxFormTagValue(string tagName)
        {
            if (Loan == null)
                return null;
            DateTime start = new DateTime(targetDate.Year - 1, 1, 1);
            DateTime end = start.AddYears(1);
            Func<DateTime, bool> inYear = d => d >= start && d < end;
            switch (tagName)
            {
                case "1098MortgageInterest":
                    return TaxableInterest(Loan, start, end);
                case "1098MortgagePrincipal":
                    if (inYear(Loan.Loan.OriginationDate) || inYear(Loan.Loan.OwnershipDate))
                        return null;
                    return GetBalanceAtDate(AccountType.Principal, start.AddDays(-1));
                case "1098MortgageInsurance":
                    return Loan.EscrowDisbursements.Where(d => inYear(d.Date) && d.DisbursementType == EscrowDisbursementType.MortgageInsurance).Sum(d => d.Amount);
                case "1098PropertyTax":
                    return Loan.EscrowDisbursements.Where(d => inYear(d.Date) && d.DisbursementType == EscrowDisbursementType.PropertyTax).Sum(d => d.Amount);
                case "1098PointsPaid":
                    return inYear(Loan.Loan.OriginationDate) ? (object)Loan.Loan.PointsPaid : null;
                case "1098OwnershipDate":
                    return Loan.Loan.OwnershipDate != Loan.Loan.OriginationDate && inYear(Loan.Loan.OwnershipDate) ? (object)Loan.Loan.OwnershipDate : null;
                case "1096FormCount":
                case "1096FormCountNoBusiness":
                case "1096Form1098Total":
                case "1096Form1098TotalNoBusiness":
                    bool noBusiness = tagName.EndsWith("NoBusiness");
                    long count = 0;
                    double total = 0;
                    Lender lender = Loan.ServicingLender;
                    if (lender == null)
                        return null;
                    foreach (var setting in Loan.Access.Matches<LoanLenderSetting>(s => s.LenderID == lender.LenderID && s.IsServicingLender))
                    {
                        var serviced = new CompleteLoanRecord(Loan.Access, setting.LoanID);
                        if (serviced.Loan == null)
                            continue;
                        double interest = TaxableInterest(serviced, start, end);
                        if (interest <= 0)
                            continue;
                        if (noBusiness && serviced.ServicingBorrower != null && !string.IsNullOrEmpty(serviced.ServicingBorrower.Company))
                            continue;
                        count++;
                        total += interest;
                    }
                    if (tagName.StartsWith("1096FormCount"))
                        return count;
                    return total;
            }
            return null;
        }

        /// <summary>
        /// The interest the loan's payments paid between the two dates (end excluded), leaving out
        /// returned payments.
        /// </summary>
        private static double TaxableInterest(CompleteLoanRecord loan, DateTime start, DateTime end)
        {
            return loan.Payments.Where(p => !p.Returned && p.PaymentDate >= start && p.PaymentDate < end).Sum(p => p.Interest);
        }
    }
}
