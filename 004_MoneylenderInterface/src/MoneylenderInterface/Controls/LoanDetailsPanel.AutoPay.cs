namespace MoneylenderInterface.Controls
{
    using MoneylenderEntities3;
    using MoneylenderInterface.Interop.AutoPay;
    using Common = MoneylenderInterface.Common;

    public partial class LoanDetailsPanelVM
    {
        // Opens the per-loan AutoPay window. Held out of the build (004 csproj) until
        // AutoPayWindowVM joins it; without this piece the AutoPay command says so instead.
        partial void OpenAutoPayWindow(LoanData borrowers, ref bool opened)
        {
            var vm = new AutoPayWindowVM(borrowers, LQTLVZJLDNRCBHSHNRND);
            Common.ShowDialog(() => new AutoPayWindow(), vm, LQTLVZJLDNRCBHSHNRND);
            // This runs after the window closes, whatever the dialog result.
            vm.SaveReturnFee();
            opened = true;
        }
    }
}
