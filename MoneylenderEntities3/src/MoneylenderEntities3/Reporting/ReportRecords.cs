using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Reporting
{
    /// <summary>
    /// The aging category of a loan in a financial summary (SummaryOfFinancesRecord.LoanStatus):
    /// the least number of days the loan is late by, where GracePeriod means late within the grace
    /// period and a loan late past its grace period but under 30 days has its grace period's days.
    /// </summary>
    public static class LoanStatusType
    {
        public const int CurrentSettled = 0;
        public const int GracePeriod = 1;
        public const int PastDue31to60 = 30;
        public const int PastDue61to90 = 60;
        public const int PastDue91to120 = 90;
        public const int PastDue121More = 120;
    }

    /// <summary>
    /// Loads the due dates of a loan's regular payment schedules (also called
    /// LoanPaymentSettingsManager).
    /// </summary>
    public class PaymentScheduleLoader
    {
        public List<DateTime> PaymentDates { get; private set; } = new List<DateTime>();

        public void loadPaymentSettings(IPortfolioAccess data, Loan loan)
        {
            PaymentDates = new LoanData(data, loan).DueDates;
        }
    }

    /// <summary>
    /// What the portfolio reports gather: the loans of a lender, their transactions in the report's
    /// period, and the fixed figures of a financial summary row.
    /// </summary>
    internal static class ReportRecords
    {
        /// <summary>
        /// The loans with the status asked for, and with a share held by the lender when one is
        /// given.
        /// </summary>
        internal static List<LoanData> Loans(IPortfolioAccess data, ReportFilterLoanStatus status, Lender lender)
        {
            List<SummaryOfFinancesReport.LoanShare> all = data.Read<Loan>().Select(l => new SummaryOfFinancesReport.LoanShare { Loan = l }).ToList();
            return SummaryOfFinancesReport.FilterLoans(all, status).Select(s => new LoanData(data, s.Loan))
                .Where(l => lender == null || l.LenderSettings.Any(s => s.LenderID == lender.LenderID)).ToList();
        }

        /// <summary>
        /// Each transaction of the template's account in the report's period, with its loan and
        /// the loan's servicing borrower and lender.
        /// </summary>
        internal static List<TempRecord> Transactions(IPortfolioAccess data, ReportTemplate report, ReportFilterLoanStatus status, Lender lender)
        {
            DateTime after = ReportRun.DayAfter(report.EndDate);
            List<TempRecord> records = new List<TempRecord>();
            foreach (LoanData loan in Loans(data, status, lender))
                foreach (LoanTransaction transaction in loan.AccountTransactions(report.DefaultAccount).Where(t => t.TransactionDate >= report.StartDate && t.TransactionDate < after))
                    records.Add(new TempRecord { Transaction = transaction, Loan = loan.Loan, Borrower = loan.ServicingBorrower, Lender = loan.ServicingLender });
            return records;
        }

        /// <summary>
        /// The shares a financial summary reports: with no lender, each loan whole over the report's
        /// period; with a lender, the lender's share of each of its loans over the part of the
        /// period in which it held it.
        /// </summary>
        internal static IEnumerable<SummaryOfFinancesReport.LoanShare> Shares(IPortfolioAccess data, ReportTemplate report, Lender lender)
        {
            foreach (Loan loan in data.Read<Loan>())
            {
                LoanLenderSetting[] settings = data.Matches<LoanLenderSetting>(s => s.LoanID == loan.LoanID);
                if (lender == null)
                {
                    yield return new SummaryOfFinancesReport.LoanShare { Loan = loan, LenderSetting = settings.FirstOrDefault(s => s.IsServicingLender), startDate = report.StartDate, endDate = report.EndDate, ownership = 1 };
                    continue;
                }
                foreach (LoanLenderSetting setting in settings.Where(s => s.LenderID == lender.LenderID))
                {
                    DateTime start = setting.InterestBegins > report.StartDate ? setting.InterestBegins : report.StartDate;
                    DateTime end = setting.InterestEnds != DateTime.MinValue && setting.InterestEnds < report.EndDate ? setting.InterestEnds : report.EndDate;
                    if (start <= end)
                        yield return new SummaryOfFinancesReport.LoanShare { Loan = loan, LenderSetting = setting, startDate = start, endDate = end, ownership = setting.OwnershipRatio };
                }
            }
        }

        /// <summary>
        /// A summary row with the loan's, borrower's and lender's own figures as of the share's end.
        /// </summary>
        internal static SummaryOfFinancesRecord NewRecord(IPortfolioAccess data, SummaryOfFinancesReport.LoanShare share)
        {
            LoanData loan = new LoanData(data, share.Loan);
            Lender lender = share.LenderSetting == null ? null : data.Read<Lender>(share.LenderSetting.LenderID);
            SummaryOfFinancesRecord record = new SummaryOfFinancesRecord
            {
                Loan = share.Loan,
                Borrower = loan.ServicingBorrower,
                Lender = lender,
                AccountNumber = share.Loan.AccountNumber,
                PaidThrough = share.Loan.PaidThrough,
                NextDueDate = share.Loan.NextPaymentDue,
                AmountDueDate = share.Loan.AmountDueDate,
                CreditLimit = share.Loan.CreditLimit,
                PointsPaid = share.Loan.PointsPaid,
                CurrentInterestRate = loan.Rates.Where(r => r.FirstInstance <= share.endDate).Select(r => r.VariableRateAmount(share.endDate, data)).LastOrDefault(),
                LenderOwnershipBeginDate = share.startDate,
                LenderOwnershipEndDate = share.endDate,
                LenderOwnershipPercent = share.ownership * 100,
                LenderPricePaid = share.LenderSetting == null ? 0 : share.LenderSetting.PurchasePrice
            };
            record.HRKCZDQTFDJDNJQPLDCW = lender == null ? Guid.Empty : lender.LenderID;
            record.XHXGSJQZPNZPDKCRKKVR = record.Borrower == null ? Guid.Empty : record.Borrower.BorrowerID;
            record.BNKLQQTMNKCGFMRZSDKR = share.Loan.LoanID;
            return record;
        }

        /// <summary>
        /// The transactions of the loan's account of the given type from the given date to the end
        /// of the share, in booking order; none (and an empty account ID) when the loan has no such
        /// account.
        /// </summary>
        internal static List<LoanTransaction> Transactions(IPortfolioAccess data, Loan loan, AccountType accountType, out Guid accountId, DateTime from, DateTime end)
        {
            LoanAccount account = data.FirstOrDefault<LoanAccount>(a => a.LoanID == loan.LoanID && a.AccountType == accountType);
            accountId = account == null ? Guid.Empty : account.AccountID;
            if (account == null)
                return new List<LoanTransaction>();
            DateTime after = ReportRun.DayAfter(end);
            return data.GetTransactions(account.AccountID).Where(t => t.TransactionDate >= from && t.TransactionDate < after).OrderBy(t => t.TransactionSortableNumber).ToList();
        }
    }

    public partial class ActiveLoanPortfolioReport
    {
        protected override void compileRows(BackgroundWorker worker, DoWorkEventArgs e)
        {
            records = ReportRecords.Transactions(data, Report, LoanFilterOption, TargetLender);
        }
    }

    public partial class ArchivedPortfolioHistoryReport
    {
        protected override void compileRows(BackgroundWorker worker, DoWorkEventArgs e)
        {
            records = ReportRecords.Transactions(data, Report, LoanFilterOption, TargetLender);
        }
    }

    public partial class SummaryOfFinancesReport
    {
        protected override void compileRows(BackgroundWorker worker, DoWorkEventArgs e)
        {
            sourceRows = new List<SummaryOfFinancesRecord>();
            foreach (LoanShare share in FilterLoans(ReportRecords.Shares(data, Report, TargetLender).ToList(), LoanFilterOption))
            {
                SummaryOfFinancesRecord record = ReportRecords.NewRecord(data, share);
                calculateInterest(record, share);
                calculateFees(record, share);
                calculatePrincipal(record, share);
                calculateAmountDue(record, share);
                calculateFinalPaymentDate(record, share);
                calculateLoanStatus(record, share);
                calculatePerDiemInterest(record, share);
                for (int extension = 1; extension <= 3; extension++)
                    calculateExtension(record, share, extension);
                sourceRows.Add(record);
            }
        }

        List<LoanTransaction> getTransactions(LoanShare share, AccountType accountType, out Guid accountId, DateTime from)
        {
            return ReportRecords.Transactions(data, share.Loan, accountType, out accountId, from, share.endDate);
        }
    }

    public partial class PortfolioActiveReportData
    {
        protected override void compileRows(BackgroundWorker worker, DoWorkEventArgs e)
        {
            List<LoanHolding> holdings = ReportRecords.Shares(data, Report, TargetLender)
                .Select(s => new LoanHolding { Loan = s.Loan, LenderSetting = s.LenderSetting, startDate = s.startDate, endDate = s.endDate, ownership = s.ownership }).ToList();
            _dataSummaryOfFinances = new List<SummaryOfFinancesRecord>();
            foreach (LoanHolding g in FilterByLoanStatus(holdings, LoanFilterOption))
            {
                SummaryOfFinancesRecord s = ReportRecords.NewRecord(data, new SummaryOfFinancesReport.LoanShare { Loan = g.Loan, LenderSetting = g.LenderSetting, startDate = g.startDate, endDate = g.endDate, ownership = g.ownership });
                addInterestColumns(s, g);
                addFeeColumns(s, g);
                addBalanceColumns(s, g);
                addAmountDueColumns(s, g);
                addFinalPaymentDate(s, g);
                setLoanStatus(s, g);
                addPerDiemInterest(s, g);
                for (int extension = 1; extension <= 3; extension++)
                    addExtensionColumns(s, g, extension);
                _dataSummaryOfFinances.Add(s);
            }
        }

        private List<LoanTransaction> getTransactions(LoanHolding g, AccountType accounttype, out Guid secondaryID, DateTime from)
        {
            return ReportRecords.Transactions(data, g.Loan, accounttype, out secondaryID, from, g.endDate);
        }
    }
}
