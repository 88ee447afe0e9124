using System;

namespace MoneylenderEntities
{
    /// <summary>
    /// Holds the parts of a payoff figure. Only the computed members at the end derive anything,
    /// and they need the channel to convert and format dollars.
    /// </summary>
    public class PayoffStatement
    {
        /// <summary>
        /// Read only by ExtensionTotal, TotalPayoff and TotalPayoffDescription, and set only by the
        /// constructor that takes a channel.
        /// </summary>
        private MoneylenderChannel channel;

        /// <summary>
        /// Leaves the channel null, so reading any of the totals throws a NullReferenceException.
        /// The plain properties still work.
        /// </summary>
        public PayoffStatement()
        {

        }
        
        /// <summary>
        /// The channel is stored as given with no null check. A null here behaves like the
        /// parameterless constructor once a total is read.
        /// </summary>
        public PayoffStatement(MoneylenderChannel loanChannel)
        {
            channel = loanChannel;
        }

        private Double overallBalance;
        private DateTime overallBalanceDate;
        private string overallBalanceDescription;
        private Double negativeEscrowBalance;
        private string negativeEscrowDescription;
        /// <summary>
        /// Subtracted in TotalPayoff, so a larger suspended amount lowers the payoff and can push
        /// the sum below zero before conversion.
        /// </summary>
        private Double suspendedPayments;
        private string suspendedPaymentsDescription;
        private Double perDiemInterest;
        private Double dailyInterest;
        private string dailyInterestDescription;
        private Double penalty;
        private string penaltyDescription;
        private Double payoffFee;
        private Double principal;
        private Double interest;
        private Double fees;
        private Double closingFees;
        private string itemizedClosingFees;
        private bool interestOnDayOfClosing;
        private bool skipFutureLateFees;
        private Double extensionAmount1;
        private Double extensionAmount2;
        private Double extensionAmount3;
        private DateTime payoffTargetDate;

        #region Account Balances

        /// <summary>
        /// Overall balance due
        /// </summary>
        public Double OverallBalance
        {
            get { return overallBalance; }
            set { overallBalance = value; }
        }

        /// <summary>
        /// Date the overall balance is good through
        /// </summary>
        public DateTime OverallBalanceDate
        {
            get { return overallBalanceDate; }
            set { overallBalanceDate = value; }
        }

        /// <summary>
        /// Overall balance calculation description
        /// </summary>
        public string OverallBalanceDescription
        {
            get { return overallBalanceDescription; }
            set { overallBalanceDescription = value; }
        }

        /// <summary>
        /// Negative escrow balance
        /// </summary>
        public Double NegativeEscrowBalance
        {
            get { return negativeEscrowBalance; }
            set { negativeEscrowBalance = value; }
        }

        /// <summary>
        /// Negative escrow calculation description
        /// </summary>
        public string NegativeEscrowDescription
        {
            get { return negativeEscrowDescription; }
            set { negativeEscrowDescription = value; }
        }

        /// <summary>
        /// Suspended payments
        /// </summary>
        public Double SuspendedPayments
        {
            get { return suspendedPayments; }
            set { suspendedPayments = value; }
        }

        /// <summary>
        /// Suspended payments descriptions
        /// </summary>
        public string SuspendedPaymentsDescription
        {
            get { return suspendedPaymentsDescription; }
            set { suspendedPaymentsDescription = value; }
        }
        #endregion

        #region Other Charges

        /// <summary>
        /// Per diem interest
        /// </summary>
        public Double PerDiemInterest
        {
            // Not part of TotalPayoff; only DailyInterest is added there.
            get { return perDiemInterest; }
            set { perDiemInterest = value; }
        }

        /// <summary>
        /// Daily Interest amount, which may be unpaid over several days
        /// </summary>
        public Double DailyInterest
        {
            get { return dailyInterest; }
            set { dailyInterest = value; }
        }

        /// <summary>
        /// Daily interest explanation - how many days, per day how much?
        /// </summary>
        public string DailyInterestDescription
        {
            get { return dailyInterestDescription; }
            set { dailyInterestDescription = value; }
        }

        /// <summary>
        /// Penalties due
        /// </summary>
        public Double Penalty
        {
            // Penalty is not added in TotalPayoff, and neither are Principal, Interest or Fees.
            get { return penalty; }
            set { penalty = value; }
        }


        /// <summary>
        /// Penalty explanation - what was due, when, what was penalty?
        /// </summary>
        public string PenaltyDescription
        {
            get { return penaltyDescription; }
            set { penaltyDescription = value; }
        }

        /// <summary>
        /// Payoff fee charged by investor
        /// </summary>
        public Double PayoffFee
        {
            get { return payoffFee; }
            set { payoffFee = value; }
        }
        #endregion

        #region Odds and Ends

        /// <summary>
        /// Unpaid Principal
        /// </summary>
        public Double Principal
        {
            get { return principal; }
            set { principal = value; }
        }
        /// <summary>
        /// Unpaid Interest
        /// </summary>
        public Double Interest
        {
            get { return interest; }
            set { interest = value; }
        }
        /// <summary>
        /// Unpaid Fees On Account
        /// </summary>
        public Double Fees
        {
            get { return fees; }
            set { fees = value; }
        }
        /// <summary>
        /// Closing fee
        /// </summary>
        public Double ClosingFees
        {
            get { return closingFees; }
            set { closingFees = value; }
        }

        /// <summary>
        /// Formerly known as table 7 - list of itemized closing fees charged
        /// </summary>
        public string ItemizedClosingFees
        {
            get { return itemizedClosingFees; }
            set { itemizedClosingFees = value; }
        }

        /// <summary>
        /// Interest on the day of close
        /// </summary>
        public bool InterestOnDayOfClosing
        {
            get { return interestOnDayOfClosing; }
            set { interestOnDayOfClosing = value; }
        }

        /// <summary>
        /// If true, penalty calculation algorithm signals we should deal with future late fees that would otherwise be incurred.  This is a per-statement change and should not alter the configured behavior of the channel.
        /// </summary>
        public bool SkipFutureLateFees
        {
            get { return skipFutureLateFees; }
            set { skipFutureLateFees = value; }
        }

        /// <summary>
        /// Payoff Extension Amount 1
        /// </summary>
        public Double ExtensionAmount1
        {
            // TotalPayoff adds the three extension amounts directly rather than through
            // ExtensionTotal, so it sums the raw amounts, not the converted extension total.
            get { return extensionAmount1; }
            set { extensionAmount1 = value; }
        }

        /// <summary>
        /// Payoff Extension Amount 2
        /// </summary>
        public Double ExtensionAmount2
        {
            get { return extensionAmount2; }
            set { extensionAmount2 = value; }
        }

        /// <summary>
        /// Payoff Extension Amount 3
        /// </summary>
        public Double ExtensionAmount3
        {
            get { return extensionAmount3; }
            set { extensionAmount3 = value; }
        }

        /// <summary>
        /// Total extension charges
        /// </summary>
        public Double ExtensionTotal => channel.ConvertToDollars(ExtensionAmount1 + ExtensionAmount2 + ExtensionAmount3);

        /// <summary>
        /// No total here reads this date. It stays DateTime.MinValue until set.
        /// </summary>
        public DateTime PayoffTargetDate
        {
            get { return payoffTargetDate; }
            set { payoffTargetDate = value; }
        }

        /// <summary>
        /// Total amount due
        /// </summary>
        public Double TotalPayoff => channel.ConvertToDollars(OverallBalance + NegativeEscrowBalance +
            DailyInterest + PayoffFee + ClosingFees -
            SuspendedPayments + ExtensionAmount1 + ExtensionAmount2 + ExtensionAmount3);

        /// <summary>
        /// Recomputed on every read. For example, OverallBalance 1000, NegativeEscrowBalance 50,
        /// DailyInterest 10, PayoffFee 25, ClosingFees 100, SuspendedPayments 200 and extensions 5,
        /// 0 and 0 sum to 990 before ConvertToDollars.
        /// </summary>
        public string TotalPayoffDescription
        {
            // The sum passes through ConvertToDollars first and is then formatted, so the text
            // shows the converted value, not the raw sum.
            get { return channel.DollarsWithTwoDecimals(TotalPayoff); }
        }
        #endregion
    }
}
