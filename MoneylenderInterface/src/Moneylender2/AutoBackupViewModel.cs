/*
 * Tracks automatic backup status for a status display: it schedules when the next backup is due,
 * raises OnBackupRequested so a handler can do the actual backup, and records the result. The
 * constructor reads the settings first, then clears the portfolio. RefreshSettings and
 * PortfolioSettingsChanged both end up in ScheduleNextBackup, which sets AutoBackupDate and starts
 * BackupTimer through RescheduleTimer. Each timer tick either runs DoBackup once the due time has
 * passed or re-arms the timer. StatusMessage, LastBackupMessage and NextBackupMessage are shared
 * message parts that UpdateToolTip joins into ToolTip whenever one of them changes.
 */
using System;
using System.Linq.Expressions;
using MoneylenderEntities3;
using MoneylenderInterface;
using Evlatia;

namespace Moneylender2
{
    public class AutoBackupViewModel : ViewModel
    {
        //Events
        public event EventHandler OnShowSettings;
        /// <summary>
        /// Filled in by OnBackupRequested handlers; if no handler sets anything, both flags stay
        /// false and DoBackup treats the attempt as failed.
        /// </summary>
        public class BackupRequestedEventArgs : EventArgs
        {
            public bool BackupSuccessful { get; set; } = false;
            public bool PortfolioInactive { get; set; } = false;
            public string BackupMessage { get; set; } = String.Empty;
        }
        public delegate void BackupRequestedEventHandler(Object sender, BackupRequestedEventArgs e);
        public event BackupRequestedEventHandler OnBackupRequested;

        /// <summary>
        /// Stored in a byte; DoBackup and RefreshSettings set it, and the numeric values are fixed
        /// explicitly.
        /// </summary>
        public enum StatusCodes : byte
        {
            NoBackup = 0,
            FolderMissing = 1,
            BackupActive = 2,
            BackupCompleted = 3,
        }

        //Timer
        private System.Timers.Timer BackupTimer = new System.Timers.Timer();

        //Message components
        private String StatusMessage = "";
        /// <summary>
        /// Each of these parts may be empty, in which case UpdateToolTip leaves a doubled or
        /// trailing space in the tooltip.
        /// </summary>
        private String NextBackupMessage = "";
        private String LastBackupMessage = "";

        private StatusCodes _StatusCode;
        public StatusCodes StatusCode { get => _StatusCode; set { SetProperty(() => StatusCode, ref _StatusCode, value); } }
        private String _MainLabel = "Backup Status";
        public String MainLabel { get => _MainLabel; set { SetProperty(() => MainLabel, ref _MainLabel, value); } }
        private String _ToolTip = "Details about backup status.";
        public String ToolTip { get => _ToolTip; set { SetProperty(() => ToolTip, ref _ToolTip, value); } }

        private RelayCommand _DoSomething;
        /// <summary>
        /// The command is created on first access and reused. Its parameter is cast to String, so a
        /// non-string parameter throws InvalidCastException, while null or any other text matches
        /// no case and does nothing.
        /// </summary>
        public RelayCommand DoSomething
        {
            get
            {
                if (_DoSomething == null)
                    _DoSomething = new RelayCommand(Act =>
                    {
                        String Action = (String)Act;
                        switch (Action)
                        {
                            case "settings": OnShowSettings?.Invoke(this, EventArgs.Empty); break;
                            case "backup": DoBackup(); break;
                        }
                    });
                return _DoSomething;
            }
        }

        private void DoBackup()
        {
            StatusCode = StatusCodes.BackupActive;
            // LastBackupDate is set before the event is raised, so a failed attempt still restarts
            // the interval and the next try waits a full backup span.
            LastBackupDate = DateTime.Now;

            BackupRequestedEventArgs x = new BackupRequestedEventArgs();
            OnBackupRequested?.Invoke(this, x);

            StatusMessage = x.BackupMessage;

            // An inactive portfolio counts as completed, so only a real failure on an active
            // portfolio is reported as "AutoBackup Failed".
            if (!x.BackupSuccessful && !x.PortfolioInactive)
            {
                StatusCode = StatusCodes.NoBackup;
                MainLabel = "AutoBackup Failed";
            }
            else
            {
                StatusCode = StatusCodes.BackupCompleted;
                MainLabel = "AutoBackup Enabled";
            }

            // The displayed date is read from the portfolio settings, not from LastBackupDate, so
            // it only changes if the handler updated the portfolio's LastBackup.
            UpdateLastBackupMessage();
            ScheduleNextBackup();
        }

        //Detect Input File
        public bool IsFilePortfolio
        {
            get { return _IsFilePortfolio; }
            set { SetProperty(() => IsFilePortfolio, ref _IsFilePortfolio, value); }
        }
        private bool _IsFilePortfolio = false;

        private IPortfolioAccess ActivePortfolio;
        /// <summary>
        /// Due time that OnTimerElapsed compares against DateTime.Now; ScheduleNextBackup is its
        /// only writer here.
        /// </summary>
        public DateTime AutoBackupDate;
        public DateTime LastBackupDisplayDate;
        /// <summary>
        /// Base for scheduling, in local time; it keeps DateTime.MinValue until a portfolio is set
        /// or a backup runs.
        /// </summary>
        public DateTime LastBackupDate;

        public AutoBackupViewModel()
        {
            RefreshSettings();
            // Clears ActivePortfolio and IsFilePortfolio; with null it returns before touching
            // LastBackupDate or the schedule.
            PortfolioSettingsChanged(null);

            // The timer may already have been started by RefreshSettings, but its interval is at
            // least 5000 ms, so the handler is attached well before the first tick.
            BackupTimer.Elapsed += OnTimerElapsed;
        }

        //Event handlers
        //  Application timer event
        private void OnTimerElapsed(Object source, System.Timers.ElapsedEventArgs e)
        {
            // The timer is stopped so ticks cannot overlap while a backup runs; DoBackup and
            // RescheduleTimer both start it again through RescheduleTimer.
            BackupTimer.Stop();
            if (AutoBackupDate <= DateTime.Now)
            {
                DoBackup();
                return;
            }
            RescheduleTimer();
        }

        private void RescheduleTimer()
        {
            //Reschedule Backup
            double SecondsRemaining = AutoBackupDate.Subtract(DateTime.Now).TotalSeconds;
            // The poll interval is 150 ms per remaining second, clamped to 5–60 s. For example,
            // 100 s remaining gives 15000 ms, 10 s or an overdue date gives 5000 ms, and 1000 s
            // gives 60000 ms.
            BackupTimer.Interval = Math.Max(5000, Math.Min(SecondsRemaining * 150, 60000));

            //Nearest hour
            if (SecondsRemaining > 3600)
            {
                // Adding 25 to the minutes before the truncating divide rounds up from 35 minutes
                // past the hour. For example, 90 minutes gives 115/60 = 1 ("an hour"), and 95
                // minutes gives 120/60 = 2.
                int HoursRemaining = (int)((SecondsRemaining / 60 + 25) / 60);
                NextBackupMessage = $"Next backup in about {(HoursRemaining == 1 ? "an hour" : HoursRemaining.ToString() + " hours")}.";
            }
            else
            {
                // The cast applies to SecondsRemaining + 10 before the integer divide. For
                // example, 50 s gives 60/60 = 1 minute, 49 s gives 0 ("less than a minute"), and a
                // negative value also gives 0.
                int MinutesRemaining = (int)(SecondsRemaining + 10) / 60;
                if (MinutesRemaining == 0)
                    NextBackupMessage = $"Next backup in less than a minute.";
                else
                    NextBackupMessage = $"Next backup in about {MinutesRemaining} minute{(MinutesRemaining == 1 ? "" : "s")}.";
            }

            UpdateToolTip();
            BackupTimer.Start();
        }

        //  Settings Change
        public void SettingsChanged(Object sender, EventArgs e)
        {
            RefreshSettings();
        }

        public void RefreshSettings()
        {
            if (!MoneylenderInterface.Common.Settings.BackupEnabled)
            {
                // No backup is due while they are disabled; enabling them again reschedules it.
                BackupTimer.Stop();
                StatusCode = StatusCodes.NoBackup;
                MainLabel = "Backups Disabled";
                StatusMessage = "Click the edit button to the right to review backup settings.";
                NextBackupMessage = "";
                LastBackupMessage = "";
                UpdateToolTip();
            }
            else
            {
                // Creation failures are swallowed on purpose; the second Exists check decides the
                // status instead.
                if (!System.IO.Directory.Exists(MoneylenderInterface.Common.Settings.BackupFolder))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(MoneylenderInterface.Common.Settings.BackupFolder);
                    }
                    catch
                    {
                        //Nothing here
                    }
                }

                if (!System.IO.Directory.Exists(MoneylenderInterface.Common.Settings.BackupFolder))
                {
                    StatusCode = StatusCodes.FolderMissing;
                    MainLabel = "Invalid Backup Folder";
                    StatusMessage = "Backup folder is inaccessible.  Click edit button to the right and choose a backup folder.";
                    NextBackupMessage = "";
                    LastBackupMessage = "";
                }
                else
                {
                    MainLabel = "AutoBackup Enabled";
                    StatusCode = StatusCodes.BackupActive;
                    StatusMessage = "Waiting for first backup.";
                    UpdateLastBackupMessage();
                    ScheduleNextBackup();
                }

                UpdateToolTip();
            }
        }

        private void ScheduleNextBackup()
        {
            double BackupSpan = GetBackupSpan();
            // Passes MaxDate two candidates: one minute from now, and the last backup plus the
            // span in milliseconds.
            AutoBackupDate = Evlatia.Common.MaxDate(DateTime.Now.AddMinutes(1), LastBackupDate.AddMilliseconds(BackupSpan));
            RescheduleTimer();
        }

        public double GetBackupSpan()
        {
            // Spans are in milliseconds; any schedule value not listed falls back to one hour. The
            // largest, Weekly at 604,800,000, still fits in int before conversion to double.
            double BackupSpan = 1 * 60 * 60 * 1000;
            switch (MoneylenderInterface.Common.Settings.BackupSchedule)
            {
                case AutoBackupSchedule.Daily: BackupSpan = 24 * 60 * 60 * 1000; break;
                case AutoBackupSchedule.FiveMinutes: BackupSpan = 5 * 60 * 1000; break;
                case AutoBackupSchedule.OneHour: BackupSpan = 1 * 60 * 60 * 1000; break;
                case AutoBackupSchedule.SixHours: BackupSpan = 6 * 60 * 60 * 1000; break;
                case AutoBackupSchedule.ThirtyMinutes: BackupSpan = 30 * 60 * 1000; break;
                case AutoBackupSchedule.TwelveHours: BackupSpan = 12 * 60 * 60 * 1000; break;
                case AutoBackupSchedule.TwoHours: BackupSpan = 2 * 60 * 60 * 1000; break;
                case AutoBackupSchedule.Weekly: BackupSpan = 7 * 24 * 60 * 60 * 1000; break;
            }
            return BackupSpan;
        }

        //  Portfolio Settings change
        public void PortfolioSettingsChanged(IPortfolioAccess portfolio)
        {
            // Only a non-null portfolio of File type sets this to true.
            IsFilePortfolio = portfolio != null && portfolio.PortfolioType == PortfolioTypes.File;
            ActivePortfolio = portfolio;
            if (portfolio == null) return;
            LastBackupDate = portfolio.PortfolioSettings.LastBackup;
            UpdateLastBackupMessage();
            ScheduleNextBackup();
        }

        private void UpdateLastBackupMessage()
        {
            if (ActivePortfolio == null)
            {
                LastBackupDisplayDate = DateTime.MinValue;
                LastBackupMessage = "No portfolio open.";
                UpdateToolTip();
                return;
            }

            // "d" and "h:mm tt" give the short date and a 12-hour time with AM/PM, both in the
            // current culture.
            LastBackupDisplayDate = ActivePortfolio.PortfolioSettings.LastBackup;
            LastBackupMessage = "Last backup at " + LastBackupDisplayDate.ToString("d") + " " + LastBackupDisplayDate.ToString("h:mm tt") + ".";
            UpdateToolTip();
        }

        //Update Tool tip
        private void UpdateToolTip()
        {
            // Always joins all three parts in the order status, last backup, next backup,
            // whichever of them is empty.
            ToolTip = $"{StatusMessage} {LastBackupMessage} {NextBackupMessage}";
        }
    }
}
