/*
 * Drives a borrower entry wizard over one Borrower record: the constructor loads state and country
 * code lists, binds the record and shows the name page. doNext and doBack move wizardIndex through
 * BorrowerWizardSteps, and displayContent builds the matching page, binds it and resets the Back,
 * Next and Finish flags. Most pages bind to this view model itself. The Metro2 page instead binds
 * to a separate BorrowerMetro2DataVM, which is loaded from Record when the page is shown and later
 * used by doFinish to persist. The State and Country properties translate between list entries and
 * the record's two-letter codes.
 */
using MoneylenderEntities3.Interop.Metro2;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Controls;
using MoneylenderInterface.Interop.Metro2;
using MoneylenderInterface.Views.Wizards.BorrowerWizard;
using MoneylenderInterface.Views.Wizards.LenderWizard;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.ViewModels.Wizards.BorrowerWizard
{
    public class BorrowerWizardVM : LenderWizardBase
    {
        private bool _isLender;
        /// <summary>
        /// Kept for the wizard's lifetime so the values edited on the Metro2 page are still there
        /// when doFinish persists them.
        /// </summary>
        private BorrowerMetro2DataVM metro2DataVM = new BorrowerMetro2DataVM();
        /// <summary>
        /// Starts at Custom until the constructor's displayContent call replaces it; the
        /// parameterless constructor leaves it there.
        /// </summary>
        private BorrowerWizardSteps wizardIndex = BorrowerWizardSteps.Custom;

        public BorrowerWizardVM() { }
        public BorrowerWizardVM(Borrower borrower) {
            // The code lists are assigned before Record because the Record setter searches them to
            // pick the shown state and country.
            this.StateCodes = Metro2Lists.StateCodes;
            this.CountryCodes = Metro2Lists.CountryCodes;
            this.Record = borrower;
            this.CanBack = false;
            this.CanNext = true;
            this.HasCounty = true;
            // Sets the Back, Next and Finish flags again, so the first page ends with Back off and
            // Next and Finish on.
            displayContent(BorrowerWizardSteps.NameInfo);
        }


        public bool IsLender { get => _isLender; set => SetProperty(() => IsLender, ref _isLender, value); }
        private Borrower _borrower;
        public Borrower Record { 
            get {
                return _borrower;
            }
            set {
                SetProperty(() => Record, ref _borrower, value);
                // Shows the list entry whose code (its last word) is the saved code; opening
                // writes nothing back, so a code missing from the list is kept as stored.
                if (!string.IsNullOrEmpty(Record.M2StateCode))
                {
                    state = StateCodes.FirstOrDefault(x => x.EndsWith(" " + Record.M2StateCode));
                }
                if (!string.IsNullOrEmpty(Record.M2CountryCode))
                {
                    country = CountryCodes.FirstOrDefault(x => x.EndsWith(" " + Record.M2CountryCode));
                }
            }
        }
        private DoSomethingCmd _doSomething;
        public DoSomethingCmd DoSomething
        {
            get
            {
                // Created once on first read and reused, so bindings see the same command
                // instance.
                if (_doSomething == null)
                    _doSomething = new DoSomethingCmd(param => this.Copy((string)param));
                return _doSomething;
            }
        }
        private void Copy(object parameter)
        {
            // Only the parameter 'copy' does anything; any other string is ignored.
            if ((string)parameter == "copy")
            {
                CopyAddress();
            }
        }
        /// <summary>
        /// Overwrites all six physical address fields with the mailing ones, empty values included,
        /// then raises a change for Record so views bound through it read the copied values again.
        /// </summary>
        public void CopyAddress()
        {
            Record.PhysicalAddress = Record.MailingAddress;
            Record.PhysicalAddress2 = Record.MailingAddress2;
            Record.PhysicalCity = Record.MailingCity;
            Record.PhysicalCountry = Record.MailingCountry;
            Record.PhysicalState = Record.MailingState;
            Record.PhysicalPostalCode = Record.MailingPostalCode;

            OnPropertyChanged(() => Record);
        }
        public override void doBack()
        {
            // Back stops at any step whose enum value is 0 or less.
            if (wizardIndex <= 0)
                return;
            // With tabout off, Back from Custom moves two steps, skipping the step just before it,
            // which mirrors doNext's jump of two from Employer.
            if (wizardIndex == BorrowerWizardSteps.Custom && !Common.currentSettings.isTabout())
            {
                wizardIndex -= 2;
            }
            else
                wizardIndex--;
            displayContent(wizardIndex);
        }
        public override void doNext() {
            // Custom is the end of the forward path; Next does nothing there.
            if (wizardIndex == BorrowerWizardSteps.Custom)
                return;
            else if (wizardIndex == BorrowerWizardSteps.Employer && !Common.currentSettings.isTabout())
            {
                // With tabout off, the step right after Employer is skipped.
                wizardIndex += 2;
            }
            else
                wizardIndex++;
            displayContent(wizardIndex);
        }
        public override void doFinish() {
            // Saves through the same BorrowerMetro2DataVM instance that the Metro2 page filled
            // from Record with FromRecord.
            metro2DataVM.PersistFromMetroRequest(Record);
        }

        private CustomValuesVM _customs;

        public CustomValuesVM Customs { 
            get => _customs; 
            set { SetProperty(() => Customs, ref _customs, value); } 
        }
        /// <summary>
        /// Displays the content of the wizard
        /// </summary>
        /// <param name="index"></param>
        private void displayContent(BorrowerWizardSteps index) {
            // Each flag starts true and only the first and last pages turn one off; finishOK is
            // never cleared, so Finish stays available on every page.
            bool backOK = true;
            bool nextOK = true;
            bool finishOK = true;
            switch (index) {
                case BorrowerWizardSteps.NameInfo:
                    BorrowWiz1Name borrowWiz1Name = new BorrowWiz1Name();
                    borrowWiz1Name.DataContext = this;
                    CurrentContent = borrowWiz1Name;
                    backOK = false;
                    break;
                case BorrowerWizardSteps.PhoneNumbers:
                    BorrowWiz4ContactInfoPage borrowWiz4ContactInfoPage = new BorrowWiz4ContactInfoPage();
                    borrowWiz4ContactInfoPage.DataContext = this;
                    CurrentContent = borrowWiz4ContactInfoPage;
                    break;
                case BorrowerWizardSteps.MailingAddress:
                    LenderWizard2Mailing lenderWizard2Mailing = new LenderWizard2Mailing();
                    lenderWizard2Mailing.DataContext = this;
                    CurrentContent = lenderWizard2Mailing;

                    break;
                case BorrowerWizardSteps.PhysicalAddress:
                    LenderWizard3Address lenderWizard3Address = new LenderWizard3Address();
                    lenderWizard3Address.DataContext = this;
                    CurrentContent = lenderWizard3Address;
                    break;
                case BorrowerWizardSteps.AutoPay:
                    LenderWizard6AutoPay wiz6AutoPay = new LenderWizard6AutoPay() { DataContext = this };
                    CurrentContent = wiz6AutoPay;
                    break;
                case BorrowerWizardSteps.Employer:
                    BorrowWiz6EmployerPage borrowWiz6EmployerPage = new BorrowWiz6EmployerPage();
                    borrowWiz6EmployerPage.DataContext = this;
                    CurrentContent = borrowWiz6EmployerPage;
                    break;
                case BorrowerWizardSteps.Metro2:
                    // Reloads the separate Metro2 view model from Record each time this page is
                    // shown, so it reflects edits made on earlier pages.
                    metro2DataVM.FromRecord(Record);
                    BorrowerMetro2Data metro2Control = new BorrowerMetro2Data() { DataContext = metro2DataVM };
                    CurrentContent = metro2Control;
                    CanNext = true;
                    break;
                case BorrowerWizardSteps.Custom:
                    LenderWizard4Custom lenderWizard4Custom = new LenderWizard4Custom();
                    lenderWizard4Custom.DataContext = this;
                    CurrentContent = lenderWizard4Custom;
                    nextOK = false;
                    break;
            }
            // An index with no matching case still becomes the current step and gets all three
            // flags set true, while the previous page stays shown.
            wizardIndex = index;
            CanBack = backOK;
            CanNext = nextOK;
            CanFinish = finishOK;
        }
        public string[] StateCodes {
            get { return stateCodes; }
            set { SetProperty(() => StateCodes, ref stateCodes, value); }
        }
        private string[] stateCodes;
        private string state;
        public string State { get => state;
            set {
                SetProperty(() => State, ref state, value);
                // A cleared selection stores an empty code rather than leaving the previous one on
                // the record.
                if (State == null) 
                {
                    Record.M2StateCode = "";
                    return;
                }
                // Keeps only the last two characters of the chosen entry; e.g. an entry ending in
                // ' ZZ' stores 'ZZ' in M2StateCode.
                var stateShort = State.Substring(State.Length - 2);
                Record.M2StateCode = stateShort;
            }
        }
        public string[] CountryCodes
        {
            get { return countryCodes; }
            set { SetProperty(() => CountryCodes, ref countryCodes, value); }
        }
        private string[] countryCodes;
        private string country;
        public string Country { get => country;
            set {
                SetProperty(() => Country, ref country, value);
                if (Country == null)
                {
                    Record.M2CountryCode = "";
                    return;
                }
                // Same rule as State: the last two characters of the entry become M2CountryCode.
                var countryShort = Country.Substring(Country.Length - 2);
                Record.M2CountryCode = countryShort;
            }
        }
    }
}
