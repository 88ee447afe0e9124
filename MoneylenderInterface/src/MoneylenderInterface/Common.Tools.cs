using System.Windows;
using MoneylenderBusiness.Generic;

namespace MoneylenderInterface
{
    /// <summary>
    /// The names the Tools menu's windows give the shared messages and the input binding.
    /// </summary>
    public static partial class Common
    {
        public static bool GetConfirmationFromUser(string text, string caption) => QueryUser(text, caption);
        public static bool GetConfirmation(string text, string caption) => QueryUser(text, caption);
        public static bool AskYesNo(string text, string caption) => QueryUser(text, caption);
        public static bool? MessageBoxShowYesNo(string text, string caption) => QueryUser(text, caption);
        public static void MessageBoxShow(string text) => ShowMessage(text);
        public static void DisplayMessageBox(string text) => ShowMessage(text);

        public static void BindRunOutput(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
        public static void BindRunOutputText(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
        public static void DefaultControlBinding(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
        public static void ConfigureBinding(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
    }
}
