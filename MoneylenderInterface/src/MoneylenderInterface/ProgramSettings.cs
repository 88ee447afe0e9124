using System;
using System.IO;
using System.Xml.Serialization;

namespace MoneylenderInterface
{
    /// <summary>
    /// The user's own settings (Common.Settings), kept as XML in the user's application-data folder.
    /// Saving tells the handlers added with AddSettingsChangedHandler.
    /// </summary>
    public class ProgramSettings
    {
        /// <summary>
        /// Where the settings are kept.
        /// </summary>
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Moneylender Professional", "Settings.xml");

        public bool AutoOpenLastFile { get; set; } = true;
        /// <summary>
        /// The portfolio opened last: a file path, or "#net#host:port" for a network portfolio.
        /// </summary>
        public string LastPortfolio { get; set; } = "";
        public string DefaultFolder { get; set; }
        public bool NetworkDebugLogging { get; set; }
        public double ListOfLoansFontSize { get; set; } = 12;
        public bool HighlightDueAccounts { get; set; } = true;
        public bool DisableRefreshing { get; set; }

        public bool BackupEnabled { get; set; } = true;
        public string BackupFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Moneylender Portfolios", "Backups");
        /// <summary>
        /// How many timed backups of a portfolio are kept.
        /// </summary>
        public int BackupCount { get; set; } = 10;
        public AutoBackupSchedule BackupSchedule { get; set; } = AutoBackupSchedule.OneHour;

        /// <summary>
        /// The loan list's columns after the account number, by column key (Preferences.Columns).
        /// </summary>
        public string[] Columns { get; set; } = { "BorrowerFormattedName", "LoanLateStatus", "LoanNextPaymentDue", "LoanAmountDue", "LoanOverallBalance" };
        [XmlIgnore]
        public string VisibleColumns => string.Join(";", Columns);
        /// <summary>
        /// The widths of the account-number column and then of each of Columns, separated by ';'.
        /// </summary>
        public string ColumnWidths { get; set; } = "";

        /// <summary>
        /// The SMTP server and sender that templates are e-mailed through.
        /// </summary>
        public MoneylenderEntities3.TemplatePrinter.SmtpEmailParameters EmailSettings { get; set; } = new MoneylenderEntities3.TemplatePrinter.SmtpEmailParameters { SmtpPort = 25 };

        private event EventHandler SettingsChanged;

        public void AddSettingsChangedHandler(EventHandler handler)
        {
            SettingsChanged += handler;
        }

        public static ProgramSettings Load()
        {
            try
            {
                if (File.Exists(FilePath))
                    using (var stream = File.OpenRead(FilePath))
                        return (ProgramSettings)new XmlSerializer(typeof(ProgramSettings)).Deserialize(stream);
            }
            catch (InvalidOperationException)
            {
                // An unreadable file gives the default settings, which the next Save writes over it.
            }
            return new ProgramSettings();
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
                new XmlSerializer(typeof(ProgramSettings)).Serialize(stream, this);
            SettingsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
