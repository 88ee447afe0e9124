/*
 * Window code-behind that pushes the list view's current selection into its view model each time
 * the selection changes.
 */
using MoneylenderEntities3.Records;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Inventory
{
    /// <summary>
    /// Interaction logic for InventoryList.xaml
    /// </summary>
    public partial class InventoryList : Window
    {
        public InventoryList()
        {
            InitializeComponent();
        }

        private void itemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the data context is not an InventoryListViewModel, the selection is ignored.
            if (!(this.DataContext is InventoryListViewModel viewModel))
                return;

            // A new list replaces the old one on every change. Cast throws if any selected row is
            // not an InventoryItem.
            viewModel.SelectedItems = ((ListView)sender).SelectedItems.Cast<InventoryItem>().ToList();
        }
    }
}
