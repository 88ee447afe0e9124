using MoneylenderInterface.Templates;

namespace MoneylenderInterface
{
    /// <summary>
    /// Templates ▸ Manage Templates of the main view model.
    /// </summary>
    public partial class MainVM
    {
        private void ManageTemplates()
        {
            new ManageTemplatesDialog { DataContext = new ManageTemplatesVM(data), Owner = mainView }.ShowDialog();
        }
    }
}
