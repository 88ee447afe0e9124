using System.Windows;
using MoneylenderBusiness.Generic;

namespace MoneylenderInterface
{
    /// <summary>
    /// The names the Records menu's windows and the portfolio's own windows give the shared
    /// messages and formats.
    /// </summary>
    public static partial class Common
    {
        public static void ShowError(string text) => ReportError(text);

        public static bool GetAnswer(string text, string caption) => QueryUser(text, caption);

        public static bool ShowMessage(string text, string caption) => QueryUser(text, caption);

        public static string ToCurrencyFormat(double amount) => FormatMoney(amount);

        public static void OpenUrl(string url) => BrowseTo(url);

        // The input helpers of the portfolio settings window (see CreateBinding).
        public static void StandardOverlayTextBox(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
        public static void DollarsOverlayTextBox(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
    }
}
