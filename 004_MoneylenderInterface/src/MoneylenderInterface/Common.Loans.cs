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
        public static bool Confirm(string text, string caption) => QueryUser(text, caption);

        public static void PrepareInput(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
    }
}
