/*
 * Resolves statement tag names to values, returning a date, an amount, a string or null for each
 * name: recent payments, escrow balances and analysis figures, custom loan, lender and borrower
 * fields, and totals taken from the full amortization schedule. Several resolvers share the same
 * cached state: FullAmortizationSummary is built on first use by EnsurePaymentLoaded or
 * GetGeneralValue and reused after that, and the list of active borrowers is also computed once.
 * Custom fields are read through Access.GetCustomValue, while schedules and balances come from
 * Report and CalculatorManager. Some general tags read other tags' values through Tags, so those
 * entries must exist and hold doubles.
 */
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Statements;
using Evlatia;
using Evlatia.Scheduling;
using PdfSharp.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MoneylenderEntities3
{
    public partial class LoanStatement
    {
        /// <summary>
        /// Returns at once when LastPayment is already set. Otherwise it builds the schedule if
        /// needed and takes its final payment; an empty schedule leaves LastPayment null, and the
        /// cached schedule is not rebuilt on later calls.
        /// </summary>
        private void EnsurePaymentLoaded()
        {
            if (LastPayment != null) return;

            if (FullAmortizationSummary == null)
            {
                FullAmortizationSummary = CalculatorManager.BuildAmortizationSchedule(Access, Report.Loan);
            }

            if (FullAmortizationSummary != null &&
                FullAmortizationSummary.Payments != null &&
                FullAmortizationSummary.Payments.Count > 0)
            {
                LastPayment = FullAmortizationSummary.Payments.LastOrDefault();
            }
        }

        /// <summary>
        /// The digit in the tag picks the payment counted back from the end of the list.
        /// "LoanRecentPayment2Amount" gives offset 2, the second-to-last non-returned payment, and
        /// the field "Amount". The list order of Report.Payments is taken as chronological.
        /// </summary>
        private object LoanRecentPayment(string TagName)
        {
            int paymentOffset = 1;
            // The check looks at the whole tag name, so the first matching digit wins. A name with
            // no digit keeps offset 1.
            if (TagName.Contains("2")) paymentOffset = 2;
            else if (TagName.Contains("3")) paymentOffset = 3;

            // Returned payments are skipped before counting back. When there are fewer kept
            // payments than the offset, the result is null.
            var payments = Report.Payments.Where(p => !p.Returned).ToArray();
            if (payments.Length < paymentOffset) return null;
            Payment payment = payments[payments.Length - paymentOffset];
            // Removing the prefix leaves the digit first ("2Amount"), and Substring(1) drops it to
            // leave the field name.
            TagName = TagName.Replace("LoanRecentPayment", "").Substring(1);
            switch (TagName)
            {
                case "Date":
                    return payment.PaymentDate;
                case "Amount":
                    return payment.Amount;
                case "Principal":
                    return payment.Principal;
                case "Interest":
                    return payment.Interest;
                case "Fees":
                    return payment.Fees;
                case "Escrow":
                    return payment.Escrow;
                case "Balance":
                    return payment.LoanBalance;
                case "Description":
                    return payment.Description;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Balances are read either as of the loan's amount-due date or as of today.
        /// </summary>
        private object LoanEscrowTags(string TagName)
        {
            switch (TagName)
            {
                case "EscrowBalance":
                    return GetBorrowerBalance(AccountType.Escrow, Report.Loan.AmountDueDate);
                case "EscrowBalanceToday":
                    return GetBorrowerBalance(AccountType.Escrow, DateTime.Today);
                case "EscrowDeficitBalance":
                    // The balance as of DateTime.MaxValue takes in every entry. A positive balance
                    // means no deficit and gives 0.0, while a negative one is returned flipped, so
                    // a balance of -150 gives 150.
                    var deficit = GetBorrowerBalance(AccountType.Escrow, DateTime.MaxValue);
                    if (deficit > 0) return 0.0;
                    return -deficit;
                case "EscrowCurrentCharge":
                    DateTime EscrowChargeDate = Report.Loan.AmountDueDate;
                    if (Report.EscrowCharges.Count < 1) return 0;
                    // Takes the last setting, in list order, that starts on or before the due
                    // date. A setting whose end date is already past yields 0, not an older
                    // charge.
                    LoanEscrowSetting effectiveCharge = Report.EscrowCharges.LastOrDefault(sc => sc.StartDate <= EscrowChargeDate);
                    if (effectiveCharge == null) return 0;
                    if (effectiveCharge.EndDate < EscrowChargeDate) return 0;
                    return effectiveCharge.Amount;
                case "EscrowCurrentChargeToday":
                    DateTime EscrowChargeTodayDate = DateTime.Today;
                    if (Report.EscrowCharges.Count < 1) return 0;
                    // Same selection as the due-date case, but measured against today.
                    LoanEscrowSetting effectiveChargeToday = Report.EscrowCharges.LastOrDefault(sc => sc.StartDate <= EscrowChargeTodayDate);
                    if (effectiveChargeToday == null) return 0;
                    if (effectiveChargeToday.EndDate < EscrowChargeTodayDate) return 0;
                    return effectiveChargeToday.Amount;
                case "EscrowTotalDue":
                    return GetBorrowerBalance(AccountType.EscrowDue, Report.Loan.AmountDueDate);
                case "EscrowTotalDueToday":
                    return GetBorrowerBalance(AccountType.EscrowDue, DateTime.Today);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Registers each escrow tag with its description, its resolver and its display format.
        /// Every one of them resolves through GetEscrowValue.
        /// </summary>
        private void LoadEscrowTags()
        {
            AddTag("EscrowChargeEffectiveDate", "Date the selected escrow charge takes effect", GetEscrowValue, DateFormat);
            AddTag("EscrowChargeExpiresDate", "The last date of the escrow analysis period.", GetEscrowValue, DateFormat);
            AddTag("EscrowChargeAmount", "The selected escrow charge amount.", GetEscrowValue, Common.CurrencyStringFormat);
            AddTag("EscrowOpeningBalance", "The amount already in the escrow account at teh start of the analysis period.", GetEscrowValue, Common.CurrencyStringFormat);
            AddTag("EscrowEstimatedDisbursals", "Total scheduled disbursements for the period in question.", GetEscrowValue, Common.CurrencyStringFormat);
            AddTag("EscrowTargetMinimumBalance", "Two months worth of expenses, or one sixth of the total scheduled disbursments.", GetEscrowValue, Common.CurrencyStringFormat);
            AddTag("EscrowForecastedShortfall", "The amount below the target balance that the escrow balance is expected to drop.", GetEscrowValue, Common.CurrencyStringFormat);
            AddTag("EscrowProratedShortfall", "Per-payment amount split across all the scheduled payments.", GetEscrowValue, Common.CurrencyStringFormat);
            AddTag("EscrowNewRegularPayment", "The normal payment plus the new escrow charge.", GetEscrowValue, Common.CurrencyStringFormat);
            AddTag("EscrowDepositRequired", "The amount the borrower needs to pay immediately to fund the escrow account due to an expected shortfall.", GetEscrowValue, Common.CurrencyStringFormat);
        }

        private object GetEscrowValue(string TagName)
        {
            // Without a selected escrow analysis, every escrow tag resolves to null.
            if (EscrowPayment == null) return null;

            switch (TagName)
            {
                case "EscrowChargeEffectiveDate":
                    return EscrowPayment.StartDate;
                case "EscrowChargeExpiresDate":
                    // EndDate is treated as the day after the period ends, so the displayed expiry
                    // is one day before it.
                    return EscrowPayment.EndDate.AddDays(-1);
                case "EscrowChargeAmount":
                    return EscrowPayment.EscrowCharge;
                case "EscrowOpeningBalance":
                    return EscrowPayment.OpeningEscrowBalance;
                case "EscrowEstimatedDisbursals":
                    return EscrowPayment.EstimatedDisbursals;
                case "EscrowTargetMinimumBalance":
                    return EscrowPayment.TargetMinimum;
                case "EscrowForecastedShortfall":
                    return EscrowPayment.ForecastedShortfall;
                case "EscrowProratedShortfall":
                    return EscrowPayment.ProratedShortfall;
                case "EscrowNewRegularPayment":
                    return EscrowPayment.NewRegularPayment;
                case "EscrowDepositRequired":
                    return EscrowPayment.DepositRequired;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The prefix picks the record type and its ID, and the rest of the tag is the property
        /// name. For example, "CustomLoanColor" reads property "Color" of the loan. Tags with any
        /// other prefix give null.
        /// </summary>
        private object GetLoanValue(string TagName)
        {
            RecordID recordID;
            string propertyName;
            Guid recordGuid;

            if (TagName.StartsWith("CustomLoan"))
            {
                recordID = RecordID.Loan;
                propertyName = TagName.Substring("CustomLoan".Length);
                recordGuid = Report.Loan.LoanID;
            }
            else if (TagName.StartsWith("CustomLender"))
            {
                recordID = RecordID.Lender;
                propertyName = TagName.Substring("CustomLender".Length);
                // A loan with no servicing lender gives null instead of a lookup.
                if (Report.ServicingLender == null) return null;
                recordGuid = Report.ServicingLender.LenderID;
            }
            else
            {
                return null;
            }

            return Access.GetCustomValue(recordID, recordGuid, propertyName);
        }

        /// <summary>
        /// The single character after the prefix is a one-based index into LoanBorrowers.
        /// "CustomBorrower2Phone" gives index 2, property "Phone" and borrower LoanBorrowers[1]. A
        /// character that is not a digit makes int.Parse throw.
        /// </summary>
        private object GetBorrowerValue(string TagName)
        {
            if (!TagName.StartsWith("CustomBorrower")) return null;
            int nameIndex = int.Parse(TagName.Substring("CustomBorrower".Length, 1));
            string propertyName = TagName.Substring("CustomBorrower".Length + 1);
            // Asking for more borrowers than are active gives null.
            if (LoanBorrowers.Count < nameIndex) return null;
            LoanBorrowerSetting borrower = LoanBorrowers[nameIndex - 1];
            if (borrower == null) return null;
            return Access.GetCustomValue(RecordID.Borrower, borrower.BorrowerID, propertyName);
        }

        private object GetGeneralValue(string TagName)
        {
            // The schedule is built lazily here as well, so these tags work whether or not
            // EnsurePaymentLoaded ran first.
            if (FullAmortizationSummary == null)
            {
                FullAmortizationSummary = CalculatorManager.BuildAmortizationSchedule(Access, Report.Loan);
            }
            switch(TagName)
            {
                case "LoanAmortizedTotal":
                    // Each payment is rounded to cents before summing, so the total matches the
                    // sum of the amounts as displayed.
                    return FullAmortizationSummary.Payments.Sum(p => Math.Round(p.Amount,2));
                case "LoanAmortizedTotalPI":
                    return FullAmortizationSummary.Payments.Sum(p => Math.Round(p.Principal,2)) + FullAmortizationSummary.Payments.Sum(p => Math.Round(p.Interest,2));
                case "LoanAmortizedInterest":
                    return FullAmortizationSummary.Payments.Sum(p => Math.Round(p.Interest,2));
                case "LoanAmortizedFees":
                    return FullAmortizationSummary.Payments.Sum(p => Math.Round(p.Fees,2));
                case "LoanAmortizedInterestAndFees":
                    // This depends on the interest and fees tags resolving to doubles, and it
                    // reuses their values rather than summing the schedule again.
                    return (double)Tags["LoanAmortizedInterest"].TagValue + (double)Tags["LoanAmortizedFees"].TagValue;
                // Solves for the annual percentage rate x0 at which the present value of the
                // scheduled payments equals the principal advances less points. Each pass
                // discounts the payments at x0 and at x0 plus 0.1 points, then steps by linear
                // interpolation. The loop ends when a step is smaller than maxError or after the
                // 102nd pass.
                case "LoanAmortizedAPR":
                    // Loans with no regular payment settings report 0, as a float.
                    if (Report.RegularPayments.Count < 1) return 0.0f;

                    double guess = 0.0;
                    LoanInterestSetting FirstRate = Report.Rates.FirstOrDefault();
                    // The first rate setting's rate at its first instance seeds the search;
                    // without one, the search starts at 0.
                    if (FirstRate != null) guess = FirstRate.GetInterestRate(FirstRate.FirstInstance, Access);
                    // terms always in years, but need to account for frequency in case payments are daily or weekly
                    ScheduleTypes scheduleType = ScheduleTypes.Monthly;
                    LoanPaymentSetting schedule = Report.RegularPayments.FirstOrDefault();
                    if (schedule != null)
                    {
                        scheduleType = schedule.ScheduleType;
                    }

                    // With InterestPrecision 3, for example, this is 0.001 / 100 = 0.00001
                    // percentage points.
                    double maxError = Math.Pow(0.1, Common.GlobalSettings.InterestPrecision) / 100;
                    int iteration = 0;
                    double periodYears = CalculatorManager.GetPeriodYearFraction(scheduleType);
                    double x0 = guess;
                    double xf = double.MaxValue;
                    double epsilon = 0.1;
                    double dayFraction = CalculatorManager.GetPeriodDayFactor(scheduleType);
                    int principalOddDays = 0;
                    int paymentOddDays = 0;
                    int adjustedOddDays = 0;
                    while (xf > maxError)
                    {
                        // Converts the annual percentage into a per-period rate. At 6% with a
                        // period fraction of 1/12, that is 0.005.
                        double rate = (x0/100) * periodYears;
                        double PV = 0.0;
                        foreach(LoanPrincipalSetting Adj in Report.Principal)
                        {
                            // GetDaysBetween returns whole periods and writes the leftover days
                            // into the ref variable. Leftover days are discounted with simple
                            // interest, scaled by dayFraction, and whole periods are compounded.
                            int periods = ScheduleManager.GetDaysBetween(Report.Loan.OriginationDate, Adj.DatePaid, scheduleType, ref principalOddDays);
                            PV = PV + (Adj.PrincipalAmount / ((1 + principalOddDays * dayFraction * rate) * Math.Pow(1 + rate, periods)));
                        }
                        // Points are subtracted because they reduce the amount actually financed.
                        PV = PV - Report.Loan.PointsPaid;
                        double PV0 = 0;
                        foreach(Payment tPayment in FullAmortizationSummary.Payments)
                        {
                            int periods = ScheduleManager.GetDaysBetween(Report.Loan.OriginationDate, tPayment.PaymentDate, scheduleType, ref paymentOddDays);
                            PV0 = PV0 + (tPayment.Amount / ((1 + paymentOddDays * dayFraction * rate) * Math.Pow(1 + rate, periods)));
                        }
                        double tPMT = PV0;
                        rate = ((x0 + epsilon)/100) * periodYears;
                        double PV10 = 0;
                        foreach(Payment tPayment in FullAmortizationSummary.Payments)
                        {
                            int periods = ScheduleManager.GetDaysBetween(Report.Loan.OriginationDate, tPayment.PaymentDate, scheduleType, ref adjustedOddDays);
                            PV10 = PV10 + (tPayment.Amount / ((1 + adjustedOddDays * dayFraction * rate) * Math.Pow(1 + rate, periods)));
                        }
                        // Secant step: epsilon times the remaining gap over the change in PV
                        // across epsilon.
                        double x1 = x0 + epsilon * ((PV - tPMT) / (PV10 - tPMT));
                        xf = Math.Abs(x0 - x1);
                        x0 = x1;
                        // This caps the work if the iteration does not converge.
                        if (iteration++ > 100) break;
                    }
                    return x0;
                // Groups runs of consecutive equal payment amounts. Amounts 500, 500, 500, 620
                // give "3 payments of" plus the formatted 500, then "1 payment of" plus the
                // formatted 620, one per line.
                case "LoanAmortizedPaymentSchedule":
                    StringBuilder sb = new StringBuilder();
                    int k = 0;
                    // double.MinValue makes the first payment always start a new group.
                    double amount = double.MinValue;
                    int index = 0;
                    while(index < FullAmortizationSummary.Payments.Count)
                    {
                        // The comparison is an exact double comparison, so amounts that differ by
                        // any fraction form separate groups.
                        if (FullAmortizationSummary.Payments[index].Amount != amount)
                        {
                            if (k > 0)
                            {
                                sb.Append(k);
                                sb.Append(" payment");
                                if (k > 1) sb.Append("s");
                                sb.Append(" of ");
                                sb.Append(Common.FormatAmount(amount));
                                sb.Append("\r\n");
                            }
                            k = 1;
                            amount = FullAmortizationSummary.Payments[index].Amount;
                        }
                        else k++;
                        index++;
                    }
                    // The last group is written after the loop ends, and Trim removes its trailing
                    // line break. An empty schedule gives an empty string.
                    if (k > 0)
                    {
                        sb.Append(k);
                        sb.Append(" payment");
                        if (k > 1) sb.Append("s");
                        sb.Append(" of ");
                        sb.Append(Common.FormatAmount(amount));
                        sb.Append("\r\n");
                    }
                    return sb.ToString().Trim();
                case "LoanAmortizedAmountFinanced":
                    // Amount financed is all principal advances minus points paid.
                    return Report.Principal.Sum(ap => ap.PrincipalAmount) - Report.Loan.PointsPaid;
                case "LoanAmortizedFinanceCharge":
                    // Finance charge is scheduled interest plus fees plus points, read through the
                    // same tags as above and then rounded.
                    double amortizedFinanceCharge = (double)Tags["LoanAmortizedInterest"].TagValue
                        + (double)Tags["LoanAmortizedFees"].TagValue
                        + Report.Loan.PointsPaid;
                    return Common.RoundAmount(amortizedFinanceCharge);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Holds borrower settings active today, primary borrowers first, then by start date, since
        /// false sorts before true. The list is computed once per instance, and it stays null while
        /// Report is null.
        /// </summary>
        private List<LoanBorrowerSetting> LoanBorrowers
        {
            get
            {
                if (_loanBorrowers == null && Report != null)
                {
                    _loanBorrowers = Report.BorrowerSettings.Where(lbs => lbs.DateBeginning <= DateTime.Today && lbs.DateEnding >= DateTime.Today).OrderBy(lbs => !lbs.IsPrimary).ThenBy(lbs => lbs.DateBeginning).ToList();
                }
                return _loanBorrowers;
            }
        }


        #region Common Methods

        private DateTime? PreviousDueDate
        {
            get
            {
                // Finds the current due date in the list and returns the date before it. The
                // result is null when the current date is absent (index -1) or first (index 0).
                if (Report.DueDates.Count < 1) return null;
                int i = Report.DueDates.IndexOf(Report.Loan.CurrentDueDate);
                if (i < 1) return null;
                return Report.DueDates[i - 1];
            }
        }

        private DateTime? ExtendedPreviousDueDate
        {
            get
            {
                // Same lookup as PreviousDueDate, but over the extended due-date list.
                if (Report.ExtendedDueDates.Count < 1) return null;
                int i = Report.ExtendedDueDates.IndexOf(Report.Loan.CurrentDueDate);
                if (i < 1) return null;
                return Report.ExtendedDueDates[i - 1];
            }
        }

        private int GraceDays
        {
            get
            {
                // Int32.MinValue marks a loan with no grace period of its own, which then falls
                // back to the global setting.
                if (Report.Loan.GracePeriod != Int32.MinValue) return Report.Loan.GracePeriod;
                return Common.GlobalSettings.GracePeriod;
            }
        }

        /// <summary>
        /// Forwards to the overload that takes a report, passing this statement's Report.
        /// </summary>
        private double GetBorrowerBalance(AccountType BalanceType, DateTime Date)
        {
            return GetBorrowerBalance(Report, BalanceType, Date);
        }
        #endregion
    }
}
