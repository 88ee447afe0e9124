using MoneylenderEntities3;
using System;


/// <summary>
/// Holds the figures for one payoff quote. Only the total and the extension total are derived.
/// Every other value is stored exactly as set, with no rounding or range check.
/// </summary>
public class PayoffQuote
{
    private double overallBalance;

    private DateTime overallBalanceDate;

    private string overallBalanceDescription;

    /// <summary>
    /// Added into TotalPayoff as stored, so the sign the caller gives decides whether it raises or
    /// lowers the payoff.
    /// </summary>
    private double negativeEscrowBalance;

    private string negativeEscrowDescription;

    /// <summary>
    /// Subtracted in TotalPayoff, so a positive amount lowers the payoff.
    /// </summary>
    private double suspendedPayments;

    private string suspendedPaymentsDescription;

    /// <summary>
    /// Stored separately from DailyInterest, and only DailyInterest enters TotalPayoff.
    /// </summary>
    private double perDiemInterest;

    /// <summary>
    /// This is the interest figure that TotalPayoff adds.
    /// </summary>
    private double dailyInterest;

    private string dailyInterestDescription;

    private double penalty;

    private string penaltyDescription;

    private double payoffFee;

    private double principal;

    private double interest;

    private double fees;

    private double closingFees;

    /// <summary>
    /// Free text kept beside ClosingFees. Nothing here checks that it adds up to ClosingFees.
    /// </summary>
    private string itemizedClosingFees;

    /// <summary>
    /// Neither flag is read by anything in this class, so both affect TotalPayoff only through the
    /// values a caller sets.
    /// </summary>
    private bool interestOnDayOfClosing;

    private bool skipFutureLateFees;

    private double extensionAmount1;

    private double extensionAmount2;

    private double extensionAmount3;

    private DateTime payoffTargetDate;

    /// <summary>
    /// Gets or sets the value of OverallBalance.
    /// </summary>
    public double OverallBalance { get { return overallBalance; } set { overallBalance = value; } }

    /// <summary>
    /// Gets or sets the value of OverallBalanceDate.
    /// </summary>
    public DateTime OverallBalanceDate { get { return overallBalanceDate; } set { overallBalanceDate = value; } }

    /// <summary>
    /// Gets or sets the value of OverallBalanceDescription.
    /// </summary>
    public string OverallBalanceDescription { get { return overallBalanceDescription; } set { overallBalanceDescription = value; } }

    /// <summary>
    /// Gets or sets the value of NegativeEscrowBalance.
    /// </summary>
    public double NegativeEscrowBalance { get { return negativeEscrowBalance; } set { negativeEscrowBalance = value; } }

    /// <summary>
    /// Gets or sets the value of NegativeEscrowDescription.
    /// </summary>
    public string NegativeEscrowDescription { get { return negativeEscrowDescription; } set { negativeEscrowDescription = value; } }

    /// <summary>
    /// Gets or sets the value of SuspendedPayments.
    /// </summary>
    public double SuspendedPayments { get { return suspendedPayments; } set { suspendedPayments = value; } }

    /// <summary>
    /// Gets or sets the value of SuspendedPaymentsDescription.
    /// </summary>
    public string SuspendedPaymentsDescription { get { return suspendedPaymentsDescription; } set { suspendedPaymentsDescription = value; } }

    /// <summary>
    /// Gets or sets the value of PerDiemInterest.
    /// </summary>
    public double PerDiemInterest { get { return perDiemInterest; } set { perDiemInterest = value; } }

    /// <summary>
    /// Gets or sets the value of DailyInterest.
    /// </summary>
    public double DailyInterest { get { return dailyInterest; } set { dailyInterest = value; } }

    /// <summary>
    /// Gets or sets the value of DailyInterestDescription.
    /// </summary>
    public string DailyInterestDescription { get { return dailyInterestDescription; } set { dailyInterestDescription = value; } }

    /// <summary>
    /// Gets or sets the value of Penalty.
    /// </summary>
    public double Penalty { get { return penalty; } set { penalty = value; } }

    /// <summary>
    /// Gets or sets the value of PenaltyDescription.
    /// </summary>
    public string PenaltyDescription { get { return penaltyDescription; } set { penaltyDescription = value; } }

    /// <summary>
    /// Gets or sets the value of PayoffFee.
    /// </summary>
    public double PayoffFee { get { return payoffFee; } set { payoffFee = value; } }

    /// <summary>
    /// Gets or sets the value of Principal.
    /// </summary>
    public double Principal { get { return principal; } set { principal = value; } }

    /// <summary>
    /// Gets or sets the value of Interest.
    /// </summary>
    public double Interest { get { return interest; } set { interest = value; } }

    /// <summary>
    /// Gets or sets the value of Fees.
    /// </summary>
    public double Fees { get { return fees; } set { fees = value; } }

    /// <summary>
    /// Gets or sets the value of ClosingFees.
    /// </summary>
    public double ClosingFees { get { return closingFees; } set { closingFees = value; } }

    /// <summary>
    /// Gets or sets the value of ItemizedClosingFees.
    /// </summary>
    public string ItemizedClosingFees { get { return itemizedClosingFees; } set { itemizedClosingFees = value; } }

    /// <summary>
    /// Gets or sets the value of InterestOnDayOfClosing.
    /// </summary>
    public bool InterestOnDayOfClosing { get { return interestOnDayOfClosing; } set { interestOnDayOfClosing = value; } }

    /// <summary>
    /// Gets or sets the value of SkipFutureLateFees.
    /// </summary>
    public bool SkipFutureLateFees { get { return skipFutureLateFees; } set { skipFutureLateFees = value; } }

    /// <summary>
    /// Gets or sets the value of ExtensionAmount1.
    /// </summary>
    public double ExtensionAmount1 { get { return extensionAmount1; } set { extensionAmount1 = value; } }

    /// <summary>
    /// Gets or sets the value of ExtensionAmount2.
    /// </summary>
    public double ExtensionAmount2 { get { return extensionAmount2; } set { extensionAmount2 = value; } }

    /// <summary>
    /// Gets or sets the value of ExtensionAmount3.
    /// </summary>
    public double ExtensionAmount3 { get { return extensionAmount3; } set { extensionAmount3 = value; } }

    /// <summary>
    /// Sums the three extension amounts and rounds only the sum. TotalPayoff adds the same three
    /// amounts itself instead of reading this property, so a change to how extensions count has to
    /// be made in both places.
    /// </summary>
    public double ExtensionTotal { get { return Common.RoundAmount(this.ExtensionAmount1 + this.ExtensionAmount2 + this.ExtensionAmount3); } }

    /// <summary>
    /// Gets or sets the value of PayoffTargetDate.
    /// </summary>
    public DateTime PayoffTargetDate { get { return payoffTargetDate; } set { payoffTargetDate = value; } }

    /// <summary>
    /// Adds NegativeEscrowBalance as a charge and subtracts SuspendedPayments as a credit, then
    /// rounds once at the end rather than per term. For example, a 100000.00 balance, 250.00
    /// negative escrow, 45.00 daily interest, 30.00 payoff fee, 0 closing fees, 500.00 suspended
    /// and 0 extensions gives 99825.00. PerDiemInterest, Penalty, Principal, Interest and Fees are
    /// not part of the sum, so setting them leaves the total unchanged.
    /// </summary>
    public double TotalPayoff { get { return Common.RoundAmount(this.OverallBalance + this.NegativeEscrowBalance + this.DailyInterest + this.PayoffFee + this.ClosingFees - this.SuspendedPayments + this.ExtensionAmount1 + this.ExtensionAmount2 + this.ExtensionAmount3); } }

    /// <summary>
    /// Computed again on each read from TotalPayoff, so it always matches the current field values
    /// and no cached text can go stale.
    /// </summary>
    public string TotalPayoffDescription { get { return Common.FormatAmount(this.TotalPayoff); } }

}


/// <summary>
/// Holds the figures for one escrow analysis period. Every value is stored as given, with no
/// rounding and no link between fields. The shortfalls, the new regular payment and the deposit are
/// not computed from the balances here, so the caller must keep them consistent.
/// </summary>
public class EscrowAnalysis
{
    private double escrowCharge;

    private DateTime startDate;

    /// <summary>
    /// Nothing here checks that EndDate falls on or after StartDate.
    /// </summary>
    private DateTime endDate;

    private double openingEscrowBalance;

    private double estimatedDisbursals;

    private double targetMinimum;

    private double forecastedShortfall;

    private double proratedShortfall;

    private double newRegularPayment;

    private double depositRequired;

    /// <summary>
    /// Gets or sets the value of EscrowCharge.
    /// </summary>
    public double EscrowCharge { get { return escrowCharge; } set { escrowCharge = value; } }

    /// <summary>
    /// Gets or sets the value of StartDate.
    /// </summary>
    public DateTime StartDate { get { return startDate; } set { startDate = value; } }

    /// <summary>
    /// Gets or sets the value of EndDate.
    /// </summary>
    public DateTime EndDate { get { return endDate; } set { endDate = value; } }

    /// <summary>
    /// Gets or sets the value of OpeningEscrowBalance.
    /// </summary>
    public double OpeningEscrowBalance { get { return openingEscrowBalance; } set { openingEscrowBalance = value; } }

    /// <summary>
    /// Gets or sets the value of EstimatedDisbursals.
    /// </summary>
    public double EstimatedDisbursals { get { return estimatedDisbursals; } set { estimatedDisbursals = value; } }

    /// <summary>
    /// Gets or sets the value of TargetMinimum.
    /// </summary>
    public double TargetMinimum { get { return targetMinimum; } set { targetMinimum = value; } }

    /// <summary>
    /// Gets or sets the value of ForecastedShortfall.
    /// </summary>
    public double ForecastedShortfall { get { return forecastedShortfall; } set { forecastedShortfall = value; } }

    /// <summary>
    /// Gets or sets the value of ProratedShortfall.
    /// </summary>
    public double ProratedShortfall { get { return proratedShortfall; } set { proratedShortfall = value; } }

    /// <summary>
    /// Gets or sets the value of NewRegularPayment.
    /// </summary>
    public double NewRegularPayment { get { return newRegularPayment; } set { newRegularPayment = value; } }

    /// <summary>
    /// Gets or sets the value of DepositRequired.
    /// </summary>
    public double DepositRequired { get { return depositRequired; } set { depositRequired = value; } }

}
