using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Reports.ViewModels;

namespace MoneylenderInterface.Reports.Views
{
    /// <summary>
    /// The report manager over a ReportManagerVM; the reports selected in the list are handed to
    /// it for delete and export.
    /// </summary>
    public partial class ReportManager : Window
    {
        public ReportManager()
        {
            InitializeComponent();
        }

        private void Reports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is ReportManagerVM vm)
                vm.SelectedReports = ((ListView)sender).SelectedItems.Cast<ReportTemplate>().ToList();
        }
    }
}
