/*
 * Builds the rows of a portfolio report from a list of per-loan summary records. addRows drops
 * records that fail any supplied filter, optionally sorts the rest by the value of the first
 * primary column, and then, for each record, sets the current lender, borrower and loan
 * identifiers before calling addCalculatedRow. The private add* and setLoanStatus helpers fill the
 * interest, fee, balance, amount-due, aging, extension, per-diem, final-payment and status fields
 * of a SummaryOfFinancesRecord from the transactions of a LoanHolding, with most amounts
 * multiplied by the holding's ownership and rounded through Common.RoundCurrency. Transactions
 * come through getTransactions overloads that default the start date to the holding's startDate
 * unless a caller passes DateTime.MinValue for full history. FilterByLoanStatus is a separate
 * static helper that selects holdings by closed status or next due date.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MoneylenderEntities3.Records;
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;

namespace MoneylenderEntities3.Reporting
{
    //Portfolio Active
    public partial class PortfolioActiveReportData : ReportRun, IClipLoans, IClipLender
    {
        /// <summary>
        /// Filtering runs before sorting, so the sort only handles records that stay in the report,
        /// and sorting runs before the row loop, so rows are added in sorted order.
        /// </summary>
        protected override void addRows(ReportFilter[] filters)
        {
            // Keeps the filters passed to the most recent call in the _filters field.
            _filters = filters;
            // Each filter removes its failing records from the same list in turn, so a record
            // stays only if it passes every filter; an empty array leaves the list unchanged.
            foreach (ReportFilter reportFltr in filters)
            {
                removeOutsideFilter(reportFltr, _dataSummaryOfFinances);
            }

            // Sorting happens only when some column is marked primary; otherwise records keep
            // their incoming order.
            if (Columns.Any(a => a.IsPrimary == true))
            {
                ReportColumn rptColFirstPrimary = Columns.First(c => c.IsPrimary == true);
                // defStrings is indexed by column position, so the index of the first primary
                // column in Columns selects its definition strings.
                List<String> holdingDefinitionsAtIndex = defStrings[Array.IndexOf(Columns, rptColFirstPrimary)];
                //take out values so I don't need to recalculate them for every sorting operation
                Object[] holdingDefinitions = new Object[_dataSummaryOfFinances.Count];
                for (int i = 0; i < _dataSummaryOfFinances.Count; i++)
                {
                    // Each call gets a fresh copy of the definition list, so a change
                    // getDefinitionValue makes to the list cannot carry over to the next record.
                    holdingDefinitions[i] = getDefinitionValue(_dataSummaryOfFinances[i], new List<String>(holdingDefinitionsAtIndex));
                }
                SummaryOfFinancesRecord[] holdingDataRecords = _dataSummaryOfFinances.ToArray();
                // Array.Sort with a keys array reorders holdingDataRecords to match the sorted
                // keys; the keys must be mutually comparable or the sort throws, and equal keys
                // may not keep their relative order.
                Array.Sort(holdingDefinitions, holdingDataRecords);

                //replace old data with sorted data
                _dataSummaryOfFinances = holdingDataRecords.ToList();
            }



            // LenderID, BorrowerID and _actualLoanID are set before each addCalculatedRow call, so
            // they hold the current record's values while that row is built.
            foreach (var kv in _dataSummaryOfFinances)
            {
                LenderID = kv.HRKCZDQTFDJDNJQPLDCW;
                BorrowerID = kv.XHXGSJQZPNZPDKCRKKVR;
                _actualLoanID = kv.BNKLQQTMNKCGFMRZSDKR;
                addCalculatedRow(kv);
            }
        }

        /** Loan(s)  to be summed for Lender's Report */
        private List<SummaryOfFinancesRecord> _dataSummaryOfFinances;

        /** Lender to be used in report. If not set no filter is
                applied and report will be for all above */
        private Lender _lender = null;
        /** Lender to be used in report. If not set no filter is
                applied and report will be for all above */
        public Lender TargetLender
        {
            get { return _lender; }
            set { _lender = value; }
        }

        /** Option To Report On */
        private ReportFilterLoanStatus _loanStatus;
        /** Option To Report On */
        public ReportFilterLoanStatus LoanFilterOption
        {
            get { return _loanStatus; }
            set { _loanStatus = value; }
        }

        /// <summary>
        /// Filters received by the latest addRows call.
        /// </summary>
        private ReportFilter[] _filters;

        /// <summary>
        /// Returns a new list for every status except AllRecords, which returns the input list
        /// itself. The date cases ignore the closed status. For example, a loan whose next payment
        /// was due 31 days ago is picked by both PaymentsDue and PastDueLoans, while one due 10
        /// days ago is picked only by PaymentsDue.
        /// </summary>
        public static List<LoanHolding> FilterByLoanStatus(List<LoanHolding> gv, ReportFilterLoanStatus r)
        {
            switch (r)
            {
                // Any status value without a case below yields an empty list, so all holdings are
                // dropped.
                default:
                    return new List<LoanHolding>();
                case ReportFilterLoanStatus.AllRecords:
                    // The caller gets the same list instance, so changing the result also changes
                    // the input.
                    return gv;
                // Open loans plus both closed outcomes; applications and denied applications are
                // left out.
                case ReportFilterLoanStatus.AllLoans:
                    {
                        List<LoanHolding> result = new List<LoanHolding>();
                        foreach (LoanHolding g in gv)
                        {
                            if ((g.Loan.Closed == LoanClosedStatuses.Open || g.Loan.Closed == LoanClosedStatuses.Satisfied || g.Loan.Closed == LoanClosedStatuses.Unsatisfied))
                                result.Add(g);
                        }
                        return result;
                    }
                case ReportFilterLoanStatus.Open:
                    {
                        List<LoanHolding> result = new List<LoanHolding>();
                        foreach (LoanHolding g in gv)
                        {
                            if (g.Loan.Closed == LoanClosedStatuses.Open)
                                result.Add(g);
                        }
                        return result;
                    }
                case ReportFilterLoanStatus.Closed:
                    {
                        List<LoanHolding> result = new List<LoanHolding>();
                        foreach (LoanHolding g in gv)
                        {
                            if ((g.Loan.Closed == LoanClosedStatuses.Satisfied || g.Loan.Closed == LoanClosedStatuses.Unsatisfied))
                                result.Add(g);
                        }
                        return result;
                    }
                case ReportFilterLoanStatus.PaymentsDue:
                    {
                        List<LoanHolding> result = new List<LoanHolding>();
                        foreach (LoanHolding g in gv)
                        {
                            // Keeps holdings whose next payment falls on or before today, whatever
                            // their closed status.
                            if (g.Loan.NextPaymentDue <= DateTime.Today)
                                result.Add(g);
                        }
                        return result;
                    }
                case ReportFilterLoanStatus.PastDueLoans:
                    {
                        List<LoanHolding> result = new List<LoanHolding>();
                        foreach (LoanHolding g in gv)
                        {
                            // Keeps holdings whose next payment is at least 30 days before today.
                            if (g.Loan.NextPaymentDue <= DateTime.Today.AddDays(-30))
                                result.Add(g);
                        }
                        return result;
                    }
                case ReportFilterLoanStatus.ActiveApplications:
                    {
                        List<LoanHolding> result = new List<LoanHolding>();
                        foreach (LoanHolding g in gv)
                        {
                            if (g.Loan.Closed == LoanClosedStatuses.Application)
                                result.Add(g);
                        }
                        return result;
                    }
                case ReportFilterLoanStatus.DeniedApplications:
                    {
                        List<LoanHolding> result = new List<LoanHolding>();
                        foreach (LoanHolding g in gv)
                        {
                            if (g.Loan.Closed == LoanClosedStatuses.DeniedApplication)
                                result.Add(g);
                        }
                        return result;
                    }
                case ReportFilterLoanStatus.AllApplications:
                    {
                        List<LoanHolding> result = new List<LoanHolding>();
                        foreach (LoanHolding g in gv)
                        {
                            if (g.Loan.Closed == LoanClosedStatuses.Application || g.Loan.Closed == LoanClosedStatuses.DeniedApplication)
                                result.Add(g);
                        }
                        return result;
                    }
                // Combines pending applications with open loans.
                case ReportFilterLoanStatus.OpenRecords:
                    {
                        List<LoanHolding> result = new List<LoanHolding>();
                        foreach (LoanHolding g in gv)
                        {
                            if (g.Loan.Closed == LoanClosedStatuses.Application || g.Loan.Closed == LoanClosedStatuses.Open)
                                result.Add(g);
                        }
                        return result;
                    }
            }
        }

        /** Removes Loans from dataSummaryOfFinances that are outside the filter to make the
                method for inserting dummy Loans redundant.
                @param i_reportFltr Filter to be applied. Extracts StartDate and EndDate from here
                @param i_toBeFiltered Records stored in a list that the filter will be applied to */
        private void removeOutsideFilter(ReportFilter i_reportFltr, List<SummaryOfFinancesRecord> i_toBeFiltered)
        {
            // Walks backward so that RemoveAt only shifts entries that have already been checked;
            // the list passed in is changed in place.
            for (Int32 i = i_toBeFiltered.Count - 1; i >= 0; i--)
            {
                // FilterPasses is given the report's end date as its reference date.
                if (i_reportFltr.FilterPasses(i_toBeFiltered[i], Report.EndDate) == false)
                    i_toBeFiltered.RemoveAt(i);
            }
        }


        /** Produces the Interest Due Initial, Interest Outstanding, and Interest Earned columns of
         * the Asset Summary Report */
        private void addInterestColumns(SummaryOfFinancesRecord s, LoanHolding loaniter)
        {
            // The first transaction's balance minus its amount is the interest balance before the
            // period. For example, a balance of 150 after an amount of 50 at ownership 0.5 gives
            // InterestDueInitial (150 - 50) * 0.5 = 50. If there are no transactions, every
            // interest field is left untouched.
            var a = getTransactions(loaniter, AccountType.Interest);
            if (a.Count > 0)
            {
                s.InterestDueInitial = (a[0].AccountBalance - a[0].Amount) * loaniter.ownership;
                s.InterestDueInitial = Common.RoundCurrency(s.InterestDueInitial);
                s.InterestOutstanding = a.Last().AccountBalance * loaniter.ownership;
                s.InterestOutstanding = Common.RoundCurrency(s.InterestOutstanding);
                // Each term is rounded before it is summed, and the fields are added to with +=
                // and -=, so they must start at zero for a record; running this twice on the same
                // record doubles the totals.
                foreach (LoanTransaction lt in a)
                {
                    // Source types without a case here do not affect any total.
                    switch (lt.SourceRecordType)
                    {
                        case RecordID.Loan:
                            s.InterestEarned += Common.RoundCurrency(lt.Amount * loaniter.ownership);
                            break;
                        case RecordID.LoanInterestSetting:
                            s.InterestEarned += Common.RoundCurrency(lt.Amount * loaniter.ownership);
                            break;
                        // Subtracting turns a negative payment amount into a positive repaid
                        // total: an amount of -40 at ownership 0.5 adds 20 to InterestRepaid.
                        case RecordID.Payment:
                            s.InterestRepaid -= Common.RoundCurrency(lt.Amount * loaniter.ownership);
                            break;
                        // Adjustments count toward InterestEarned and also toward the adjustment
                        // increase or decrease totals.
                        case RecordID.LoanAdjustment:
                            s.InterestEarned += Common.RoundCurrency(lt.Amount * loaniter.ownership);
                            addAdjustment(s, lt.Amount, loaniter.ownership);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Positive amounts go to AdjustmentIncreses. Zero or negative amounts go to
        /// AdjustmentDecreases as a positive figure: -30 at ownership 0.5 adds 15. A zero amount
        /// takes the decrease branch and adds nothing.
        /// </summary>
        private void addAdjustment(SummaryOfFinancesRecord record, double amount, double ownership)
        {
            if (amount > 0)
            {
                record.AdjustmentIncreses += Common.RoundCurrency(amount * ownership);
            }
            else
            {
                record.AdjustmentDecreases -= Common.RoundCurrency(amount * ownership);
            }
        }

        /** Produces the Fees Due Initial, Fees Outstanding, and Fees Earned columns of
         * the Asset Summary Report. */
        private void addFeeColumns(SummaryOfFinancesRecord s, LoanHolding loaniter)
        {
            // Works like the interest columns but on the Fees account, using the same
            // balance-minus-amount rule for the starting value.
            var a = getTransactions(loaniter, AccountType.Fees);
            if (a.Count > 0)
            {
                s.FeesDueInitial = (a[0].AccountBalance - a[0].Amount) * loaniter.ownership;
                s.FeesDueInitial = Common.RoundCurrency(s.FeesDueInitial);
                s.FeesOutstanding = a.Last().AccountBalance * loaniter.ownership;
                s.FeesOutstanding = Common.RoundCurrency(s.FeesOutstanding);
                foreach (LoanTransaction lt in a)
                {
                    switch (lt.SourceRecordType)
                    {
                        case RecordID.LoanLateFeeSetting:
                            s.LateFeesCharged += Common.RoundCurrency(lt.Amount * loaniter.ownership);
                            break;
                        case RecordID.LoanOtherFeeSetting:
                            s.OtherFeesCharged += Common.RoundCurrency(lt.Amount * loaniter.ownership);
                            break;
                        // Prepayment penalty transactions are added to OtherFeesCharged, not to a
                        // separate prepayment total.
                        case RecordID.LoanPrepaymentPenaltySetting:
                            s.OtherFeesCharged += Common.RoundCurrency(lt.Amount * loaniter.ownership);
                            break;
                        // A negative fee payment amount becomes a positive FeesRepaid figure
                        // through the subtraction.
                        case RecordID.Payment:
                            s.FeesRepaid -= Common.RoundCurrency(lt.Amount * loaniter.ownership);
                            break;
                        case RecordID.LoanAdjustment:
                            s.OtherFeesCharged += Common.RoundCurrency(lt.Amount * loaniter.ownership);
                            addAdjustment(s, lt.Amount, loaniter.ownership);
                            break;
                        // Lender and payment setting entries are listed explicitly but change
                        // nothing, the same as unlisted source types.
                        case RecordID.LoanLenderSetting:
                            break;
                        case RecordID.LoanPaymentSetting:
                            break;
                    }
                }
                // PrepaymentPenaltyFeesCharged is not written in this method, so it adds only
                // whatever value the record already held.
                s.TotalFeesCharged = s.LateFeesCharged + s.OtherFeesCharged + s.PrepaymentPenaltyFeesCharged;
            }
        }

        /** Produces the overall beginning balance, overall ending balance columns of the
                Asset Summary Report. */
        private void addBalanceColumns(SummaryOfFinancesRecord s, LoanHolding g)
        {
            // Both balances are reset so that a record with no ledger history reports zero.
            s.OverallBeginningBalance = 0;
            s.OverallEndingBalance = 0;
            // The ledger is read from DateTime.MinValue, so entries before the holding's start
            // date are available for the beginning balance.
            var transactions = getTransactions(g, AccountType.Ledger, out Guid balanceID, DateTime.MinValue);
            if (transactions.Count > 0)
            {
                // The last entry dated before startDate gives the beginning balance; it is scaled
                // by ownership but not rounded here.
                var lt = transactions.LastOrDefault(a => a.TransactionDate < g.startDate);
                if (lt != null)
                    s.OverallBeginningBalance = lt.AccountBalance * g.ownership;
                // After the beginning balance is taken, only entries on or after startDate remain
                // for the ending balance and payments.
                transactions = transactions.Where(a => a.TransactionDate >= g.startDate).ToList();
            }
            // With no in-period entries, the ending balance equals the beginning balance.
            s.OverallEndingBalance = s.OverallBeginningBalance;
            if (transactions.Count > 0)
            {
                // The ending balance is the running balance of the last in-period entry.
                s.OverallEndingBalance = transactions.Last().AccountBalance * g.ownership;
                s.OverallEndingBalance = Common.RoundCurrency(s.OverallEndingBalance);
                foreach (LoanTransaction lt in transactions)
                {
                    // Only payment entries with negative amounts are counted, and each is added to
                    // Payments as a positive, rounded figure.
                    if (lt.SourceRecordType == RecordID.Payment)
                    {
                        if (lt.Amount < 0)
                            s.Payments -= Common.RoundCurrency(lt.Amount * g.ownership);
                    }
                }
            }
        }


        /** Handles the Amount Due, Amount Due Initial, Aging0, Aging31, Aging61, Aging91
            columns of the Asset Summary Report. */
        private void addAmountDueColumns(SummaryOfFinancesRecord s, LoanHolding i_loan)
        {
            // Amount-due transactions are read from the start of history, so the amount due before
            // startDate can be taken from earlier entries.
            List<LoanTransaction> transactions = getTransactions(i_loan, AccountType.AmountDue, out Guid principalID, DateTime.MinValue);
            DateTime dt = DateTime.Today;
            Evlatia.Common.MaxDate(dt.AddDays(1), Report.StartDate);
            // Resets the due and aging fields, so a loan with no amount-due history reports zeros
            // instead of values left from earlier work.
            s.AmountDue = s.AmountDueInitial = 0;
            s.Aging0 = s.Aging31 = s.Aging61 = s.Aging91 = 0;
            if (transactions.Any() == true)
            {
                // The latest payment-setting entry gives the regular payment amount; with none,
                // RegularPaymentAmount keeps whatever value it already had.
                var lt2 = transactions.LastOrDefault(a => a.SourceRecordType == RecordID.LoanPaymentSetting);
                if (lt2 != null)
                {
                    s.RegularPaymentAmount = lt2.Amount * i_loan.ownership;
                }
                // Late-fee entries dated after today are summed so they can be taken out of the
                // current amount due.
                double otherPaymentSum = transactions.Where(a => a.SourceRecordType == RecordID.LoanLateFeeSetting && a.TransactionDate > DateTime.Today).Sum(a => a.Amount);
                // Sums late-fee entries that are dated after today and also before the report
                // start date; this sum is taken off the opening balance below.
                double latePaymentSum = transactions.Where(a => a.SourceRecordType == RecordID.LoanLateFeeSetting && a.TransactionDate > DateTime.Today && a.TransactionDate < Report.StartDate).Sum(a => a.Amount);
                double loanBalance = 0;
                // The last entry before the holding's start date gives the opening amount due;
                // without one, the opening value is 0.
                var del = transactions.LastOrDefault(a => a.TransactionDate < i_loan.startDate);
                if (del != null)
                {
                    loanBalance = del.AccountBalance - latePaymentSum;
                }
                // Both fields first get the opening value, and AmountDue is then replaced by the
                // last entry's balance whenever one exists.
                s.AmountDueInitial = s.AmountDue = Common.RoundCurrency((loanBalance) * i_loan.ownership);
                lt2 = transactions.LastOrDefault();
                if (lt2 != null)
                    s.AmountDue = Common.RoundCurrency(((lt2.AccountBalance - otherPaymentSum) * i_loan.ownership));
                // Aging removes positive charges window by window, working back from the report
                // end date. Example at ownership 1: AmountDue 500 with 200 charged in the last 30
                // days gives Aging31 300; 100 charged 30 to 60 days back gives Aging61 200; 50
                // charged 60 to 90 days back gives Aging91 150. The later subtractions then leave
                // buckets of 200, 100, 50 and 150, which add up to 500.
                DateTime agingEnd = Report.EndDate;
                DateTime agingStart = Report.EndDate.AddDays(-30);
                s.Aging0 = Math.Max(s.AmountDue, 0);
                // Each older bucket is computed only while the previous one is positive; otherwise
                // it stays at the zero set above.
                if (s.Aging0 > 0)
                {
                    // The first window includes both of its end dates, while later windows leave
                    // out their upper end, so an entry exactly 30 or 60 days back is counted in
                    // one window only.
                    s.Aging31 = Math.Max(0, s.Aging0 - (transactions.Where(a => a.TransactionDate >= agingStart && a.TransactionDate <= agingEnd && a.Amount > 0).Sum(a => a.Amount) * i_loan.ownership));
                }
                if (s.Aging31 > 0)
                {
                    agingEnd = agingStart;
                    agingStart = Report.EndDate.AddDays(-60);
                    s.Aging61 = Math.Max(0, s.Aging31 - (transactions.Where(a => a.TransactionDate >= agingStart && a.TransactionDate < agingEnd && a.Amount > 0).Sum(a => a.Amount) * i_loan.ownership));
                }
                if (s.Aging61 > 0)
                {
                    agingEnd = agingStart;
                    agingStart = Report.EndDate.AddDays(-90);
                    s.Aging91 = Math.Max(0, s.Aging61 - (transactions.Where(a => a.TransactionDate >= agingStart && a.TransactionDate < agingEnd && a.Amount > 0).Sum(a => a.Amount) * i_loan.ownership));
                }
                //multiples of 30
                s.Aging0 = Common.RoundCurrency(s.Aging0 - s.Aging31);
                // Up to this point each bucket holds a cumulative figure; subtracting the next
                // older bucket leaves only its own share. Aging91 stays cumulative because it is
                // the oldest bucket.
                s.Aging31 = Common.RoundCurrency(s.Aging31 - s.Aging61);
                s.Aging61 = Common.RoundCurrency(s.Aging61 - s.Aging91);
            }
        }

        /// <summary>
        /// The final payment date is the last date in the loan's payment schedule, loaded from
        /// data.
        /// </summary>
        private void addFinalPaymentDate(SummaryOfFinancesRecord s, LoanHolding g)
        {
            PaymentScheduleLoader tkh = new PaymentScheduleLoader();
            tkh.loadPaymentSettings(data, g.Loan);
            var dt = tkh.PaymentDates.LastOrDefault();
            // A loan with no scheduled dates gets DateTime.MaxValue rather than DateTime.MinValue.
            s.FinalPaymentDate = dt != default(DateTime) ? dt : DateTime.MaxValue;
        }

        private void setLoanStatus(SummaryOfFinancesRecord s, LoanHolding g)
        {
            // Days elapsed from the next payment due date to today; this is negative when the due
            // date is still ahead.
            double del = DateTime.Today.Subtract(g.Loan.NextPaymentDue).TotalDays;
            int gra;
            // Int32.MinValue in GracePeriod means no value is set, so the default grace period is
            // used.
            if (g.Loan.GracePeriod == Int32.MinValue)
                gra = Common.Defaults.GracePeriod;
            else
                gra = g.Loan.GracePeriod;
            // A loan that is not open, or that is less than one day past due, is marked current or
            // settled before any aging check. The tests below run in order, so the first threshold
            // met decides the status. For example, an open loan 45 days past due with a 10-day
            // grace period ends up as PastDue31to60.
            if (g.Loan.Closed != LoanClosedStatuses.Open || del < 1)
            {
                s.LoanStatus = LoanStatusType.CurrentSettled;
                return;
            }
            else
            {
                if (del < gra)
                {
                    s.LoanStatus = LoanStatusType.GracePeriod;
                    return;
                }
                else
                {
                    if (del < 30)
                    {
                        s.LoanStatus = gra;
                        return;
                    }
                    else
                    {
                        if (del < 60)
                        {
                            s.LoanStatus = LoanStatusType.PastDue31to60;
                            return;
                        }
                        else
                        {
                            if (del < 90)
                            {
                                s.LoanStatus = LoanStatusType.PastDue61to90;
                                return;
                            }
                            else
                            {
                                if (del < 120)
                                {
                                    s.LoanStatus = LoanStatusType.PastDue91to120;
                                    return;
                                }
                                else
                                {
                                    s.LoanStatus = LoanStatusType.PastDue121More;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }


        private void addPerDiemInterest(SummaryOfFinancesRecord s, LoanHolding g)
        {
            // Takes the last interest-bearing entry on or before the holding's end date, reading
            // from the start of history so that an entry made before startDate still counts.
            LoanTransaction tky = getTransactions(g, AccountType.InterestBearing, out _, DateTime.MinValue)
                .LastOrDefault(a => a.TransactionDate <= g.endDate);
            double loanBalance = 0;
            if (tky != null)
            {
                loanBalance = tky.AccountBalance;
            }
            loanBalance *= g.ownership;
            // Per-diem interest is daily factor × rate percent ÷ 100 × the ownership-scaled
            // balance. For example, a factor of 1/365, a rate of 10 and a balance of 36500 give
            // 10. s.CurrentInterestRate is read here, so it must already be set.
            s.PerDiemInterest = Common.RoundCurrency(CalculatorManager.GetDailyRateFactor(g.Loan.DailyInterestModifier, Common.Settings.InterestModifier) * s.CurrentInterestRate / 100 * loanBalance);
        }

        private void addExtensionColumns(SummaryOfFinancesRecord s, LoanHolding g, int ExtNum)
        {
            AccountType accounttype;
            // ExtNum 1 to 3 selects an extension account. Any other value reads account 3, but the
            // second switch has no default case, so nothing is written for it.
            switch (ExtNum)
            {
                case 1:
                    accounttype = AccountType.ExtensionAccount1;
                    break;
                case 2:
                    accounttype = AccountType.ExtensionAccount2;
                    break;
                case 3:
                    accounttype = AccountType.ExtensionAccount3;
                    break;
                default:
                    accounttype = AccountType.ExtensionAccount3;
                    break;
            }
            List<LoanTransaction> a = getTransactions(g, accounttype);
            if (a.Count > 0)
            {
                switch (ExtNum)
                {
                    case 1:
                        // The starting balance is the first entry's balance minus its amount, and
                        // the ending balance is the last entry's balance, both scaled by ownership
                        // and rounded.
                        s.Extension1StartingBalance = (a[0].AccountBalance - a[0].Amount) * g.ownership;
                        s.Extension1StartingBalance = Common.RoundCurrency(s.Extension1StartingBalance);
                        s.Extension1EndingBalance = a.Last().AccountBalance * g.ownership;
                        s.Extension1EndingBalance = Common.RoundCurrency(s.Extension1EndingBalance);
                        foreach (LoanTransaction lt in a)
                        {
                            // Adjustment entries also feed the shared adjustment totals on the
                            // record.
                            if (lt.SourceRecordType == RecordID.LoanAdjustment)
                            {
                                addAdjustment(s, lt.Amount, g.ownership);
                            }

                            // Positive amounts are added to Charged; negative amounts are added to
                            // Paid as positive figures.
                            if (lt.Amount > 0)
                                s.Extension1Charged += lt.Amount;
                            else
                                s.Extension1Paid -= lt.Amount;
                        }
                        break;
                    case 2:
                        s.Extension2StartingBalance = (a[0].AccountBalance - a[0].Amount) * g.ownership;
                        s.Extension2StartingBalance = Common.RoundCurrency(s.Extension2StartingBalance);
                        s.Extension2EndingBalance = a.Last().AccountBalance * g.ownership;
                        s.Extension2EndingBalance = Common.RoundCurrency(s.Extension2EndingBalance);
                        foreach (LoanTransaction lt in a)
                        {
                            if (lt.SourceRecordType == RecordID.LoanAdjustment)
                            {
                                addAdjustment(s, lt.Amount, g.ownership);
                            }

                            if (lt.Amount > 0)
                                s.Extension2Charged += lt.Amount;
                            else
                                s.Extension2Paid -= lt.Amount;
                        }
                        break;
                    case 3:
                        s.Extension3StartingBalance = (a[0].AccountBalance - a[0].Amount) * g.ownership;
                        s.Extension3StartingBalance = Common.RoundCurrency(s.Extension3StartingBalance);
                        s.Extension3EndingBalance = a.Last().AccountBalance * g.ownership;
                        s.Extension3EndingBalance = Common.RoundCurrency(s.Extension3EndingBalance);
                        foreach (LoanTransaction lt in a)
                        {
                            if (lt.SourceRecordType == RecordID.LoanAdjustment)
                            {
                                addAdjustment(s, lt.Amount, g.ownership);
                            }

                            if (lt.Amount > 0)
                                s.Extension3Charged += lt.Amount;
                            else
                                s.Extension3Paid -= lt.Amount;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Retrieves a list of loan transactions.
        /// </summary>
        /// <param name="g">Loan</param>
        /// <param name="accounttype">Account Type</param>
        /// <returns>List of LoanTransactions</returns>
        private List<LoanTransaction> getTransactions(LoanHolding g, AccountType accounttype)
        {
            // Discards the secondary ID and uses the holding's start date.
            return getTransactions(g, accounttype, out _);
        }

        /// <summary>
        /// Retrieves a list of loan transactions.
        /// </summary>
        /// <param name="g">Loan</param>
        /// <param name="accounttype">Account Type</param>
        /// <param name="secondaryID">AccountTransactionID for filter</param>
        /// <returns>List of LoanTransactions</returns>
        private List<LoanTransaction> getTransactions(LoanHolding g, AccountType accounttype, out Guid secondaryID)
        {
            // The start date defaults to the holding's startDate. Callers that need entries from
            // before the period call the four-argument overload with DateTime.MinValue.
            return getTransactions(g, accounttype, out secondaryID, g.startDate);
        }

        /// <summary>
        /// The header is filled from TargetLender; when no lender is set, a placeholder lender
        /// named "Portfolio Total" is used for both the company and payable-to fields.
        /// </summary>
        protected override ReportTextManager CreateTextManager(ReportGenerator i_rg)
        {
            ReportTextManager bl = new ReportTextManager(TemplateType.ReportHeaderLender);
            bl.Set(i_rg, (TargetLender != null ? TargetLender : new Lender { Company = "Portfolio Total", PayableTo = "Portfolio Total" }), data);
            return bl;
        }

        /// <summary>
        /// Pairs a loan with its lender setting, the start and end dates used to split its
        /// transactions, and an ownership value that multiplies the amounts reported for this
        /// holding; for example, an ownership of 0.25 reports a quarter of each balance.
        /// </summary>
        public class LoanHolding
        {
            public Loan Loan { get; set; }

            public LoanLenderSetting LenderSetting { get; set; }

            public DateTime startDate { get; set; }

            public DateTime endDate { get; set; }

            public double ownership { get; set; }
        }
    }
}
