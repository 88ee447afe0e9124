/*
 * View model for a loan's escrow charge settings. It loads them from the portfolio store, tracks
 * the selection, and sends one command's string parameter to add, edit, delete or print. Each add,
 * edit or delete writes or deletes through the store first. It then recalculates the loan from the
 * earliest affected start date and reloads the list, so the charges shown come from the store.
 */
using MoneylenderEntities3.Records;
using MoneylenderInterface.Escrow.Views;
using MineDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MoneylenderInterface.Escrow
{
    public partial class ManageChargesVM : ViewModel
    {
        MoneylenderEntities3.IPortfolioAccess portfolioAccess;
        MoneylenderEntities3.Records.Loan loan;

        List<LoanEscrowSetting> _charges;
        LoanEscrowSetting _selectedCharge;
        List<LoanEscrowSetting> _selectedItems;
        bool _isChargeSelected;
        bool _isOneChargeSelected;

        /// <summary>
        /// Leaves the store and loan null, so the charge list stays empty and the command actions
        /// cannot reach the store.
        /// </summary>
        public ManageChargesVM() { }

        public ManageChargesVM(MoneylenderEntities3.IPortfolioAccess portfolioAccess, MoneylenderEntities3.Records.Loan loan)
        {
            this.portfolioAccess = portfolioAccess;
            this.loan = loan;
            // Loads the charges at once, so the list is filled as soon as the view model exists.
            refreshData();
        }

        void refreshData()
        {
            #region load charges
            // Builds a new list, sorted by ascending start date, and assigns it through Charges
            // rather than changing the old list.
            Charges = this.portfolioAccess.Matches<MoneylenderEntities3.Records.LoanEscrowSetting>(dd => dd.LoanID == this.loan.LoanID).OrderBy(dd => dd.StartDate).ToList();
            #endregion
        }

        #region public properties

        public List<LoanEscrowSetting> Charges
        {
            get { return _charges; }
            set { Set(() => Charges, ref _charges, value); }
        }

        public LoanEscrowSetting SelectedCharge
        {
            get { return _selectedCharge; }
            set
            {
                Set(() => SelectedCharge, ref _selectedCharge, value);
                // Recomputed on every assignment, so it is true exactly when a charge is selected.
                IsChargeSelected = SelectedCharge != null;
            }
        }

        public List<LoanEscrowSetting> SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                Set(() => SelectedItems, ref _selectedItems, value);
                // True only for exactly one item: null or two items give false.
                IsOneChargeSelected = SelectedItems != null && SelectedItems.Count == 1;
            }
        }

        public bool IsChargeSelected
        {
            get { return _isChargeSelected; }
            set { Set(() => IsChargeSelected, ref _isChargeSelected, value); }
        }

        public bool IsOneChargeSelected
        {
            get { return _isOneChargeSelected; }
            set { Set(() => IsOneChargeSelected, ref _isOneChargeSelected, value); }
        }

        RelayCommand _NewCommand;
        public RelayCommand DoSomething
        {
            get
            {
                if (_NewCommand == null)
                {
                    // Created once on first use and shared by every button, which tell actions
                    // apart by the parameter.
                    _NewCommand = new RelayCommand(invokeCommand);
                }

                return _NewCommand;
            }
        }

        void invokeCommand(object parm)
        {
            // A parameter that matches none of the four names does nothing.
            switch ((string)parm)
            {
                case "ChargeNew":
                    addCharge();
                    break;
                case "ChargeEdit":
                    editCharge();
                    break;
                case "ChargeDelete":
                    deleteCharges();
                    break;
                case "ChargePrint":
                    printTheCharges();
                    break;
            }
        }

        #endregion

        void addCharge()
        {
            // create a base object
            MoneylenderEntities3.Records.LoanEscrowSetting baseObject = new MoneylenderEntities3.Records.LoanEscrowSetting();
            // New charges default to a one-year span starting today, for example today to the same
            // day next year.
            baseObject.StartDate = DateTime.Today;
            baseObject.EndDate = DateTime.Today.AddYears(1);
            baseObject.LoanID = loan.Identifier();

            // open the charge dialog
            if (Common.ShowDialog(() => new EscrowChargeDialog(), baseObject) == true)
            {
                // write the charge object
                this.portfolioAccess.Write(baseObject);

                // calculate the loan --- which calculates the charge
                this.portfolioAccess.calculateLoan(loan.Identifier(), baseObject.StartDate);

                // refresh data
                refreshData();
            }
        }

        /// <summary>
        /// The dialog works on a copy, so cancelling leaves SelectedCharge and the list untouched.
        /// </summary>
        void editCharge()
        {
            if (SelectedCharge == null)
                return;

            // the currentStartDate
            DateTime currentStartDate = SelectedCharge.StartDate;

            // create a new charge object
            LoanEscrowSetting newLoanLimit = new LoanEscrowSetting();
            // The original start date was kept above because the recalculation is given both it
            // and the edited start date. Periods the charge moved away from are then covered as
            // well as those it moved into.
            Evlatia.Common.copyobject(SelectedCharge, newLoanLimit);

            // open the dialog
            if (Common.ShowDialog(() => new EscrowChargeDialog(), newLoanLimit) == true)
            {
                // write the charge object
                this.portfolioAccess.Write(newLoanLimit);

                // calculate the loan
                this.portfolioAccess.calculateLoan(loan.Identifier(), Evlatia.Common.EarliestDate(currentStartDate, newLoanLimit.StartDate));

                // refresh data
                refreshData();
            }
        }

        void deleteCharges()
        {
            // Without a current charge nothing is deleted, even if SelectedItems holds entries.
            if (SelectedCharge == null)
                return;

            if (SelectedItems.Count > 1)
            {
                // confirm deletion
                if (Common.QuestionBox("Delete these " + SelectedItems.Count.ToString() + " escrow charge settings?", "Confirm Delete"))
                {
                    // Each selected setting is deleted before one recalculation from their
                    // earliest start. With starts of Feb 1 and May 1, the loan is recalculated
                    // from Feb 1.
                    foreach (var item in SelectedItems)
                    {
                        this.portfolioAccess.Delete(item);
                    }

                    // calculate the loan
                    this.portfolioAccess.calculateLoan(loan.Identifier(), SelectedItems.Min(item => item.StartDate));

                    // refresh data
                    refreshData();
                }
            }
            else
            {
                // confirm deletion
                if (Common.QuestionBox("Delete the escrow charge setting " + SelectedCharge.ToDisplayString(this.portfolioAccess.PortfolioSettings) + "?", "Confirm Delete"))
                {
                    // The deleted object's start date is still read afterwards to pick where
                    // recalculation begins.
                    this.portfolioAccess.Delete(SelectedCharge);

                    // calculate the loan
                    this.portfolioAccess.calculateLoan(loan.Identifier(), SelectedCharge.StartDate);

                    // refresh data
                    refreshData();
                }
            }
        }
    }
}
