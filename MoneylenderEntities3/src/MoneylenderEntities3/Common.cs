using System;

namespace MoneylenderEntities3
{
    /// <summary>
    /// Program-wide state of the entities: the settings of the open portfolio, the running
    /// version and the demo limits.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// The one instance, for callers that reach the demo switch through an object.
        /// </summary>
        public static Common Instance { get; } = new Common();

        /// <summary>
        /// The settings of the portfolio that is open (a file portfolio sets them when it opens);
        /// defaults until then.
        /// </summary>
        public static Preferences Settings { get; set; } = new Preferences();

        // Other names under which the code reads the same settings.
        public static Preferences PortfolioSettings { get => Settings; set => Settings = value; }
        public static Preferences GlobalSettings => Settings;
        public static Preferences Defaults => Settings;
        public static Preferences NumberFormats => Settings;
        public static Preferences OpenPortfolioSettings => Settings;

        /// <summary>
        /// The version of the running entities, stamped into saved settings.
        /// </summary>
        public static Version ApplicationVersion => typeof(Common).Assembly.GetName().Version;
        public static Version Version => ApplicationVersion;
        public static Version EntitiesVersion => ApplicationVersion;

        public static string CurrencyStringFormat => Settings.CurrencyStringFormat;
        public static string CurrencyStringTaxFormat => Settings.CurrencyStringTaxFormat;
        public static string GenericCurrencyFormat => Settings.GenericCurrencyFormat;

        /// <summary>
        /// An amount rounded as the open portfolio rounds money.
        /// </summary>
        public static double RoundAmount(double amount) => Settings.RoundAmount(amount);
        public static double RoundCurrency(double amount) => Settings.RoundCurrency(amount);

        /// <summary>
        /// An amount written in the open portfolio's currency format.
        /// </summary>
        public static string FormatAmount(double amount) => Settings.FormatCurrency(amount);

        // Dates and copies the calculator takes from here.
        public static DateTime MinDate(DateTime first, DateTime second) => Evlatia.Common.MinDate(first, second);
        public static DateTime Min(DateTime first, DateTime second) => Evlatia.Common.MinDate(first, second);
        public static DateTime LaterOf(DateTime first, DateTime second) => Evlatia.Common.MaxDate(first, second);

        /// <summary>
        /// Copies the public properties of source to target, except the names listed.
        /// </summary>
        public static void CopyPublicProperties(object source, object target, string[] except)
        {
            foreach (var property in source.GetType().GetProperties())
            {
                if (Array.IndexOf(except, property.Name) >= 0 || !property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                    continue;
                property.SetValue(target, property.GetValue(source, null), null);
            }
        }

        /// <summary>
        /// The WPF colour of a colour stored as ARGB (template items keep their colours so).
        /// </summary>
        public static System.Windows.Media.Color GetColor(int argb)
        {
            return System.Windows.Media.Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        public void SetDemoMode(bool demoMode)
        {
            Limits.SetDemoMode(demoMode);
        }

        /// <summary>
        /// What an unlicensed (demo) run may store: three payments on any loan, and the text of
        /// notes and custom values only up to their stored field (the longer rest is not kept).
        /// Demo mode is on until the licence check turns it off.
        /// </summary>
        public static class Limits
        {
            public const int DemoPaymentsPerLoan = 3;

            public static bool DemoMode { get; private set; } = true;

            public static void SetDemoMode(bool demoMode)
            {
                DemoMode = demoMode;
            }

            /// <summary>
            /// The most payments one loan may hold.
            /// </summary>
            public static int PaymentsPerLoan => DemoMode ? DemoPaymentsPerLoan : int.MaxValue;

            /// <summary>
            /// Whether text longer than a record's own field is kept (as binary data).
            /// </summary>
            public static bool KeepsLongText => !DemoMode;
        }

        /// <summary>
        /// The AutoPay service's page where a lender applies for AutoPay.
        /// </summary>
        public const string AutoPayApplyLink = "https://autopay.example/apply";
    }
}
