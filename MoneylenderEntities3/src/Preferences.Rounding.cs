using System;

/// <summary>
/// How the portfolio rounds money, payments and interest, and writes amounts and rates, under the
/// names the loan calculator calls.
/// </summary>
public partial class Preferences
{
    /// <summary>
    /// An amount at the currency precision, e.g. 9.2115 gives 9.21.
    /// </summary>
    public double RoundCurrency(double amount) => Math.Round(amount, this.CurrencyPrecision);
    public double RoundMoney(double amount) => RoundCurrency(amount);
    public double RoundAmount(double amount) => RoundCurrency(amount);

    /// <summary>
    /// A regular payment amount, rounded as money.
    /// </summary>
    public double RoundPayment(double amount) => RoundCurrency(amount);

    /// <summary>
    /// An amount added to the amount due, with its fractions of the smallest unit rounded away.
    /// </summary>
    public double ApplyFractionsToAmountDue(double amount) => RoundCurrency(amount);

    /// <summary>
    /// An interest amount as it is booked: at the interest precision when the portfolio transacts
    /// with it, else at the currency precision.
    /// </summary>
    public double RoundValueByPortfolioSettings(double amount) => TransactNumber(amount);

    /// <summary>
    /// An amount cut down to the currency precision, e.g. 69.2077 gives 69.20 and -69.2077 gives
    /// -69.20. Binary noise is rounded off first, so 9.21 stays 9.21.
    /// </summary>
    public double TruncateCurrency(double amount)
    {
        double scale = Math.Pow(10, this.CurrencyPrecision);
        return Math.Truncate(Math.Round(amount * scale, 6)) / scale;
    }

    public string MoneyFormat(double amount) => CurrencyToString(amount);
    public string ValueToString(double amount) => CurrencyToString(amount);
    public string DisplayValueByPortfolioSettings(double amount) => CurrencyToString(amount);
    public string RateToString(double rate) => InterestRateToStringFormatSideOnly(rate);
    public string FormatPercentage(double rate) => InterestRateToStringFormatSideOnly(rate);
}
