/*
 * Code-behind for a WPF page in the payments namespace, whose constructor just calls
 * InitializeComponent to build its XAML-defined content.
 */
using Microsoft.Win32;
using MoneylenderEntities;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.Excel.Payments
{
    /// <summary>
    /// Interaction logic for PaymentMapFields.xaml
    /// </summary>
    public partial class PaymentMapFields : Page
    {
        public PaymentMapFields()
        {
            InitializeComponent();
        }
    }
}
