using System;

namespace MoneylenderInterface
{
    /// <summary>
    /// The ID Moneylender registers under with Windows (the portfolio's secure web binding).
    /// </summary>
    public static class AppID
    {
        public static readonly Guid App = Common.ProductCode;
    }
}
