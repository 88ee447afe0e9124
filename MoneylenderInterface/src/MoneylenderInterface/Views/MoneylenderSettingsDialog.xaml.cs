using System;
using System.Windows;

namespace MoneylenderInterface.Views
{
    /// <summary>
    /// Edits the user's settings (a MoneylenderSettingsVM); OK keeps the changes for ApplyChanges.
    /// </summary>
    public partial class MoneylenderSettingsDialog : Window
    {
        public MoneylenderSettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens straight on the backup settings, as the backup status asks.
        /// </summary>
        public void LaunchSteamlinedSettings()
        {
            Sections.SelectedItem = BackupSection;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }

    /// <summary>
    /// A copy of the user's settings being edited; ApplyChanges saves it into Common.Settings.
    /// </summary>
    public class MoneylenderSettingsVM
    {
        public string DefaultFolder { get; set; } = Common.Settings.DefaultFolder;
        public bool AutoOpenLastFile { get; set; } = Common.Settings.AutoOpenLastFile;
        public bool HighlightDueAccounts { get; set; } = Common.Settings.HighlightDueAccounts;
        public bool DisableRefreshing { get; set; } = Common.Settings.DisableRefreshing;
        public bool NetworkDebugLogging { get; set; } = Common.Settings.NetworkDebugLogging;
        public double ListOfLoansFontSize { get; set; } = Common.Settings.ListOfLoansFontSize;
        public bool BackupEnabled { get; set; } = Common.Settings.BackupEnabled;
        public string BackupFolder { get; set; } = Common.Settings.BackupFolder;
        public AutoBackupSchedule BackupSchedule { get; set; } = Common.Settings.BackupSchedule;
        public int BackupCount { get; set; } = Common.Settings.BackupCount;
        public MoneylenderEntities3.TemplatePrinter.SmtpEmailParameters EmailSettings { get; set; } = CopyOf(Common.Settings.EmailSettings);

        private static MoneylenderEntities3.TemplatePrinter.SmtpEmailParameters CopyOf(MoneylenderEntities3.TemplatePrinter.SmtpEmailParameters email)
        {
            var copy = new MoneylenderEntities3.TemplatePrinter.SmtpEmailParameters();
            Evlatia.Common.CopyProperties(email, copy);
            return copy;
        }

        public Array Schedules => Enum.GetValues(typeof(AutoBackupSchedule));

        public void ApplyChanges()
        {
            var settings = Common.Settings;
            settings.DefaultFolder = DefaultFolder;
            settings.AutoOpenLastFile = AutoOpenLastFile;
            settings.HighlightDueAccounts = HighlightDueAccounts;
            settings.DisableRefreshing = DisableRefreshing;
            settings.NetworkDebugLogging = NetworkDebugLogging;
            settings.ListOfLoansFontSize = ListOfLoansFontSize;
            settings.BackupEnabled = BackupEnabled;
            settings.BackupFolder = BackupFolder;
            settings.BackupSchedule = BackupSchedule;
            settings.BackupCount = BackupCount;
            settings.EmailSettings = EmailSettings;
            settings.Save();
        }
    }
}
