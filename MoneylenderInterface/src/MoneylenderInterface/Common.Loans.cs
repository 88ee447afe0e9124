using System;
using System.Diagnostics;
using System.Windows;
using MoneylenderBusiness.Generic;

namespace MoneylenderInterface
{
    /// <summary>
    /// The names the loan details panel, its dialogs and the escrow screens give the shared messages,
    /// formats and input helpers, and the way they show a dialog.
    /// </summary>
    public static partial class Common
    {
        /// <summary>
        /// The depth of the attachment tree's folder rows.
        /// </summary>
        public const int ATTACHMENT_FOLDER_LEVEL = 0;

        /// <summary>
        /// How a dialog is shown: made by create, given the data context it edits, owned by the owner
        /// (the main window when none) and shown modally; true when accepted. The program shows the
        /// window; a test may answer in its place from the data context.
        /// </summary>
        public static Func<Func<object>, object, object, bool?> Dialog = OpenDialog;

        public static bool? ShowDialog(Func<object> create, object dataContext, object owner = null) => Dialog(create, dataContext, owner);

        private static bool? OpenDialog(Func<object> create, object dataContext, object owner)
        {
            var window = (Window)create();
            window.DataContext = dataContext;
            window.Owner = owner as Window ?? Application.Current?.MainWindow;
            return window.ShowDialog();
        }

        public static void ShowInfoMessage(string text) => ShowMessage(text);
        public static void ShowWarningMessage(string text) => ShowMessage(text);
        public static void WarningMessage(string text) => ShowMessage(text);
        public static void ErrorBox(string text) => ReportError(text);

        public static bool AskToConfirm(string text, string caption) => QueryUser(text, caption);
        public static bool WarningQuestion(string text, string caption) => QueryUser(text, caption);
        public static bool Confirm(string text, string caption) => QueryUser(text, caption);
        public static bool ConfirmMessage(string text, string caption) => QueryUser(text, caption);
        public static bool QuestionBox(string text, string caption) => QueryUser(text, caption);
        public static bool ConfirmPrompt(string text, string caption) => QueryUser(text, caption);

        /// <summary>
        /// An amount as the open portfolio writes money.
        /// </summary>
        public static string FormatMoney(double amount) => currentSettings.FormatMoney(amount);
        public static string FormatAsMoney(double amount) => FormatMoney(amount);
        public static string ToAmountString(double amount) => FormatMoney(amount);

        /// <summary>
        /// An amount rounded to the cent, halves away from zero.
        /// </summary>
        public static double RoundCurrency(double amount) => Math.Round(amount, 2, MidpointRounding.AwayFromZero);
        public static double RoundAmountToCents(double amount) => RoundCurrency(amount);

        public static DateTime MinDate(DateTime first, DateTime second) => first < second ? first : second;

        /// <summary>
        /// Opens the file with the program the system gives its type.
        /// </summary>
        public static void ShellOpen(string path)
        {
            Process.Start(path);
        }

        // The input and display helpers of the dialogs: each sets up the binding its XAML gives the
        // element's property (see CreateBinding).
        public static void BindNumber(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
        public static void SetBinding(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
        public static void bindFromViewModel(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
        public static void PrepareInput(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
        public static void FormatAsCurrency(DependencyObject target, DependencyProperty property, bool fallbackToStyle) => target.CreateBinding(property, fallbackToStyle);

        public static void setDefaultFlag(this DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
    }
}
