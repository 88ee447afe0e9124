namespace MoneylenderEntities3.Packeting
{
    /// <summary>
    /// The open portfolio's calculation settings as the loan tags read them: the default daily
    /// interest modifier, and amounts rounded as the portfolio transacts them.
    /// </summary>
    public static class NyxCalculator
    {
        public static DailyInterestModifier InterestModifier => Common.Settings.InterestModifier;

        public static double PreciseObjectValue(double amount) => Common.Settings.TransactNumber(amount);

        /// <summary>
        /// A tag's value as a number: 0 when it has none.
        /// </summary>
        public static double Nz4M(this object value) => value == null ? 0d : System.Convert.ToDouble(value);
    }
}
