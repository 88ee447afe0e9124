namespace MoneylenderInterface
{
    /// <summary>
    /// Portfolio settings under the names the view models ask for them.
    /// </summary>
    public static class PortfolioSettingsNames
    {
        /// <summary>
        /// Whether the portfolio reports to the credit bureaus (Metro 2), which adds the Metro 2
        /// steps to the borrower and lender wizards.
        /// </summary>
        public static bool isTabout(this Preferences settings)
        {
            return settings.EnableMetro2;
        }
    }
}
