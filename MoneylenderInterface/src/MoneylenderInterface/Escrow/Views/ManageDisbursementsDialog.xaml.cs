using System.Windows;

namespace MoneylenderInterface.Escrow.Views
{
    /// <summary>
    /// Lists a loan's escrow disbursements (ManageDisbursementsVM) with their commands.
    /// </summary>
    public partial class ManageDisbursementsDialog : Window
    {
        public ManageDisbursementsDialog()
        {
            InitializeComponent();
        }
    }
}
