/*
 * Code-behind for a WPF page whose constructor just builds the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using MoneylenderEntities;
using MoneylenderInterface.Interop.Excel;
using FendaFen;

namespace MoneylenderInterface.Interop.Excel.Loans
{
    /// <summary>Interaction logic for AdditionalConfigRecords.xaml </summary>
    public partial class AdditionalConfigRecords : Page
    {
        public AdditionalConfigRecords()
        {
            // Named elements from the markup stay null until this call returns.
            this.InitializeComponent();
        }
    }
}
