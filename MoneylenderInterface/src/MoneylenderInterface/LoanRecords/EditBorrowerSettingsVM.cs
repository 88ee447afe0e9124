/*
 * View-model state for borrower settings: a selected borrower, a date range with an all-time
 * switch, credit and email flags, and two code strings, each raising change notifications through
 * UpdateAndNotify. A single command takes a string parameter and either opens a modal borrower
 * picker or runs an edit wizard on the current borrower. OwnerWindow becomes the owner of both
 * dialogs, and the portfolio access given to the constructor is passed on to them. Setting
 * SelectedBorrower also recomputes IsValid, and switching AllTime on widens the dates to the full
 * DateTime range.
 */
using MoneylenderEntities3.Records;
using System;

namespace MoneylenderInterface.LoanRecords
{
    public class EditBorrowerSettingsVM : ViewModelBase
    {
        /// <summary>
        /// Only set by the second constructor; with the parameterless one it stays null when handed
        /// to the picker and wizard.
        /// </summary>
        private MoneylenderEntities3.IPortfolioAccess _portfolioAccess;
        public EditBorrowerSetting OwnerWindow;
        private RelayCommand _doSomething;
        private Borrower _selectedBorrower;
        private bool _alwaysEmail;
        private bool _isValid;
        private bool _showMetro2;
        /// <summary>
        /// Starts true, matching the MinValue/MaxValue defaults below that the AllTime setter would
        /// also assign.
        /// </summary>
        private bool _allTime = true;
        private bool _includeOnCredit = true;
        private DateTime _startDate = DateTime.MinValue;
        private DateTime _endDate = DateTime.MaxValue;
        private string _ecoaCode = "1";
        private string _consumerInformationIndicator = "";

        /// <summary>
        /// Creates a new instance of the <see cref="EditBorrowerSettingsVM"/> class.
        /// </summary>
        public EditBorrowerSettingsVM() { }

        /// <summary>
        /// Creates a new instance of the <see cref="EditBorrowerSettingsVM"/> class.
        /// </summary>
        public EditBorrowerSettingsVM(MoneylenderEntities3.IPortfolioAccess portfolioAccess)
        {
            _portfolioAccess = portfolioAccess;
        }

        public RelayCommand DoSomething
        {
            get
            {
                // Created on first access and then reused, so every binding gets the same command
                // instance.
                if (_doSomething == null)
                    _doSomething = new RelayCommand(ExecuteCommand);
                return _doSomething;
            }
        }

        private void ExecuteCommand(object parameter)
        {
            // A non-string parameter throws on this cast; a null parameter, or any string other
            // than the two cases, does nothing.
            string command = (string)parameter;
            switch (command)
            {
                case "Select":
                    SelectBorrower();
                    break;
                case "Edit":
                    EditBorrower();
                    break;
            }
        }

        private void SelectBorrower()
        {
            // IsSelecting is set so the borrower list is opened for picking one entry.
            var window = new Views.OtherRecords.ManageBorrowersWindow()
            {
                Owner = OwnerWindow,
                DataContext = new ViewModels.OtherRecords.ManageBorrowersVM(_portfolioAccess)
                {
                    IsSelecting = true
                }
            };

            var result = window.ShowDialog();
            // ShowDialog returns a nullable bool, so a false or null result leaves the current
            // selection unchanged.
            if (result == true)
            {
                var viewModel = (ViewModels.OtherRecords.ManageBorrowersVM)window.DataContext;
                SelectedBorrower = viewModel.SelectedBorrower;
            }
        }

        private void EditBorrower()
        {
            if (SelectedBorrower == null)
                return;

            // The wizard edits a copy, so a cancelled edit leaves SelectedBorrower untouched; on
            // success the copy replaces it as a new object, raising a change notification.
            var borrowerCopy = new Borrower();
            Evlatia.Common.Copy(SelectedBorrower, borrowerCopy);

            if (ViewModels.Wizards.WizardManager.EditBorrower(_portfolioAccess, borrowerCopy, OwnerWindow))
                SelectedBorrower = borrowerCopy;
        }

        public Borrower SelectedBorrower
        {
            get { return _selectedBorrower; }
            set
            {
                UpdateAndNotify(() => SelectedBorrower, ref _selectedBorrower, value);
                // Recomputed on every assignment: null gives false, any borrower gives true.
                IsValid = SelectedBorrower != null;
            }
        }

        public bool AllTime
        {
            get { return _allTime; }
            set
            {
                UpdateAndNotify(() => AllTime, ref _allTime, value);
                // Only switching on resets the range; switching off keeps the current dates, which
                // are MinValue and MaxValue until changed.
                if (AllTime)
                {
                    StartDate = DateTime.MinValue;
                    EndDate = DateTime.MaxValue;
                }
            }
        }

        public bool IncludeOnCredit
        {
            get { return _includeOnCredit; }
            set { UpdateAndNotify(() => IncludeOnCredit, ref _includeOnCredit, value); }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { UpdateAndNotify(() => StartDate, ref _startDate, value); }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { UpdateAndNotify(() => EndDate, ref _endDate, value); }
        }

        public bool AlwaysEmail
        {
            get { return _alwaysEmail; }
            set { UpdateAndNotify(() => AlwaysEmail, ref _alwaysEmail, value); }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set { UpdateAndNotify(() => IsValid, ref _isValid, value); }
        }

        public bool ShowMetro2
        {
            get { return _showMetro2; }
            set { UpdateAndNotify(() => ShowMetro2, ref _showMetro2, value); }
        }

        public string ECOACode
        {
            get { return _ecoaCode; }
            set { UpdateAndNotify(() => ECOACode, ref _ecoaCode, value); }
        }

        public string ConsumerInformationIndicator
        {
            get { return _consumerInformationIndicator; }
            set { UpdateAndNotify(() => ConsumerInformationIndicator, ref _consumerInformationIndicator, value); }
        }
    }
}
