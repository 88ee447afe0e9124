namespace Modulus.EntityResx
{
    /// <summary>
    /// The display formats the loan's tags are registered with: those of the open portfolio.
    /// </summary>
    public static class Resources_EntityProperties
    {
        public static string CurrencyStringFormat => MoneylenderEntities3.Common.Settings.CurrencyStringFormat;
        public static string InterestStringFormat => MoneylenderEntities3.Common.Settings.InterestStringFormat;
    }
}
