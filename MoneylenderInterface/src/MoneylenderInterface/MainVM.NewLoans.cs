using System;
using MoneylenderInterface.NewLoan.Custom;

namespace MoneylenderInterface
{
    /// <summary>
    /// The new-loan menu's part of the main view model that LoanPageVM.CustomWizards.cs calls: the
    /// custom loan types window, and a new loan shown and selected in the list.
    /// </summary>
    public partial class MainVM
    {
        private SmartCommand customNewLoanCommand;

        /// <summary>
        /// Loan ▸ Custom Loan Types: the list of custom loan types; the new-loan menu is rebuilt
        /// afterwards, whether or not anything changed.
        /// </summary>
        private void CustomLoanWizards()
        {
            new CustomLoanTemplates { DataContext = new NewLoanTemplatesViewModel(data), Owner = mainView }.ShowDialog();
            getCustomLoanOptions();
        }

        /// <summary>
        /// A loan a wizard has just written joins the list and becomes the selected loan.
        /// </summary>
        private void SelectLoan(Guid loanID)
        {
            data.NoteNewLoan(loanID);
            ListVM.SelectLoan(loanID);
        }
    }
}
