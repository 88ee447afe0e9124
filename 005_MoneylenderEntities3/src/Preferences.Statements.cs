/// <summary>
/// Names under which the payoff statement calls the settings' rounding and currency text.
/// </summary>
public partial class Preferences
{
    public double ConvertToDollars(double amount) => TransactNumber(amount);
    public string DollarsWithTwoDecimals(double amount) => CurrencyToString(amount);
}
