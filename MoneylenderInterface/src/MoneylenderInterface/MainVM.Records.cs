using System.Linq;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Inventory;
using MoneylenderInterface.VariableInterest;
using MoneylenderInterface.ViewModels.OtherRecords;
using MoneylenderInterface.ViewModels.Wizards;
using MoneylenderInterface.Views.OtherRecords;

namespace MoneylenderInterface
{
    /// <summary>
    /// The Records menu of the main view model (moved here from the Records part of
    /// Moneylender3/MainContentControl.cs): new borrowers and lenders through their wizards, and
    /// the windows that manage borrowers, lenders, rate indexes and inventory.
    /// </summary>
    public partial class MainVM
    {
        private RelayCommand recordsMenuChoiceCommand;

        #region New loans

        public RelayCommand RecordsMenuChoice { get => recordsMenuChoiceCommand ?? (recordsMenuChoiceCommand = new RelayCommand(DoRecordsMenuChoice)); }
        
        void DoRecordsMenuChoice(object parameter)
        {
            var choice = (string)parameter;
            if (choice == "NewBorrower")
            {
                WizardManager.NewBorrower(data, new Borrower(), mainView);
            }
            else if (choice == "NewLender")
            {
                WizardManager.NewLender(data, new Lender(), mainView);
            }
            else if (choice == "ManageLenders")
            {
                ManageLenders();
            }
            else if (choice == "ManageBorrowers")
            {
                ManageBorrowers();
            }
            else if (choice == "ManageRateIndexes")
            {
                ManageRateIndexes();
            }
            else if (choice == "ManageInventory")
            {
                ManageInventory();
            }
        }

        void ManageLenders()
        {
            var vm = new ManageLendersVM(data);
            vm.IsSelecting = false;
            var win = new ManageLendersWindow
            {
                DataContext = vm,
                Owner = mainView
            };
            win.ShowDialog();
        }

        void ManageBorrowers()
        {
            var vm = new ManageBorrowersVM(data);
            vm.IsSelecting = false;
            var win = new ManageBorrowersWindow { Owner = mainView, DataContext = vm };
            win.ShowDialog();
        }


        void ManageRateIndexes()
        {
            if (!IsPortfolioConnected) return;
            var manager = new IndexManager(data);
            var win = new ManageIndexes
            {
                DataContext = manager,
                Owner = mainView
            };

            manager.MyView = win;
            Common.ShowDialog(() => win, manager, mainView);

            // Each loan whose interest setting uses an edited index is recalculated from the date
            // stored for that edit. A loan that uses two edited indexes is recalculated once for
            // each.
            foreach (var ie in manager.IndexEdits.Keys)
            {
                var reindexInformation = ie;
                foreach (var llId in data.Matches<LoanInterestSetting>(ll => ll.PrimeIndexID == reindexInformation).Select(ll => ll.LoanID).Distinct().ToList())
                {
                    data.calculateLoan(llId, manager.IndexEdits[reindexInformation]);
                }
            }
        }

        void ManageInventory()
        {
            if (!IsPortfolioConnected) return;
            var vm = new InventoryListViewModel(data, ListVM.SelectedLoans.Count == 1 ? data.Read<Loan>(ListVM.SelectedLoan.LoanID) : null);
            var win = new InventoryList
            {
                DataContext = vm,
                Owner = mainView
            };
            vm.MyView = win;
            Common.ShowDialog(() => win, vm, mainView);
        }

        #endregion
    }
}
