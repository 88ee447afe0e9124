using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Escrow.Views
{
    /// <summary>
    /// Lists a loan's escrow charge settings (ManageChargesVM) with their commands.
    /// </summary>
    public partial class ManageEscrowCharges : Window
    {
        public ManageEscrowCharges()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the view model the whole selection on each change.
        /// </summary>
        private void Charges_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is ManageChargesVM vm)
                vm.SelectedItems = ((ListView)sender).SelectedItems.Cast<LoanEscrowSetting>().ToList();
        }
    }
}
