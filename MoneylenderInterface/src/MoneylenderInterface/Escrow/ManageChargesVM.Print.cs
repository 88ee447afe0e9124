using System.Windows;
using MoneylenderInterface.Templates;

namespace MoneylenderInterface.Escrow
{
    public partial class ManageChargesVM
    {
        /// <summary>
        /// Prints the selected charge through an escrow template: its period and amount, with the
        /// escrow balance the loan holds.
        /// </summary>
        void printTheCharges()
        {
            if (SelectedCharge == null)
                return;
            var analysis = new MoneylenderEntities.EscrowAnalysis
            {
                StartDate = SelectedCharge.StartDate,
                EndDate = SelectedCharge.EndDate.AddDays(1),
                EscrowCharge = SelectedCharge.Amount,
                OpeningEscrowBalance = loan.EscrowBalance,
            };
            Common.ShowDialog(() => new PrintTemplate(), new PrintTemplateVM(portfolioAccess, loan, analysis));
        }
    }
}
