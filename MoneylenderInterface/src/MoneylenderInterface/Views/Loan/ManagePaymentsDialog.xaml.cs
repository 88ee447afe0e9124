/*
 * Mirrors the list view's selection into the view model and closes with a true result on button
 * click.
 */
#region

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MoneylenderEntities3.Records;
using MoneylenderInterface.ViewModels.Loans;

#endregion

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    ///     Interaction logic for ManagePaymentsDialog.xaml
    /// </summary>
    public partial class ManagePaymentsDialog : Window
    {
        public ManagePaymentsDialog()
        {
            InitializeComponent();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Requires a ManagePaymentsVM DataContext.
            var vm = DataContext as ManagePaymentsVM;
            // Rebuilt from scratch on each change so the view model always gets the full current
            // selection.
            var newlySelectedPayments = new List<Payment>();
            foreach (Payment item in (sender as ListView).SelectedItems)
            {
                newlySelectedPayments.Add(item);
            }

            vm.SelectedPayments = newlySelectedPayments;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes a dialog shown with ShowDialog, which then returns true.
            DialogResult = true;
        }
    }
}
