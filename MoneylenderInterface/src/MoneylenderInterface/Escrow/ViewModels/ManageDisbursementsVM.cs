/*
 * A view model that lists one loan's escrow disbursements, newest date first, and routes
 * string-keyed commands to add, edit, delete or print the selected one. Add, edit and delete go
 * through the dialog or confirmation, write through the portfolio access object, ask it to
 * recalculate the loan from the earliest affected date, then reload the list. The selection
 * property keeps a derived flag in step, so controls can bind to whether anything is selected.
 */
using Microsoft.Win32;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Evlatia;
using MineDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MoneylenderInterface.Escrow.ViewModels
{
    public class ManageDisbursementsVM : ViewModelBase
    {
        private IPortfolioAccess portfolioAccess;

        private Loan loan;
        private List<EscrowDisbursement> disbursements;
        private EscrowDisbursement selectedDisbursement;
        private bool isDisbursementSelected;

        /// <summary>
        /// Leaves the portfolio access object and loan unset; only the two-argument constructor
        /// fills them and loads the list.
        /// </summary>
        public ManageDisbursementsVM()
        {
        }

        public ManageDisbursementsVM(IPortfolioAccess portfolioAccess, Loan loan)
        {
            this.portfolioAccess = portfolioAccess;
            this.loan = loan;
            DataIsLoaded();
        }

        private void DataIsLoaded()
        {
            // Replaces the whole list through the property rather than editing it in place, so any
            // bound view is handed a fresh collection after every change.
            Disbursements = portfolioAccess.Matches<EscrowDisbursement>((EscrowDisbursement dd) => dd.LoanID == loan.LoanID).OrderByDescending((EscrowDisbursement d) => d.Date).ToList();
        }

        public List<EscrowDisbursement> Disbursements
        {
            get => disbursements;
            set => Set(() => Disbursements, ref disbursements, value);
        }

        public EscrowDisbursement SelectedDisbursement
        {
            get => selectedDisbursement;
            set
            {
                Set(() => SelectedDisbursement, ref selectedDisbursement, value);
                // Recomputed on every assignment, so clearing the selection turns the flag false.
                IsDisbursementSelected = SelectedDisbursement != null;
            }
        }

        public bool IsDisbursementSelected
        {
            get => isDisbursementSelected;
            set => Set(() => IsDisbursementSelected, ref isDisbursementSelected, value);
        }

        private RelayCommand doSomething;
        /// <summary>
        /// Created on first read and cached, so the same command instance is returned afterwards.
        /// </summary>
        public RelayCommand DoSomething
        {
            get
            {
                if (doSomething == null)
                    doSomething = new RelayCommand(ExecDoSomething);

                return doSomething;
            }
        }

        private void ExecDoSomething(object parameter)
        {
            // A non-string parameter makes this cast throw; any string not matched below does
            // nothing.
            string newValue = (string)parameter;
            switch (newValue)
            {
                case "DisbursementNew":
                    {
                        AddDisbursement();
                        break;
                    }

                case "DisbursementEdit":
                    {
                        EditDisbursement();
                        break;
                    }

                case "DisbursementDelete":
                    {
                        DeleteDisbursement();
                        break;
                    }

                case "DisbursementPrint":
                    {
                        PrintDisbursement();
                        break;
                    }
            }
        }

        private void AddDisbursement()
        {
            EscrowDisbursement disbursement = new EscrowDisbursement();
            disbursement.Date = DateTime.Today;
            disbursement.LoanID = loan.LoanID;
            // New entries start dated today as estimated amounts and are written only if the
            // dialog returns true.
            disbursement.State = EscrowDisbursementStates.EstimatedAmount;

            if (Common.ShowDialog(() => new EscrowDisbursementDialog(), disbursement) == true)
            {
                portfolioAccess.Write(disbursement);
                portfolioAccess.calculateLoan(loan.LoanID, disbursement.Date);
                DataIsLoaded();
            }
        }

        private void EditDisbursement()
        {
            if (SelectedDisbursement == null) return;

            // Keeps the original date, because the dialog may move it and recalculation must cover
            // both the old and the new date.
            DateTime date = SelectedDisbursement.Date;
            EscrowDisbursement newDisbursement = new EscrowDisbursement();
            // The dialog edits a copy, so cancelling leaves the selected record unchanged.
            SelectedDisbursement.CopyPropertiesTo(newDisbursement, Array.Empty<string>());
            if (Common.ShowDialog(() => new EscrowDisbursementDialog(), newDisbursement) == true)
            {
                // The first time a recurring disbursement is marked paid, one next occurrence is
                // created; setting CopiedForward on the edited record stops a later edit from
                // creating another.
                if (newDisbursement.State == EscrowDisbursementStates.Paid && newDisbursement.Recurrence != EscrowRecurrence.Once && !newDisbursement.CopiedForward)
                {
                    // insert a new record at the next recurrence date
                    newDisbursement.CopiedForward = true;

                    // Monthly adds one month and Annually one year; AddMonths clamps to month end,
                    // so 31 January becomes 28 or 29 February. Any other non-Once recurrence keeps
                    // the same date.
                    DateTime next = newDisbursement.Date;
                    switch (newDisbursement.Recurrence)
                    {
                        case EscrowRecurrence.Monthly:
                            {
                                next = next.AddMonths(1);
                                break;
                            }

                        case EscrowRecurrence.Annually:
                            {
                                next = next.AddYears(1);
                                break;
                            }
                    }

                    IPortfolioAccess pa = portfolioAccess;
                    // The follow-on record copies payee, amount, account and type, but starts as
                    // an estimate with CopiedForward false, so paying it later carries it forward
                    // again.
                    EscrowDisbursement ed = new EscrowDisbursement();
                    ed.Amount = newDisbursement.Amount;
                    ed.PayableTo = newDisbursement.PayableTo;
                    ed.CopiedForward = false;
                    ed.Date = next;
                    ed.Recurrence = newDisbursement.Recurrence;
                    ed.HappensAnnually = newDisbursement.HappensAnnually;
                    ed.LoanID = loan.LoanID;
                    ed.AccountNumber = newDisbursement.AccountNumber;
                    ed.CheckNumber = newDisbursement.CheckNumber;
                    ed.DisbursementType = newDisbursement.DisbursementType;
                    ed.State = EscrowDisbursementStates.EstimatedAmount;

                    pa.Write(ed);
                }

                portfolioAccess.Write(newDisbursement);
                // Recalculation starts from the value Earliest picks between the original and
                // edited dates.
                portfolioAccess.calculateLoan(loan.LoanID, date.Earliest(newDisbursement.Date));
                DataIsLoaded();
            }
        }

        private void DeleteDisbursement()
        {
            if (SelectedDisbursement == null) return;

            if (Common.Confirm("Delete the escrow account disbursement " + SelectedDisbursement.ToDisplayString(portfolioAccess.PortfolioSettings) + "?", "Confirm Delete"))
            {
                portfolioAccess.Delete(SelectedDisbursement);
                // Recalculation starts at the deleted record's own date, read from the
                // still-selected object after deletion.
                portfolioAccess.calculateLoan(loan.LoanID, SelectedDisbursement.Date);
                DataIsLoaded();
            }
        }

        private void PrintDisbursement()
        {
            if (SelectedDisbursement == null) return;

            // Printing only builds check data for a template dialog; nothing is written or
            // recalculated.
            MoneylenderInterface.Templates.PrintTemplateVM vm = new MoneylenderInterface.Templates.PrintTemplateVM( portfolioAccess, loan, SelectedDisbursement.ToCheckPrintData());
            Common.ShowDialog(() => new Templates.PrintTemplate(), vm);
        }

    }
}
