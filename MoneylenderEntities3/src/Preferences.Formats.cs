/// <summary>
/// Names under which records and reports call the settings' currency and rate formats.
/// </summary>
public partial class Preferences
{
    public string FormatCurrency(double amount) => CurrencyToString(amount);
    public string FormatMoney(double amount) => CurrencyToString(amount);
    public string CurrencyAsString(double amount) => CurrencyToString(amount);
    public string Format(double amount) => CurrencyToString(amount);

    /// <summary>
    /// The rate's number only, at the interest precision; callers add the "%".
    /// </summary>
    public string FormatPercent(double rate) => InterestRateToStringFormatSideOnly(rate);
    public string FormatPercentDecimals(double rate) => InterestRateToStringFormatSideOnly(rate);

    /// <summary>
    /// Which of Columns the loan list shows (the flags set by FlagColumn).
    /// </summary>
    public System.Collections.BitArray ColumnEnabled => ColumnFlags;
}
