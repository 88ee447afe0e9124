/*
 * Report window whose close button and every other close path notify its ReportViewerVM data
 * context through the Closing handler.
 */
using MoneylenderInterface.Reports.ViewModels;
using System.ComponentModel;
using System.Windows;

namespace MoneylenderInterface.Reports.Views;

public partial class ReportViewer : Window
{
    public ReportViewer()
    {
        InitializeComponent();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// The button's Close call also raises this event; the call is skipped when DataContext is not
    /// a ReportViewerVM.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
        (DataContext as ReportViewerVM)?.Close();
    }
}
