/*
 * Resolves statement template tags to values taken from the loan record and its computed
 * amortization schedule. Tags cover the most recent payments, escrow balances and charges, escrow
 * analysis figures, custom fields for the loan, lender and borrowers, and schedule totals,
 * including an APR found by iteration. The schedule is built on first need and cached in
 * VPPTNWPNPWWNPRPLGQPR, which GetLastPayment and GetExtraValue share, so later calls reuse it. Two
 * GetExtraValue cases read earlier results from KGGKRFTKNWDKXWZSRSDJ, so those entries must
 * already hold double values when they run.
 */
using Evlatia.Scheduling;
using System;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Calculator;
using AutoPayIntercom;

namespace MoneylenderEntities3.Statements
{
    public partial class CRJFPLDHRMGQFTZFRPBN
    {
        /// <summary>
        /// Caches the last entry of the amortization schedule in FMWJTDVNNPWSGSGPKGXT, building the
        /// schedule first if needed; once the field is set, later calls return at once.
        /// </summary>
        void GetLastPayment()
        {
            if (FMWJTDVNNPWSGSGPKGXT != null)
                return;

            if (VPPTNWPNPWWNPRPLGQPR == null)
                VPPTNWPNPWWNPRPLGQPR = CalculatorManager.GetAmortizationSchedule(DGLFLZVQRKXXBNWJXJTV, MFRXMBDNSRCVBLXTBBNW.Loan);

            // An empty or missing payment list leaves the field null, so the next call tries
            // again.
            if (VPPTNWPNPWWNPRPLGQPR != null && VPPTNWPNPWWNPRPLGQPR.Payments != null && VPPTNWPNPWWNPRPLGQPR.Payments.Count > 0)
                FMWJTDVNNPWSGSGPKGXT = VPPTNWPNPWWNPRPLGQPR.Payments.LastOrDefault();
        }


        /// <summary>
        /// Tag names carry an optional position digit and a field name, such as
        /// LoanRecentPayment2Amount; 2 or 3 selects the second or third entry from the end, and
        /// anything else selects the last entry.
        /// </summary>
        object GetLoanRecentPaymentValue(string property)
        {
            int i = 1;

            // "2" is tested before "3", so a name containing both digits selects position 2.
            if (property.Contains("2"))
                i = 2;
            else if (property.Contains("3"))
                i = 3;


            // Only payments that count toward the due date are kept, leaving out miscellaneous and
            // NSF charges and entries whose amount and principal are both zero.
            var rgPmt = MFRXMBDNSRCVBLXTBBNW.Payments.Where(p => !p.ExcludeFromDueDate &&
                p.Code != PaymentCode.MiscellaneousCharge &&
                p.Code != PaymentCode.NsfCharge &&
                !(p.Amount == 0 && p.Principal == 0))
                .ToArray();

            // Too few qualifying payments for the requested position yields null rather than an
            // index error.
            if (rgPmt.Length < i)
                return null;


            // For example, with five qualifying payments and i = 2, this reads rgPmt[3].
            Payment p1 = rgPmt[rgPmt.Length - i];
            // Removing the prefix and then one more character drops the position digit:
            // "LoanRecentPayment2Amount" becomes "2Amount" and then "Amount". A name with no digit
            // loses the first letter of its field and falls through to null.
            property = property.Replace("LoanRecentPayment", "").Substring(1);

            switch (property)
            {
                case "Date":
                    return p1.PaymentDate;

                case "Amount":
                    return p1.Amount;

                case "Principal":
                    return p1.Principal;

                case "Interest":
                    return p1.Interest;

                case "Fees":
                    return p1.Fees;

                case "Escrow":
                    return p1.Escrow;

                case "Balance":
                    return p1.LoanBalance;

                case "Description":
                    return p1.Description;
            }

            return null;
        }


        /// <summary>
        /// Escrow values are computed either at the loan's amount-due date or at today, depending
        /// on whether the tag ends in "Today".
        /// </summary>
        object GetCalculatedValue(string property)
        {

            switch (property)
            {
                case "EscrowBalance":
                    return GetEscrowBalance(AccountType.EscrowLiability, MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate);

                case "EscrowBalanceToday":
                    return GetEscrowBalance(AccountType.EscrowLiability, DateTime.Today);

                case "EscrowDeficitBalance":
                    // The balance is taken at DateTime.MaxValue so that every posted entry is
                    // included. A positive balance means there is no deficit; a balance of -250 is
                    // reported as 250.
                    double amt = GetEscrowBalance(AccountType.EscrowLiability, DateTime.MaxValue);
                    if (amt > 0)
                        return 0d;
                    return -amt;

                case "EscrowCurrentCharge":
                    DateTime dt = MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate;
                    if (MFRXMBDNSRCVBLXTBBNW.EscrowCharges.Count < 1)
                        return 0;
                    // This picks the last charge in list order whose start is on or before the due
                    // date. A charge that ended before that date counts as no charge.
                    LoanEscrowSetting lce = MFRXMBDNSRCVBLXTBBNW.EscrowCharges.LastOrDefault(e => e.StartDate <= dt);
                    if (lce == null)
                        return 0;

                    if (lce.EndDate < dt)
                        return 0;
                    return lce.Amount;

                case "EscrowCurrentChargeToday":
                    DateTime dtR = DateTime.Today;
                    if (MFRXMBDNSRCVBLXTBBNW.EscrowCharges.Count < 1)
                        return 0;
                    LoanEscrowSetting lce2 = MFRXMBDNSRCVBLXTBBNW.EscrowCharges.LastOrDefault(e => e.StartDate <= dtR);
                    if (lce2 == null)
                        return 0;

                    if (lce2.EndDate < dtR)
                        return 0;
                    return lce2.Amount;

                case "EscrowTotalDue":
                    return GetEscrowBalance(AccountType.EscrowExpense, MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate);

                case "EscrowTotalDueToday":
                    return GetEscrowBalance(AccountType.EscrowExpense, DateTime.Today);

            }
            return null;
        }


        /// <summary>
        /// Registers every escrow analysis tag with GetEscrowAnalysisTags as its resolver; each
        /// name here must match a case in that switch. Date tags use the WCCKTGNGTQLBLSLTNFTL
        /// format, amounts use the currency format, and the trial balance columns pass no format
        /// because they resolve to prebuilt text.
        /// </summary>
        void AddEscrowAnalysisTags()
        {

            AddTemplateTag("EscrowChargeEffectiveDate", "Date the selected escrow charge takes effect",
                GetEscrowAnalysisTags, WCCKTGNGTQLBLSLTNFTL);
            AddTemplateTag("EscrowChargeExpiresDate", "The last date of the escrow analysis period.",
                GetEscrowAnalysisTags, WCCKTGNGTQLBLSLTNFTL);
            AddTemplateTag("EscrowChargeAmount", "The selected escrow charge amount.",
                GetEscrowAnalysisTags, StatementFormatSettings.CurrencyStringFormat);
            AddTemplateTag("EscrowOpeningBalance", "The amount already in the escrow account at teh start of the analysis period.",
                GetEscrowAnalysisTags, StatementFormatSettings.CurrencyStringFormat);
            AddTemplateTag("EscrowEstimatedDisbursals", "Total scheduled disbursements for the period in question.",
                GetEscrowAnalysisTags, StatementFormatSettings.CurrencyStringFormat);
            AddTemplateTag("EscrowTargetMinimumBalance", "Two months worth of expenses, or one sixth of the total scheduled disbursments.",
                GetEscrowAnalysisTags, StatementFormatSettings.CurrencyStringFormat);
            AddTemplateTag("EscrowForecastedShortfall", "The amount below the target balance that the escrow balance is expected to drop.",
                GetEscrowAnalysisTags, StatementFormatSettings.CurrencyStringFormat);
            AddTemplateTag("EscrowProratedShortfall", "Per-payment amount split across all the scheduled payments.",
                GetEscrowAnalysisTags, StatementFormatSettings.CurrencyStringFormat);
            AddTemplateTag("EscrowNewRegularPayment", "The normal payment plus the new escrow charge.",
                GetEscrowAnalysisTags, StatementFormatSettings.CurrencyStringFormat);
            AddTemplateTag("EscrowDepositRequired", "The amount the borrower needs to pay immediately to fund the escrow account due to an expected shortfall.",
                GetEscrowAnalysisTags, StatementFormatSettings.CurrencyStringFormat);
            AddTemplateTag("EscrowTrialBalanceDebit", "Debit column for the escrow analysis trial balance table.",
                GetEscrowAnalysisTags, null);
            AddTemplateTag("EscrowTrialBalanceCredit", "Credit column for the escrow analysis trial balance table.",
                GetEscrowAnalysisTags, null);
            AddTemplateTag("EscrowTrialBalanceBalance", "Balance column for the escrow analysis trial balance table.",
                GetEscrowAnalysisTags, null);
            AddTemplateTag("EscrowTrialBalanceDescription", "Description column for the escrow analysis trial balance table.",
                GetEscrowAnalysisTags, null);
        }

        /// <summary>
        /// Reads fields of the escrow analysis held in WSHHTDSGBQPLVJQGRNMD; when no analysis is
        /// set, every tag resolves to null.
        /// </summary>
        object GetEscrowAnalysisTags(string tagName)
        {
            if (WSHHTDSGBQPLVJQGRNMD == null)
                return null;
            switch (tagName)
            {
                case "EscrowChargeEffectiveDate":
                    return WSHHTDSGBQPLVJQGRNMD.StartDate;

                case "EscrowChargeExpiresDate":
                    // EndDate is treated as the first day after the period, so the last day shown
                    // is one day earlier.
                    return WSHHTDSGBQPLVJQGRNMD.EndDate.AddDays(-1);

                case "EscrowChargeAmount":
                    return WSHHTDSGBQPLVJQGRNMD.EscrowCharge;

                case "EscrowOpeningBalance":
                    return WSHHTDSGBQPLVJQGRNMD.OpeningEscrowBalance;

                case "EscrowEstimatedDisbursals":
                    return WSHHTDSGBQPLVJQGRNMD.EstimatedDisbursals;

                case "EscrowTargetMinimumBalance":
                    return WSHHTDSGBQPLVJQGRNMD.TargetMinimum;

                case "EscrowForecastedShortfall":
                    return WSHHTDSGBQPLVJQGRNMD.ForecastedShortfall;

                case "EscrowProratedShortfall":
                    return WSHHTDSGBQPLVJQGRNMD.ProratedShortfall;

                case "EscrowNewRegularPayment":
                    return WSHHTDSGBQPLVJQGRNMD.NewRegularPayment;

                case "EscrowDepositRequired":
                    return WSHHTDSGBQPLVJQGRNMD.DepositRequired;

                case "EscrowTrialBalanceDebit":
                    // Each trial balance column is joined with CRLF, one line per analysis line,
                    // so the four columns line up row by row when printed side by side; with no
                    // lines the column is empty text.
                    if (WSHHTDSGBQPLVJQGRNMD.AnalysisLines == null || WSHHTDSGBQPLVJQGRNMD.AnalysisLines.Count == 0)
                        return "";
                    return string.Join("\r\n", WSHHTDSGBQPLVJQGRNMD.AnalysisLines.Select(al => al.Debit));

                case "EscrowTrialBalanceCredit":
                    if (WSHHTDSGBQPLVJQGRNMD.AnalysisLines == null || WSHHTDSGBQPLVJQGRNMD.AnalysisLines.Count == 0)
                        return "";
                    return string.Join("\r\n", WSHHTDSGBQPLVJQGRNMD.AnalysisLines.Select(al => al.Credit));

                case "EscrowTrialBalanceBalance":
                    if (WSHHTDSGBQPLVJQGRNMD.AnalysisLines == null || WSHHTDSGBQPLVJQGRNMD.AnalysisLines.Count == 0)
                        return "";
                    return string.Join("\r\n", WSHHTDSGBQPLVJQGRNMD.AnalysisLines.Select(al => al.Balance));

                case "EscrowTrialBalanceDescription":
                    if (WSHHTDSGBQPLVJQGRNMD.AnalysisLines == null || WSHHTDSGBQPLVJQGRNMD.AnalysisLines.Count == 0)
                        return "";
                    return string.Join("\r\n", WSHHTDSGBQPLVJQGRNMD.AnalysisLines.Select(al => al.Description));

            }
            return null;
        }


        /// <summary>
        /// Splits a tag such as CustomLoanFoo into the record kind, the field name "Foo" and the
        /// owning record's ID, then looks the value up through DGLFLZVQRKXXBNWJXJTV. Unknown
        /// prefixes, and a loan with no servicing lender, give null.
        /// </summary>
        object GetCustomValue(string property)
        {
            RecordID rid;
            string prop;
            Guid id;
            if (property.StartsWith("CustomLoan"))
            {
                rid = RecordID.Loan;
                prop = property.Substring("CustomLoan".Length);
                id = MFRXMBDNSRCVBLXTBBNW.Loan.LoanID;
            }
            else if (property.StartsWith("CustomLender"))
            {
                rid = RecordID.Lender;
                prop = property.Substring("CustomLender".Length);
                if (MFRXMBDNSRCVBLXTBBNW.ServicingLender == null)
                    return null;
                id = MFRXMBDNSRCVBLXTBBNW.ServicingLender.LenderID;
            }
            else
                return null;

            return DGLFLZVQRKXXBNWJXJTV.GetCustomValue(rid, id, prop);
        }

        /// <summary>
        /// Expects exactly one digit after the prefix as a 1-based borrower number:
        /// "CustomBorrower2Phone" reads field "Phone" for LoanBorrowers[1]. A character other than
        /// a digit makes int.Parse throw.
        /// </summary>
        object GetBorrowerCustomValue(string property)
        {
            if (!property.StartsWith("CustomBorrower"))
                return null;

            int num = int.Parse(property.Substring("CustomBorrower".Length, 1));
            string prop = property.Substring("CustomBorrower".Length + 1);

            // A borrower number beyond the list yields null.
            if (LoanBorrowers.Count < num)
                return null;

            LoanBorrowerSetting lbs = LoanBorrowers[num - 1];
            if (lbs == null)
                return null;

            return DGLFLZVQRKXXBNWJXJTV.GetCustomValue(RecordID.Borrower, lbs.BorrowerID, prop);
        }


        /// <summary>
        /// Builds and caches the amortization schedule if no earlier call has done so, then derives
        /// totals from its payments.
        /// </summary>
        object GetExtraValue(string property)
        {
            if (VPPTNWPNPWWNPRPLGQPR == null)
                VPPTNWPNPWWNPRPLGQPR = CalculatorManager.GetAmortizationSchedule(DGLFLZVQRKXXBNWJXJTV, MFRXMBDNSRCVBLXTBBNW.Loan);

            switch (property)
            {
                case "LoanAmortizedTotal":
                    return VPPTNWPNPWWNPRPLGQPR.Payments.Sum(p => p.Amount);

                case "LoanAmortizedTotalPI":
                    return VPPTNWPNPWWNPRPLGQPR.Payments.Sum(p => p.Principal + p.Interest);

                case "LoanAmortizedInterest":
                    return VPPTNWPNPWWNPRPLGQPR.Payments.Sum(p => p.Interest);

                case "LoanAmortizedFees":
                    return VPPTNWPNPWWNPRPLGQPR.Payments.Sum(p => p.Fees);

                case "LoanAmortizedInterestAndFees":
                    // This reuses values already stored under the interest and fees tags instead
                    // of summing the schedule again, and casts them to double.
                    return ((double)KGGKRFTKNWDKXWZSRSDJ["LoanAmortizedInterest"].TagValue + (double)KGGKRFTKNWDKXWZSRSDJ["LoanAmortizedFees"].TagValue);

                // Solves for the annual rate at which the discounted scheduled payments equal the
                // discounted principal disbursements less points paid, starting from the first
                // rate's monthly interest.
                case "LoanAmortizedAPR":
                    if (MFRXMBDNSRCVBLXTBBNW.RegularPayments.Count < 1)
                        return 0f;

                    double rate = 0, apr;


                    var li = MFRXMBDNSRCVBLXTBBNW.Rates.FirstOrDefault();
                    if (li != null)
                        rate = li.GetMonthlyInterest(li.FirstInstance, DGLFLZVQRKXXBNWJXJTV);

                    ScheduleTypes st = ScheduleTypes.MonthsThirty;

                    var pay = MFRXMBDNSRCVBLXTBBNW.RegularPayments.FirstOrDefault();
                    if (pay != null)
                        st = pay.ScheduleType;

                    // This is the stopping tolerance: with InterestPrecision 3 it is 0.001 / 100,
                    // which is 0.00001.
                    double delta = Math.Pow(0.1, StatementFormatSettings.InterestPrecision) / 100;


                    int idx = 0;

                    // o1 converts a percentage rate to a per-period rate for the schedule type; o6
                    // weights the fractional period; o3 is the current rate estimate; o4 is the
                    // step used to measure the slope.
                    double o1 = CalculatorManager.BetaRatio(st);
                    // Starting at MaxValue makes the loop run at least once.
                    double o2 = double.MaxValue;
                    double o3 = rate;

                    double o4 = 0.1;
                    double o6 = CalculatorManager.AccrualBasis(st);

                    // numerial analysis
                    while (o2 > delta)
                    {
                        double ra1 = o3 / 100 * o1;

                        double sumv = 0;
                        // Each amount is discounted by compounding over the whole period count
                        // that GetDelta returns, and by applying simple interest to the frac1
                        // remainder scaled by o6.
                        foreach (var pmt in MFRXMBDNSRCVBLXTBBNW.Principal)
                        {
                            int days = Evlatia.Scheduling.ScheduleManager.GetDelta(MFRXMBDNSRCVBLXTBBNW.Loan.OriginationDate, pmt.DatePaid, st, out int frac1);
                            sumv += pmt.PrincipalAmount / ((1 + frac1 * o6 * ra1) * Math.Pow(1 + ra1, days));
                        }

                        // Subtracting points paid lowers the amount financed, which raises the
                        // resulting APR.
                        sumv -= MFRXMBDNSRCVBLXTBBNW.Loan.PointsPaid;

                        double sumn = 0;
                        foreach (var pmt in VPPTNWPNPWWNPRPLGQPR.Payments)
                        {
                            int days = Evlatia.Scheduling.ScheduleManager.GetDelta(MFRXMBDNSRCVBLXTBBNW.Loan.OriginationDate, pmt.PaymentDate, st, out int frac1);
                            sumn += pmt.Amount / ((1 + frac1 * o6 * ra1) * Math.Pow(1 + ra1, days));
                        }

                        double centerSlope = sumn;

                        // The payments are discounted a second time at o3 + o4, giving two points
                        // for a linear estimate of the slope.
                        ra1 = (o3 + o4) / 100 * o1;

                        sumn = 0;
                        foreach (var pmt in VPPTNWPNPWWNPRPLGQPR.Payments)
                        {
                            int days = Evlatia.Scheduling.ScheduleManager.GetDelta(MFRXMBDNSRCVBLXTBBNW.Loan.OriginationDate, pmt.PaymentDate, st, out int frac1);
                            sumn += pmt.Amount / ((1 + frac1 * o6 * ra1) * Math.Pow(1 + ra1, days));
                        }

                        // This is a secant step: it moves o3 along the line through the two
                        // evaluations toward the rate whose discounted payments equal sumv. For
                        // example, if sumv is 1000, the payments are worth 1010 at o3 and 1005 at
                        // o3 + 0.1, the new rate is o3 + 0.1 × (-10 / -5) = o3 + 0.2.
                        double o5 = o3 + (o4 * ((sumv - centerSlope) / (sumn - centerSlope)));

                        o2 = Math.Abs(o3 - o5);
                        o3 = o5;

                        // The loop stops after at most 102 passes even if it has not converged,
                        // and returns the latest estimate.
                        if (idx++ > 100)
                            break;
                    }

                    apr = o3;

                    return apr;


                // Groups runs of consecutive equal payment amounts into lines such as "3 payments
                // of" followed by the formatted amount. Amounts 500, 500, 500, 620 give two lines,
                // 3 × 500 and 1 × 620.
                case "LoanAmortizedPaymentSchedule":
                    {
                        int qcount = 0;
                        // Starting from MinValue makes the first payment always open a new group.
                        double lastPay = double.MinValue;
                        string spmts = "";

                        for (int pIdx = 0; pIdx < VPPTNWPNPWWNPRPLGQPR.Payments.Count; pIdx++)
                        {
                            if (VPPTNWPNPWWNPRPLGQPR.Payments[pIdx].Amount != lastPay)
                            {
                                if (qcount > 0)
                                    spmts += qcount.ToString() + " payment" + (qcount == 1 ? "" : "s") + " of " +
                                        StatementFormatSettings.CurrencyToString(lastPay) + "\r\n";
                                qcount = 1;
                                lastPay = VPPTNWPNPWWNPRPLGQPR.Payments[pIdx].Amount;
                            }
                            else
                            {
                                qcount++;
                            }
                        }
                        // The final run is written after the loop, because a group is only written
                        // when a different amount follows it.
                        if (qcount > 0)
                            spmts += qcount.ToString() + " payment" + (qcount == 1 ? "" : "s") + " of " + StatementFormatSettings.CurrencyToString(lastPay) + "\r\n";

                        // Trim removes the trailing CRLF; an empty schedule yields empty text.
                        return spmts.Trim();
                    }

                case "LoanAmortizedAmountFinanced":
                    // Amount financed is the sum of principal disbursements minus points paid, the
                    // same quantity the APR iteration discounts.
                    return MFRXMBDNSRCVBLXTBBNW.Principal.Sum(p => p.PrincipalAmount) - MFRXMBDNSRCVBLXTBBNW.Loan.PointsPaid;

                case "LoanAmortizedFinanceCharge":
                    // The finance charge adds points paid to the stored interest and fees totals,
                    // then rounds the result to currency.
                    return StatementFormatSettings.RoundCurrency((double)KGGKRFTKNWDKXWZSRSDJ["LoanAmortizedInterest"].TagValue + (double)KGGKRFTKNWDKXWZSRSDJ["LoanAmortizedFees"].TagValue + MFRXMBDNSRCVBLXTBBNW.Loan.PointsPaid);
            }

            return null;
        }
    }
}
