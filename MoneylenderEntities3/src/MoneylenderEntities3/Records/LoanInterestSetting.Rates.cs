using System;

namespace MoneylenderEntities3.Records
{
    /// <summary>
    /// The rate of the setting on a date.
    /// </summary>
    public partial class LoanInterestSetting
    {
        /// <summary>
        /// A variable rate follows its prime index (VariableRateAmount); any other is Rate.
        /// </summary>
        public double GetInterestRate(DateTime date, IPortfolioAccess portfolio) => VariableRate ? VariableRateAmount(date, portfolio) : Rate;

        public double GetRate(DateTime date, IPortfolioAccess portfolio) => GetInterestRate(date, portfolio);
    }
}
