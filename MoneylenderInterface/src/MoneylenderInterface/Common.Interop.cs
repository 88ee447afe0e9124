using System;
using System.Windows;
using MoneylenderBusiness.Generic;

namespace MoneylenderInterface
{
    /// <summary>
    /// The names the import, export and AutoPay screens give the shared messages and helpers.
    /// </summary>
    public static partial class Common
    {
        public static void MessageBoxExclaim(string text) => ShowMessage(text);

        public static void OpenURL(string url) => BrowseTo(url);

        public static void BindToDependencyProperty(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);

        /// <summary>
        /// An amount rounded to the cent, halves away from zero.
        /// </summary>
        public static double RoundToCents(double amount) => Math.Round(amount, 2, MidpointRounding.AwayFromZero);
    }
}
