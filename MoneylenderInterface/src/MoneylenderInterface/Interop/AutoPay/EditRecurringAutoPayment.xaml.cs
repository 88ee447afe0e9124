/*
 * Editing dialog for a recurring automatic payment: it loads its XAML, hooks the amount and loan
 * ID boxes up through Common.BindToDependencyProperty, and reports OK or Cancel through
 * DialogResult.
 */
using AutoPayIntercom;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.AutoPay
{
    public partial class EditRecurringAutoPayment : Window
    {
        public EditRecurringAutoPayment()
        {

            InitializeComponent();

            Common.BindToDependencyProperty(
                Amount,
                TextBox.TextProperty,
                false
            );

            Common.BindToDependencyProperty
            (
                LoanId,
                TextBox.TextProperty,
                false
            );
        }

        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog, which then returns this
        /// value.
        /// </summary>
        private void OK_Click(Object sender, RoutedEventArgs e) => DialogResult = true;
        private void CANCEL_Click(Object sender, RoutedEventArgs e) => DialogResult = false;


        private void Start_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Start.SelectedDate is null) return;
            // Today or any earlier pick becomes tomorrow; the reassignment raises this handler
            // again, which then finds tomorrow and leaves it.
            if (Start.SelectedDate < DateTime.Today.AddDays(1)) Start.SelectedDate = DateTime.Today.AddDays(1);
        }
    }
}
