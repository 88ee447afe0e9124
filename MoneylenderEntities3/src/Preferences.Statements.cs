/// <summary>
/// Names under which the payoff statement and the statement tags call the settings' rounding and
/// currency text.
/// </summary>
public partial class Preferences
{
    public double ConvertToDollars(double amount) => TransactNumber(amount);
    public string DollarsWithTwoDecimals(double amount) => CurrencyToString(amount);
    public string FormatNumberWithCurrency(double amount) => CurrencyToString(amount);
    public string CurrencyFormat(double amount) => CurrencyToString(amount);
}
