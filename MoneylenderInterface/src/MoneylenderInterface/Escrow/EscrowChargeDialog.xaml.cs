/*
 * Modal editor for one escrow charge setting, which reaches it through DataContext. Post checks
 * that the start date is not after the end date and that the amount is not negative. On either
 * failure it shows an error and the dialog stays open. Otherwise it closes with a true result for
 * the caller to act on.
 */
using MoneylenderEntities3.Records;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Escrow
{
    public partial class EscrowChargeDialog : Window
    {
        public EscrowChargeDialog()
        {
            InitializeComponent();

            this.BeginningTransaction.setDefaultFlag(TextBox.TextProperty, false);
        }

        #region Events
        private void btnPost_Click(object sender, RoutedEventArgs e)
        {
            LoanEscrowSetting blo = this.DataContext as LoanEscrowSetting;

            // make sure that the start date is not greater than the end date
            DateTime? startD = this.tbStartDate.SelectedDate;
            DateTime? endD = this.tbEndDate.SelectedDate;
            // A missing start or end date skips this check, so only two chosen dates are compared.
            if (startD.HasValue && endD.HasValue && startD.Value > endD.Value)
            {
                Common.ErrorBox("The Start Date must be on or before the End Date.");
                return;
            }

            // With no LoanEscrowSetting as DataContext the amount check is skipped and Post still
            // succeeds.
            if (blo != null && blo.Amount < 0)
            {
                Common.ErrorBox("The Amount cannot be less than zero.");
                return;
            }
            else
            {
                this.DialogResult = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion
    }
}
