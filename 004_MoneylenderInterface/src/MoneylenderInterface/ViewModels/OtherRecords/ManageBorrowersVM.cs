using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.ViewModels.Wizards;
using System.Linq;
using System.Windows;

namespace MoneylenderInterface.ViewModels.OtherRecords
{
    /// <summary>
    /// The portfolio's borrowers in name order, to pick one (IsSelecting) or to add and edit them
    /// through the borrower wizard.
    /// </summary>
    public class ManageBorrowersVM : ViewModelBase
    {
        private readonly IPortfolioAccess access;
        private Borrower[] borrowers;
        private Borrower selectedBorrower;
        private bool isSelecting;
        private RelayCommand doSomething;

        public ManageBorrowersVM(IPortfolioAccess access)
        {
            this.access = access;
            Refresh();
        }

        public Borrower[] Borrowers { get => borrowers; set => SetProperty(() => Borrowers, ref borrowers, value); }
        public Borrower SelectedBorrower { get => selectedBorrower; set => SetProperty(() => SelectedBorrower, ref selectedBorrower, value); }
        public bool IsSelecting { get => isSelecting; set => SetProperty(() => IsSelecting, ref isSelecting, value); }

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(Command_Process));

        private void Refresh()
        {
            Borrowers = access.Read<Borrower>().OrderBy(borrower => borrower).ToArray();
        }

        private void Command_Process(object parameter)
        {
            Borrower borrower = (string)parameter == "new" ? new Borrower() : SelectedBorrower;
            if (borrower != null && WizardManager.WizardCreateBorrower(access, borrower, Application.Current.MainWindow))
            {
                Refresh();
                SelectedBorrower = Borrowers.FirstOrDefault(b => b.BorrowerID == borrower.BorrowerID);
            }
        }
    }
}
