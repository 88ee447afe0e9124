using MoneylenderEntities3.Records;

namespace MoneylenderInterface.ViewModels.Loans
{
    /// <summary>
    /// The other fee a FeeDialog edits.
    /// </summary>
    public class FeeDialogVM : ViewModelBase
    {
        private LoanOtherFeeSettings fee;

        public FeeDialogVM(LoanOtherFeeSettings fee)
        {
            Fee = fee;
        }

        public LoanOtherFeeSettings Fee { get => fee; set => SetProperty(() => Fee, ref fee, value); }
    }
}
