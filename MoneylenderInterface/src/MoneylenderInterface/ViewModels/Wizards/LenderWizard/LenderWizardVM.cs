/*
 * Drives a lender entry wizard over one Lender record through six steps in a fixed order: company,
 * mailing address, physical address, AutoPay, custom values and, only with tabout on, Metro2.
 * doNext and doBack map the current step to its neighbour with switches, and displayContent builds
 * the page, binds it to this view model and sets Back and Next. Finish is controlled separately:
 * the Company and PayableTo properties write through to Record and enable Finish only while both
 * are non-empty. The Record setter copies both values into those properties, so Finish is correct
 * as soon as a lender is bound.
 */
using MoneylenderEntities3.Records;
using MoneylenderInterface.Controls;
using MoneylenderInterface.Views.Wizards.LenderWizard;
using System;
using System.Linq;
using System.Windows;

namespace MoneylenderInterface.ViewModels.Wizards.LenderWizard
{
    public class LenderWizardVM : LenderWizardBase
    {
        private DoSomethingCmd _doSomething;

        private Lender _lender;
        public Lender Record { 
            get {  
                return _lender; 
            }
            set {
                SetProperty(() => Record, ref _lender, value);
                // Goes through the Company and PayableTo setters, which write the same values back
                // to Record and recompute CanFinish; e.g. a record with a company but no payee
                // starts with Finish off.
                Company = Record.Company;
                PayableTo = Record.PayableTo;
            }
        }
        public DoSomethingCmd DoSomething
        {
            get
            {
                if (_doSomething == null)
                    _doSomething = new DoSomethingCmd(param => this.Copy((string)param));
                return _doSomething;
            }
        }
        private void Copy(object parameter)
        {
            // Only 'copy' triggers the address copy; other strings are ignored.
            if ((string)parameter == "copy")
            {
                CopyAddress();
            }
        }
        /// <summary>
        /// Copies the six mailing fields over the physical ones, then raises a change for Record so
        /// bound pages show the copied values.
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
        /// <summary>
        /// Starts at Custom; because displayContent returns early when asked for the current step,
        /// the first page shown must be a different step, as CompanyContact is in the constructor.
        /// </summary>
        private LenderwizardSteps wizardIndex = LenderwizardSteps.Custom;
        /// <summary>
        /// Starts true here, while the borrower wizard's flag starts false.
        /// </summary>
        private bool _isLender = true;
        public LenderWizardVM() { }
        public LenderWizardVM(Lender lender)
        {
            // Record is set before the first page is shown, so CanFinish already reflects the
            // record.
            this.Record = lender;
            this.displayContent(LenderwizardSteps.CompanyContact);
        }
        public bool IsLender { get => _isLender; set => SetProperty(() => IsLender, ref _isLender, value); }
        private string _payableTo;
        public string PayableTo { get => _payableTo;
            set
            {
                SetProperty(() => PayableTo, ref _payableTo, value);
                Record.PayableTo = PayableTo;
                // Both checks read Record, which was just updated, so clearing either field turns
                // Finish off at once.
                CanFinish = (!string.IsNullOrEmpty(Record.PayableTo) && !string.IsNullOrEmpty(Record.Company));
            }
        }
        private CustomValuesVM _customValuesVM;

        public CustomValuesVM Customs { 
            get => _customValuesVM; 
            set => SetProperty(() => Customs, ref _customValuesVM, value);
        }

        private string _company;
        public string Company { get => _company;
            set
            {
                SetProperty(() => Company, ref _company, value);
                Record.Company = Company;
                CanFinish = (!string.IsNullOrEmpty(Record.PayableTo) && !string.IsNullOrEmpty(Record.Company));
            }
        }


        private void displayContent(LenderwizardSteps index) {
            // Asking for the step already shown changes nothing, including the Back and Next
            // flags.
            if (index == wizardIndex)
                return;
            bool backOK = true;
            bool nextOK = true;
            switch (index) {
                case LenderwizardSteps.CompanyContact:
                    LenderWizard1Company lenderWizard1Company = new LenderWizard1Company();
                    lenderWizard1Company.DataContext = this;
                    CurrentContent = lenderWizard1Company;
                    // The first page cannot go back.
                    backOK = false;
                    break;
                case LenderwizardSteps.MailingAddress:
                    LenderWizard2Mailing lenderWizard2Mailing = new LenderWizard2Mailing();
                    lenderWizard2Mailing.DataContext = this;
                    CurrentContent = lenderWizard2Mailing;

                    break;
                case LenderwizardSteps.PhysicalAddress:
                    LenderWizard3Address lenderWizard3Address = new LenderWizard3Address();
                    lenderWizard3Address.DataContext = this;
                    CurrentContent = lenderWizard3Address;

                    CanNext = true;
                    break;
                case LenderwizardSteps.AutoPay:
                    LenderWizard6AutoPay wiz6AutoPay = new LenderWizard6AutoPay(){ DataContext = this };
                    CurrentContent = wiz6AutoPay;
                    // Next is allowed past AutoPay when the portfolio uses AutoPay, or when tabout
                    // is on.
                    nextOK = Common.currentSettings.EnableAutoPay || Common.currentSettings.isTabout();
                    break;
                case LenderwizardSteps.Custom:
                    LenderWizard4Custom lenderWizard4Custom = new LenderWizard4Custom();
                    lenderWizard4Custom.DataContext = this;
                    CurrentContent = lenderWizard4Custom;
                    // Next from Custom is enabled only with tabout on, matching doNext, which only
                    // then moves on to Metro2.
                    nextOK = Common.currentSettings.isTabout();
                    break;
                case LenderwizardSteps.Metro2:
                    CurrentContent = new LenderWizard5Metro2() { DataContext = this };
                    // Metro2 is the last step, so Next is off.
                    nextOK = false;
                    break;
            }
            // CanFinish is not touched here; it stays as the Company and PayableTo setters left
            // it.
            wizardIndex = index;
            CanBack = backOK;
            CanNext = nextOK;
        }

        public override void doBack()
        {
            // CompanyContact has no case, so Back there does nothing.
            switch (wizardIndex)
            {
                case LenderwizardSteps.Metro2:
                    displayContent(LenderwizardSteps.Custom);
                    break;
                case LenderwizardSteps.Custom:
                    displayContent(LenderwizardSteps.AutoPay);
                    break;
                case LenderwizardSteps.AutoPay:
                    displayContent(LenderwizardSteps.PhysicalAddress);
                    break;
                case LenderwizardSteps.PhysicalAddress:
                    displayContent(LenderwizardSteps.MailingAddress);
                    break;
                case LenderwizardSteps.MailingAddress:
                    displayContent(LenderwizardSteps.CompanyContact);
                    break;
            }

        }
        public override void doFinish()
        {

        }

        public override void doNext()
        {
            switch (wizardIndex)
            {
                case LenderwizardSteps.CompanyContact:
                    displayContent(LenderwizardSteps.MailingAddress);
                    break;
                case LenderwizardSteps.MailingAddress:
                    displayContent(LenderwizardSteps.PhysicalAddress);
                    break;
                case LenderwizardSteps.PhysicalAddress:
                    displayContent(LenderwizardSteps.AutoPay);
                    break;
                case LenderwizardSteps.AutoPay:
                    displayContent(LenderwizardSteps.Custom);
                    break;
                case LenderwizardSteps.Custom:
                    // Without tabout, Next at Custom stays on the current page.
                    if (Common.currentSettings.isTabout())
                        displayContent(LenderwizardSteps.Metro2);
                    break;
            }
           
        }

        /// <summary>
        /// The step order comes from the switches in doNext and doBack, not from these enum values.
        /// </summary>
        private enum LenderwizardSteps { CompanyContact, MailingAddress, PhysicalAddress, AutoPay, Custom, Metro2}
    }
}
