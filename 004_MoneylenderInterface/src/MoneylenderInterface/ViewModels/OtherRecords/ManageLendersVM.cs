using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.ViewModels.Wizards;
using System.Linq;
using System.Windows;

namespace MoneylenderInterface.ViewModels.OtherRecords
{
    /// <summary>
    /// The portfolio's lenders in name order, to pick one (IsSelecting) or to add and edit them
    /// through the lender wizard.
    /// </summary>
    public class ManageLendersVM : ViewModelBase
    {
        private readonly IPortfolioAccess access;
        private Lender[] lenders;
        private Lender selectedLender;
        private bool isSelecting;
        private RelayCommand doSomething;

        public ManageLendersVM(IPortfolioAccess access)
        {
            this.access = access;
            Refresh();
        }

        public Lender[] Lenders { get => lenders; set => SetProperty(() => Lenders, ref lenders, value); }
        public Lender SelectedLender { get => selectedLender; set => SetProperty(() => SelectedLender, ref selectedLender, value); }
        public bool IsSelecting { get => isSelecting; set => SetProperty(() => IsSelecting, ref isSelecting, value); }

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(Command_Process));

        private void Refresh()
        {
            Lenders = access.Read<Lender>().OrderBy(lender => lender).ToArray();
        }

        private void Command_Process(object parameter)
        {
            Lender lender = (string)parameter == "new" ? new Lender() : SelectedLender;
            if (lender != null && WizardManager.WizardCreateLender(access, lender, Application.Current.MainWindow))
            {
                Refresh();
                SelectedLender = Lenders.FirstOrDefault(b => b.LenderID == lender.LenderID);
            }
        }
    }
}
