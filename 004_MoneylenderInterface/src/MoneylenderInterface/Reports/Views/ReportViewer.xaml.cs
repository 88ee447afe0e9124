using MoneylenderInterface.Reports.ViewModels;
using EvlatiaBase.Themes.ViewModels;
using System.ComponentModel;
using System.Windows;

namespace MoneylenderInterface.Reports.Views;

public partial class ReportViewer : Window
{
    public ReportViewer()
    {
        InitializeComponent();
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        (DataContext as ReportViewerVM)?.Close();
    }
}
