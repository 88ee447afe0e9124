using System;
using System.IO;

namespace MoneylenderInterface
{
    /// <summary>
    /// What the report and template screens share: the templates file that comes with Moneylender,
    /// the user's own colours in the colour picker, and their messages.
    /// </summary>
    public static partial class Common
    {
        /// <summary>
        /// The report templates and templates that come with Moneylender (beside the program).
        /// </summary>
        public static string DefaultTemplatesFile { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates.mlp3template");

        /// <summary>
        /// The custom colours of the colour picker, kept while the program runs.
        /// </summary>
        public static int[] UserCustomColors { get; set; } = new int[0];

        public static bool ShowConfirmation(string text, string caption) => Prompt(text, caption, true);

        public static void NotifyUser(string text) => ShowMessage(text);
    }
}
