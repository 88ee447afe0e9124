using System.Windows;

namespace MoneylenderInterface
{
    /// <summary>
    /// The program's start: builds the main view model (settings, licence, update check, backup
    /// timer), shows the main window over it, re-opens the last portfolio, and ends on File ▸ Exit.
    /// </summary>
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            var vm = new MainVM();
            var window = new MainWindow { DataContext = vm };
            vm.mainView = window;
            vm.ExitApp += (s, args) => window.Close();
            window.Closed += (s, args) => vm.data = null;
            MainWindow = window;
            window.Show();
            vm.Startup();
        }
    }
}
