using System;
using System.Diagnostics;
using System.Windows;

namespace MoneylenderInterface
{
    /// <summary>
    /// What the whole program shares: the user's settings, the open portfolio's settings, the licence
    /// state, and the messages shown to the user.
    /// </summary>
    public static partial class Common
    {
        /// <summary>
        /// The product ID the licence check and the activation server know Moneylender 3 Professional by.
        /// </summary>
        public static readonly Guid ProductCode = new Guid("3f6d2a8e-5b41-4c7a-9e0d-8a1c2b7f4e63");

        /// <summary>
        /// Set at start from the licence check; false means the program runs as a demo.
        /// </summary>
        public static bool IsLicensed { get; set; }

        public static Version ProgramVersion => MoneylenderEntities3.Common.ApplicationVersion;

        /// <summary>
        /// The user's settings, read from their file on first use.
        /// </summary>
        public static ProgramSettings Settings => settings ?? (settings = ProgramSettings.Load());
        private static ProgramSettings settings;

        /// <summary>
        /// The settings of the open portfolio; a fresh set while none is open.
        /// </summary>
        public static Preferences currentSettings { get; set; } = new Preferences();

        /// <summary>
        /// How a message reaches the user: text, caption, and whether it asks Yes/No; the answer is
        /// true for OK or Yes. The program shows a message box; a test may answer in its place.
        /// </summary>
        public static Func<string, string, bool, bool> Prompt = ShowMessageBox;

        private static bool ShowMessageBox(string text, string caption, bool askYesNo)
        {
            if (!askYesNo)
                return MessageBox.Show(text, caption) == MessageBoxResult.OK;
            return MessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public static void ShowMessage(string text) => Prompt(text, MainVM.Program, false);

        public static void ReportError(string text) => Prompt(text, MainVM.Program, false);

        public static bool QueryUser(string text, string caption) => Prompt(text, caption, true);

        /// <summary>
        /// Opens the address in the user's browser.
        /// </summary>
        public static void BrowseTo(string url)
        {
            Process.Start(url);
        }
    }
}
