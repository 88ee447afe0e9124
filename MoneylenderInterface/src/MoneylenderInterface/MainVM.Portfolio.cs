using MoneylenderEntities3;
using MoneylenderInterface.Networking;
using MoneylenderInterface.Portfolio;
using MoneylenderInterface.ViewModels.File;
using MoneylenderInterface.Views.File;
using MoneylenderInterface.Views.Help;

namespace MoneylenderInterface
{
    /// <summary>
    /// The open portfolio's own windows (File menu: settings, properties, password, network users)
    /// and Help ▸ About.
    /// </summary>
    public partial class MainVM
    {
        /// <summary>
        /// The portfolio's windows, by their command parameter ("PortfolioSettings",
        /// "PortfolioProperties", "ChangePassword", "NetworkUsers").
        /// </summary>
        public LikeMVVM SettingsCommand => _settingsCommand ?? (_settingsCommand = new LikeMVVM(choice =>
        {
            if (data == null)
                return;
            switch ((string)choice)
            {
                case "PortfolioSettings":
                    ShowPortfolioSettings();
                    break;
                case "PortfolioProperties":
                    Common.ShowDialog(() => new PortfolioPropertiesDialog(), new PortfolioPropertiesVM(data), mainView);
                    break;
                case "ChangePassword":
                    if (data is FilePortfolio file && NetworkUsersVM.ChangeFilePassword(file))
                        Common.ShowMessage("The portfolio's password has been changed.");
                    break;
                case "NetworkUsers":
                    Common.ShowDialog(() => new NetworkUsersDialog(), new NetworkUsersVM(data), mainView);
                    break;
            }
        }));

        /// <summary>
        /// The Help menu's choices ("About").
        /// </summary>
        public LikeMVVM HelpMenuChoice => _helpMenuChoice ?? (_helpMenuChoice = new LikeMVVM(choice =>
        {
            if ((string)choice == "About")
                Common.ShowDialog(() => new AboutMoneylenderWindow(), this, mainView);
        }));

        /// <summary>
        /// The settings are edited on a copy; accepted, they become the portfolio's (saved with it)
        /// and the program's, and the list is drawn again with the columns it showed.
        /// </summary>
        private void ShowPortfolioSettings()
        {
            var settings = new PortfolioSettings();
            settings.Deserialize(data.PortfolioSettings.Serialize());
            var vm = new PortfolioSettingsVM(settings, !(data is FilePortfolio));
            if (Common.ShowDialog(() => new PortfolioSettingsDialog(), vm, mainView) != true)
                return;
            vm.ReadBackData();
            foreach (string column in Common.Settings.Columns)
                settings.FlagColumn(column);
            data.PortfolioSettings = settings;
            Common.currentSettings = settings;
            data.ResetDisplayLoans();
            Refresh();
        }
    }
}
