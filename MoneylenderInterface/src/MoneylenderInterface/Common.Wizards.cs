using System.Windows;
using MoneylenderBusiness.Generic;

namespace MoneylenderInterface
{
    /// <summary>
    /// The names the new-loan wizards give the shared formats and input helpers.
    /// </summary>
    public static partial class Common
    {
        /// <summary>
        /// An amount as the open portfolio writes money.
        /// </summary>
        public static string Format(double amount) => currentSettings.FormatMoney(amount);

        public static void FormatAsPercent(DependencyObject target, DependencyProperty property, bool fallbackToStyle) => target.CreateBinding(property, fallbackToStyle);
    }
}
