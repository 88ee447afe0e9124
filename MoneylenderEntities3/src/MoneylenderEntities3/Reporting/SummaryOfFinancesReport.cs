/*
 * Builds a summary-of-finances report with one row per SummaryOfFinancesRecord, working out each
 * row's figures from one lender's LoanShare of a loan. addRows runs every report filter over
 * sourceRows, which must already be filled, then sorts by the primary column if there is one, then
 * emits each row through addRow. The calculate methods fill the record's fields from the
 * transactions of one account type each, scaling amounts by the share's ownership multiplier and
 * mostly rounding through PortfolioSettings.RoundCurrency. FilterLoans narrows a list of shares by
 * loan status, and CreateTextManager builds the report header for either TargetLender or a
 * portfolio-wide placeholder lender.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Calculator;

namespace MoneylenderEntities3.Reporting
{
    public partial class SummaryOfFinancesReport : MultiLoanStatement, IClipLoans, IClipLender
    {
        #region Private Variables

        /// <summary>
        /// Holds the filters passed to the latest addRows call.
        /// </summary>
        ReportFilter[] filters;
        /// <summary>
        /// Candidate rows. addRows filters and reorders this list in place, so a second call starts
        /// from rows that were already filtered.
        /// </summary>
        List<SummaryOfFinancesRecord> sourceRows;

        /// <summary>
        /// When null, CreateTextManager heads the report with a placeholder "Portfolio Total"
        /// lender.
        /// </summary>
        Lender mTargetLender;
        ReportFilterLoanStatus mLoanFilterOption;

        #endregion

        #region Public Properties

        public Lender TargetLender
        {
            get { return mTargetLender; }
            set { mTargetLender = value; }
        }

        /// <summary>
        /// The static FilterLoans does not read this value; it takes the status as an argument.
        /// </summary>
        public ReportFilterLoanStatus LoanFilterOption
        {
            get { return mLoanFilterOption; }
            set { mLoanFilterOption = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Row order is filter, then sort, then emit. Sorting after filtering means only the rows
        /// that survive get sort keys.
        /// </summary>
        protected override void addRows(ReportFilter[] reportFilters)
        {
            filters = reportFilters;

            foreach (ReportFilter filter in reportFilters)
                applyFilter(filter, sourceRows);

            if (Columns.Any(column => column.IsPrimary))
            {
                // Only the first column marked IsPrimary drives the sort. Its definition strings
                // are found in defStrings at the same index the column has in Columns.
                ReportColumn primaryColumn = Columns.First(column => column.IsPrimary);
                List<string> primaryDefinition = defStrings[Array.IndexOf(Columns, primaryColumn)];

                // Keys are computed once per row into a parallel array. A fresh copy of the
                // definition list goes to each call, so any change getSortValue makes to the list
                // cannot affect the next row.
                object[] sortKeys = new object[sourceRows.Count];
                for (int i = 0; i < sourceRows.Count; i++)
                    sortKeys[i] = getSortValue(sourceRows[i], new List<string>(primaryDefinition));

                SummaryOfFinancesRecord[] sortedRows = sourceRows.ToArray();
                // Array.Sort(keys, items) reorders sortedRows to match the sorted keys. The keys
                // must be mutually comparable, and the sort is not stable, so rows with equal keys
                // may change relative order.
                Array.Sort(sortKeys, sortedRows);

                sourceRows = sortedRows.ToList();
            }

            foreach (SummaryOfFinancesRecord row in sourceRows)
            {
                // Sets the current loan, borrower and lender from the row before addRow is called,
                // so anything addRow reads from these fields matches the row being added.
                currentLoan = row.Loan;
                currentBorrower = row.Borrower;
                currentLender = row.Lender;
                addRow(row);
            }
        }

        /// <summary>
        /// AllRecords returns the same list instance, not a copy. Every other status builds a new
        /// list, and a status with no case here yields an empty list.
        /// </summary>
        public static List<LoanShare> FilterLoans(List<LoanShare> loans, ReportFilterLoanStatus status)
        {
            if (status == ReportFilterLoanStatus.AllRecords)
                return loans;

            List<LoanShare> result = new List<LoanShare>();

            switch (status)
            {
                // Counts open, satisfied and unsatisfied loans, which leaves out application and
                // denied-application statuses.
                case ReportFilterLoanStatus.AllLoans:
                    foreach (LoanShare share in loans)
                        if (share.Loan.Closed == LoanClosedStatuses.Open || share.Loan.Closed == LoanClosedStatuses.Satisfied || share.Loan.Closed == LoanClosedStatuses.Unsatisfied)
                            result.Add(share);
                    break;

                case ReportFilterLoanStatus.Open:
                    foreach (LoanShare share in loans)
                        if (share.Loan.Closed == LoanClosedStatuses.Open)
                            result.Add(share);
                    break;

                case ReportFilterLoanStatus.Closed:
                    foreach (LoanShare share in loans)
                        if (share.Loan.Closed == LoanClosedStatuses.Satisfied || share.Loan.Closed == LoanClosedStatuses.Unsatisfied)
                            result.Add(share);
                    break;

                // Only the next due date is checked, not Closed. A payment due today counts,
                // because the test is <= DateTime.Today.
                case ReportFilterLoanStatus.PaymentsDue:
                    foreach (LoanShare share in loans)
                        if (share.Loan.NextPaymentDue <= DateTime.Today)
                            result.Add(share);
                    break;

                // For a loan to count, its next payment must be due 30 or more days before today.
                // With today as the 31st, a due date on the 1st is included.
                case ReportFilterLoanStatus.PastDueLoans:
                    foreach (LoanShare share in loans)
                        if (share.Loan.NextPaymentDue <= DateTime.Today.AddDays(-30))
                            result.Add(share);
                    break;

                case ReportFilterLoanStatus.ActiveApplications:
                    foreach (LoanShare share in loans)
                        if (share.Loan.Closed == LoanClosedStatuses.Application)
                            result.Add(share);
                    break;

                case ReportFilterLoanStatus.DeniedApplications:
                    foreach (LoanShare share in loans)
                        if (share.Loan.Closed == LoanClosedStatuses.DeniedApplication)
                            result.Add(share);
                    break;

                case ReportFilterLoanStatus.AllApplications:
                    foreach (LoanShare share in loans)
                        if (share.Loan.Closed == LoanClosedStatuses.Application || share.Loan.Closed == LoanClosedStatuses.DeniedApplication)
                            result.Add(share);
                    break;

                // Open records here means live applications plus open loans.
                case ReportFilterLoanStatus.OpenRecords:
                    foreach (LoanShare share in loans)
                        if (share.Loan.Closed == LoanClosedStatuses.Application || share.Loan.Closed == LoanClosedStatuses.Open)
                            result.Add(share);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift unvisited rows into an index the loop
        /// has already passed. Every filter is tested against Report.EndDate.
        /// </summary>
        void applyFilter(ReportFilter filter, List<SummaryOfFinancesRecord> rows)
        {
            for (int i = rows.Count - 1; i >= 0; i--)
                if (!filter.FilterPasses(rows[i], Report.EndDate))
                    rows.RemoveAt(i);
        }

        /// <summary>
        /// Works from the interest account's transactions from the share's start onward. With none,
        /// every interest field stays at whatever value it already had.
        /// </summary>
        void calculateInterest(SummaryOfFinancesRecord record, LoanShare share)
        {
            List<LoanTransaction> transactions = getTransactions(share, AccountType.Interest);

            if (transactions.Count > 0)
            {
                // The opening balance is the first transaction's balance minus its own amount,
                // i.e. the balance just before it. Example: balance 150 and amount 50 give 100,
                // and ownership 0.5 makes that 50.
                record.InterestDueInitial = data.PortfolioSettings.RoundCurrency((transactions[0].AccountBalance - transactions[0].Amount) * share.ownership);
                record.InterestOutstanding = data.PortfolioSettings.RoundCurrency(transactions.Last().AccountBalance * share.ownership);

                foreach (LoanTransaction transaction in transactions)
                {
                    switch (transaction.SourceRecordType)
                    {
                        case RecordID.Loan:
                        case RecordID.LoanInterestSetting:
                            record.InterestEarned += data.PortfolioSettings.RoundCurrency(transaction.Amount * share.ownership);
                            break;
                        case RecordID.Payment:
                            // Subtracting here means a negative payment amount adds a positive
                            // value to InterestRepaid.
                            record.InterestRepaid -= data.PortfolioSettings.RoundCurrency(transaction.Amount * share.ownership);
                            break;

                        case RecordID.LoanAdjustment:
                            // Adjustments count toward InterestEarned and are also tallied as
                            // increases or decreases by addAdjustment.
                            record.InterestEarned += data.PortfolioSettings.RoundCurrency(transaction.Amount * share.ownership);
                            addAdjustment(record, transaction.Amount, share.ownership);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors calculateInterest for the fee account. Late fees, other fees and adjustments are
        /// split, and payments are turned into a positive repaid total.
        /// </summary>
        void calculateFees(SummaryOfFinancesRecord record, LoanShare share)
        {
            List<LoanTransaction> transactions = getTransactions(share, AccountType.Fees);

            if (transactions.Count > 0)
            {
                record.FeesDueInitial = data.PortfolioSettings.RoundCurrency((transactions[0].AccountBalance - transactions[0].Amount) * share.ownership);
                record.FeesOutstanding = data.PortfolioSettings.RoundCurrency(transactions.Last().AccountBalance * share.ownership);

                foreach (LoanTransaction transaction in transactions)
                {
                    switch (transaction.SourceRecordType)
                    {
                        case RecordID.LoanLateFeeSetting:
                            record.LateFeesCharged += data.PortfolioSettings.RoundCurrency(transaction.Amount * share.ownership);
                            break;
                        case RecordID.LoanOtherFeeSetting:
                        // Prepayment penalty settings are added to OtherFeesCharged in this
                        // method.
                        case RecordID.LoanPrepaymentPenaltySetting:
                            record.OtherFeesCharged += data.PortfolioSettings.RoundCurrency(transaction.Amount * share.ownership);
                            break;
                        case RecordID.Payment:
                            record.FeesRepaid -= data.PortfolioSettings.RoundCurrency(transaction.Amount * share.ownership);
                            break;
                        case RecordID.LoanAdjustment:
                            record.OtherFeesCharged += data.PortfolioSettings.RoundCurrency(transaction.Amount * share.ownership);
                            addAdjustment(record, transaction.Amount, share.ownership);
                            break;

                        // These source types are matched explicitly so that they add nothing to
                        // any fee total.
                        case RecordID.LoanLenderSetting:
                        case RecordID.LoanPaymentSetting:
                            break;
                    }
                }

                // TotalFeesCharged is only set when the fee account has transactions.
                record.TotalFeesCharged = record.LateFeesCharged + record.OtherFeesCharged + record.PrepaymentPenaltyFeesCharged;
            }
        }

        /// <summary>
        /// Loads the full principal history (from DateTime.MinValue) so the balance before the
        /// share started can be found. The list is then cut down to the share's own period.
        /// </summary>
        void calculatePrincipal(SummaryOfFinancesRecord record, LoanShare share)
        {
            record.OverallBeginningBalance = 0;
            record.OverallEndingBalance = 0;

            Guid accountId;
            List<LoanTransaction> transactions = getTransactions(share, AccountType.Principal, out accountId, DateTime.MinValue);

            if (transactions.Count > 0)
            {
                // The beginning balance is the balance after the last transaction dated before
                // share.startDate. If there is none, it stays at 0.
                LoanTransaction priorTransaction = transactions.LastOrDefault(transaction => transaction.TransactionDate < share.startDate);

                if (priorTransaction != null)
                    record.OverallBeginningBalance = priorTransaction.AccountBalance * share.ownership;

                transactions = transactions.Where(transaction => transaction.TransactionDate >= share.startDate).ToList();
            }

            // Without transactions in the share's period, the ending balance equals the beginning
            // balance.
            record.OverallEndingBalance = record.OverallBeginningBalance;

            if (transactions.Count > 0)
            {
                record.OverallEndingBalance = data.PortfolioSettings.RoundCurrency(transactions.Last().AccountBalance * share.ownership);

                foreach (LoanTransaction l in transactions)
                {
                    // Only negative payment transactions count. Subtracting them makes Payments a
                    // positive total.
                    if (l.SourceRecordType == RecordID.Payment && l.Amount < 0)
                        record.Payments -= data.PortfolioSettings.RoundCurrency(l.Amount * share.ownership);
                }
            }
        }

        /// <summary>
        /// Works out the amount due at the start and at the end, then splits the end amount into
        /// 0-30, 31-60, 61-90 and 91+ day aging buckets.
        /// </summary>
        void calculateAmountDue(SummaryOfFinancesRecord record, LoanShare share)
        {
            Guid accountId;
            List<LoanTransaction> transactions = getTransactions(share, AccountType.AmountDue, out accountId, DateTime.MinValue);

            record.AmountDue = record.AmountDueInitial = 0;
            record.Aging0 =
                record.Aging31 =
                record.Aging61 =
                record.Aging91 = 0f;

            if (transactions.Any())
            {
                // RegularPaymentAmount is only assigned when a payment-setting transaction exists;
                // otherwise it keeps its prior value.
                LoanTransaction paymentSetting = transactions.LastOrDefault(transaction => transaction.SourceRecordType == RecordID.LoanPaymentSetting);
                if (paymentSetting != null)
                {
                    record.RegularPaymentAmount = paymentSetting.Amount * share.ownership;
                }

                double g;

                // Sums late-fee charges dated after today, so they can be taken off the ending
                // amount due.
                g = transactions.Where(transaction => transaction.SourceRecordType == RecordID.LoanLateFeeSetting && transaction.TransactionDate > DateTime.Today).Sum(transaction => transaction.Amount);
                double h;

                // Sums other and prepayment-penalty fee charges dated before Report.StartDate,
                // which are taken off the starting amount due.
                h = transactions.Where(transaction => (transaction.SourceRecordType == RecordID.LoanOtherFeeSetting || transaction.SourceRecordType == RecordID.LoanPrepaymentPenaltySetting) && transaction.TransactionDate < Report.StartDate).Sum(transaction => transaction.Amount);

                LoanTransaction priorTransaction = transactions.LastOrDefault(transaction => transaction.TransactionDate < share.startDate);
                double k = 0;
                if (priorTransaction != null)
                {
                    // The starting amount due is the balance after the last transaction before the
                    // share start, minus h. With no such transaction it is 0.
                    k = priorTransaction.AccountBalance - h;
                }

                record.AmountDue = record.AmountDueInitial = data.PortfolioSettings.RoundCurrency(k * share.ownership);

                LoanTransaction lastTransaction = transactions.LastOrDefault();

                if (lastTransaction != null)
                    record.AmountDue = data.PortfolioSettings.RoundCurrency((lastTransaction.AccountBalance - g) * share.ownership);

                DateTime agingEnd = Report.EndDate;
                DateTime agingStart = Report.EndDate.AddDays(-30);

                // Aging0 through Aging91 are cumulative at first: each stage takes the previous
                // amount and removes positive charges that fell within the next older 30-day
                // window, leaving what must be older still.
                record.Aging0 = System.Math.Max(record.AmountDue, 0);

                if (record.Aging0 > 0)
                    record.Aging31 = System.Math.Max(0, record.Aging0 - (transactions.Where(transaction => transaction.TransactionDate >= agingStart && transaction.TransactionDate <= agingEnd && transaction.Amount > 0).Sum(transaction => transaction.Amount) * share.ownership));

                if (record.Aging31 > 0)
                {
                    agingEnd = agingStart;
                    agingStart = Report.EndDate.AddDays(-60);
                    record.Aging61 = System.Math.Max(0, record.Aging31 - (transactions.Where(transaction => transaction.TransactionDate >= agingStart && transaction.TransactionDate < agingEnd && transaction.Amount > 0).Sum(transaction => transaction.Amount) * share.ownership));
                }

                if (record.Aging61 > 0)
                {
                    agingEnd = agingStart;
                    agingStart = Report.EndDate.AddDays(-90);
                    record.Aging91 = System.Math.Max(0, record.Aging61 - (transactions.Where(transaction => transaction.TransactionDate >= agingStart && transaction.TransactionDate < agingEnd && transaction.Amount > 0).Sum(transaction => transaction.Amount) * share.ownership));
                }

                // Turns cumulative amounts into buckets by taking differences. Example: AmountDue
                // 500 with charges of 200, 100 and 250 in the three windows gives 300, 200 and 0.
                // The buckets are then 200, 100, 200 and 0, which sum back to 500.
                record.Aging0 = data.PortfolioSettings.RoundCurrency(record.Aging0 - record.Aging31);
                record.Aging31 = data.PortfolioSettings.RoundCurrency(record.Aging31 - record.Aging61);
                record.Aging61 = data.PortfolioSettings.RoundCurrency(record.Aging61 - record.Aging91);
            }
        }
        /// <summary>
        /// Loads the loan's payment schedule and takes its last payment date.
        /// </summary>
        void calculateFinalPaymentDate(SummaryOfFinancesRecord record, LoanShare share)
        {
            LoanPaymentSettingsManager paymentSettingsManager = new LoanPaymentSettingsManager();
            paymentSettingsManager.loadPaymentSettings(data, share.Loan);

            // The cast to DateTime? makes LastOrDefault return null on an empty schedule rather
            // than DateTime.MinValue, so no schedule gives DateTime.MaxValue.
            record.FinalPaymentDate = paymentSettingsManager.PaymentDates.Select(date => (DateTime?)date).LastOrDefault() ?? DateTime.MaxValue;
        }
        void calculateLoanStatus(SummaryOfFinancesRecord record, LoanShare share)
        {
            // Positive when the next payment date is in the past. A value of 45 days lands in
            // PastDue31to60.
            double daysLate = DateTime.Today.Subtract(share.Loan.NextPaymentDue).TotalDays;
            int gracePeriod;

            // int.MinValue on the loan marks no loan-level grace period, so the portfolio default
            // is used.
            if (share.Loan.GracePeriod == int.MinValue)
                gracePeriod = data.PortfolioSettings.GracePeriod;
            else
                gracePeriod = share.Loan.GracePeriod;

            // A loan that is not open, or is less than one day past due, is treated as current or
            // settled whatever its due date.
            if (share.Loan.Closed != LoanClosedStatuses.Open || daysLate < 1)
                record.LoanStatus = LoanStatusType.CurrentSettled;
            else if (daysLate < gracePeriod)
                record.LoanStatus = LoanStatusType.GracePeriod;
            else if (daysLate < 30)
                record.LoanStatus = gracePeriod;
            else if (daysLate < 60)
                record.LoanStatus = LoanStatusType.PastDue31to60;
            else if (daysLate < 90)
                record.LoanStatus = LoanStatusType.PastDue61to90;
            else if (daysLate < 120)
                record.LoanStatus = LoanStatusType.PastDue91to120;
            else
                record.LoanStatus = LoanStatusType.PastDue121More;
        }

        /// <summary>
        /// Per-diem interest is the daily factor times the current rate (as a percentage) times the
        /// owned interest-bearing balance. Example: balance 10000 with ownership 0.5 and rate 12
        /// gives 5000 × 0.12 × the factor.
        /// </summary>
        void calculatePerDiemInterest(SummaryOfFinancesRecord record, LoanShare share)
        {
            Guid accountId;
            List<LoanTransaction> transactions = getTransactions(share, AccountType.InterestBearing, out accountId, DateTime.MinValue);
            // Uses the balance after the last transaction on or before the share's end date. If
            // there is none, the balance is 0.
            LoanTransaction lastTransaction = transactions.LastOrDefault(transaction => transaction.TransactionDate <= share.endDate);

            double balance = 0;
            if (lastTransaction != null)
            {
                balance = lastTransaction.AccountBalance;
            }

            balance = balance * share.ownership;

            // record.CurrentInterestRate must already be set on the record, because it is read
            // here rather than worked out.
            record.PerDiemInterest = data.PortfolioSettings.RoundCurrency(CalculatorManager.GetDailyInterestFactor(share.Loan.DailyInterestModifier, data.PortfolioSettings.InterestModifier) * record.CurrentInterestRate / 100 * balance);
        }

        /// <summary>
        /// Picks the extension account, then records its starting and ending balances, the charges
        /// (positive amounts) and the payments (negative amounts, recorded as positive).
        /// </summary>
        void calculateExtension(SummaryOfFinancesRecord record, LoanShare share, int extension)
        {
            AccountType accountType;
            switch (extension)
            {
                case 2:
                    accountType = AccountType.ExtensionAccount2;
                    break;
                case 1:
                    accountType = AccountType.ExtensionAccount1;
                    break;
                default:
                    accountType = AccountType.ExtensionAccount3;
                    break;
            }

            List<LoanTransaction> transactions = getTransactions(share, accountType);

            if (transactions.Count > 0)
            {
                switch (extension)
                {
                    case 1:
                        // As for interest and fees, the starting balance is the balance just
                        // before the first transaction in the period.
                        record.Extension1StartingBalance = data.PortfolioSettings.RoundCurrency((transactions[0].AccountBalance - transactions[0].Amount) * share.ownership);
                        record.Extension1EndingBalance = data.PortfolioSettings.RoundCurrency(transactions.Last().AccountBalance * share.ownership);

                        foreach (LoanTransaction transaction in transactions)
                        {
                            // Adjustments are also tallied in the record's overall adjustment
                            // totals.
                            if (transaction.SourceRecordType == RecordID.LoanAdjustment)
                                addAdjustment(record, transaction.Amount, share.ownership);

                            if (transaction.Amount > 0)
                                record.Extension1Charged += transaction.Amount;
                            else
                                record.Extension1Paid -= transaction.Amount;
                        }
                        break;

                    case 2:
                        record.Extension2StartingBalance = data.PortfolioSettings.RoundCurrency((transactions[0].AccountBalance - transactions[0].Amount) * share.ownership);
                        record.Extension2EndingBalance = data.PortfolioSettings.RoundCurrency(transactions.Last().AccountBalance * share.ownership);

                        foreach (LoanTransaction transaction in transactions)
                        {
                            if (transaction.SourceRecordType == RecordID.LoanAdjustment)
                                addAdjustment(record, transaction.Amount, share.ownership);

                            if (transaction.Amount > 0)
                                record.Extension2Charged += transaction.Amount;
                            else
                                record.Extension2Paid -= transaction.Amount;
                        }
                        break;

                    case 3:
                        record.Extension3StartingBalance = data.PortfolioSettings.RoundCurrency((transactions[0].AccountBalance - transactions[0].Amount) * share.ownership);
                        record.Extension3EndingBalance = data.PortfolioSettings.RoundCurrency(transactions.Last().AccountBalance * share.ownership);

                        foreach (LoanTransaction transaction in transactions)
                        {
                            if (transaction.SourceRecordType == RecordID.LoanAdjustment)
                                addAdjustment(record, transaction.Amount, share.ownership);

                            if (transaction.Amount > 0)
                                record.Extension3Charged += transaction.Amount;
                            else
                                record.Extension3Paid -= transaction.Amount;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Positive amounts raise AdjustmentIncreses. Negative amounts are subtracted, so
        /// AdjustmentDecreases also grows as a positive figure.
        /// </summary>
        void addAdjustment(SummaryOfFinancesRecord record, double amount, double ownership)
        {
            if (amount > 0)
                record.AdjustmentIncreses += data.PortfolioSettings.RoundCurrency(amount * ownership);
            else
                record.AdjustmentDecreases -= data.PortfolioSettings.RoundCurrency(amount * ownership);
        }

        /// <summary>
        /// Shortcut for callers that do not need the account id.
        /// </summary>
        List<LoanTransaction> getTransactions(LoanShare share, AccountType accountType)
        {
            return getTransactions(share, accountType, out _);
        }

        /// <summary>
        /// Passes share.startDate as the date argument. The principal, amount-due and per-diem
        /// calculations call the four-argument form with DateTime.MinValue instead, so they can see
        /// transactions before the share began.
        /// </summary>
        List<LoanTransaction> getTransactions(LoanShare share, AccountType accountType, out Guid accountId)
        {
            return getTransactions(share, accountType, out accountId, share.startDate);
        }

        /// <summary>
        /// The header template is always ReportHeaderLender. A report with no target lender gets a
        /// new Lender whose company and payable-to are both "Portfolio Total".
        /// </summary>
        protected override TextManager CreateTextManager(ReportContext context)
        {
            TextManager textManager = new TextManager(TemplateType.ReportHeaderLender, data.PortfolioSettings);

            if (TargetLender != null)
                textManager.Set(context, TargetLender, data);
            else
            {
                Lender portfolioLender = new Lender();
                portfolioLender.Company = "Portfolio Total";
                portfolioLender.PayableTo = "Portfolio Total";

                textManager.Set(context, portfolioLender, data);
            }

            return textManager;
        }
        #endregion

        #region Helper Classes
        /// <summary>
        /// One lender's part in one loan. Ownership is the multiplier applied to every amount, and
        /// startDate and endDate bound the transactions each calculation uses.
        /// </summary>
        public class LoanShare
        {
            private Loan mLoan;
            private LoanLenderSetting mLenderSetting;
            private DateTime mStartDate;
            private DateTime mEndDate;
            private double mOwnership;

            public Loan Loan { get => mLoan; set => mLoan = value; }
            public LoanLenderSetting LenderSetting { get => mLenderSetting; set => mLenderSetting = value; }
            public DateTime startDate { get => mStartDate; set => mStartDate = value; }
            public DateTime endDate { get => mEndDate; set => mEndDate = value; }
            public double ownership { get => mOwnership; set => mOwnership = value; }
        }
        #endregion
    }
}
