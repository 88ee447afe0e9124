/*
 * Summarises one loan's escrow account for display: its balance, the unpaid disbursements as
 * readable lines with their total, and the charge now in effect together with what happens to it
 * next. The constructor stores the portfolio access and the loan, then calls Refresh to load every
 * value. The DoSomething command opens one of three dialogs and calls Refresh again once the
 * dialog closes. After the disbursement or charge dialogs the loan is also recalculated before
 * that refresh; after the calculator dialog it is not.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Escrow.Views;
using MineDex;
using Evlatia.ValueConverters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace MoneylenderInterface.Escrow.ViewModels
{
    public class ManageEscrowAccountVM : NotifyPropertyChangedBase
    {
        private IPortfolioAccess PortfolioAccess;
        private Loan SelectedLoan;
        private List<LoanTransaction> _EscrowTransactions;
        private double _EscrowBalance;
        private List<string> _PendingDisbursements;
        private double _ScheduledDisbursements;
        private double _ChargeAmount;
        private string _ChargeEnding;

        /// <summary>
        /// Leaves PortfolioAccess and SelectedLoan null, so neither Refresh nor the dialog actions
        /// can run on an instance built this way.
        /// </summary>
        public ManageEscrowAccountVM()
        {

        }
        public ManageEscrowAccountVM(IPortfolioAccess PortfolioAccess, Loan SelectedLoan)
        {
            this.PortfolioAccess = PortfolioAccess;
            this.SelectedLoan = SelectedLoan;

            Refresh();
        }

        public List<LoanTransaction> EscrowTransactions
        {
            get => _EscrowTransactions;
            set => SetProperty<List<LoanTransaction>>(() => EscrowTransactions, ref _EscrowTransactions, value);
        }
        /// <summary>
        /// Reloads every displayed value from PortfolioAccess for SelectedLoan. If the loan has no
        /// account with AccountType 2, it returns at once and the earlier values stay as they were.
        /// </summary>
        private void Refresh()
        {
            //Load the escrow account
            var EscrowAccount = PortfolioAccess.FirstOrDefault<LoanAccount>(
                aa => aa.LoanID == SelectedLoan.LoanID &&
                    (int)aa.AccountType == 2);
            if (EscrowAccount == null)
                return;

            //Set the balance
            this.EscrowBalance = EscrowAccount.Balance;

            //Calculate the pending disbursements
            var Disbursements = this.PortfolioAccess.Matches<EscrowDisbursement>(dd => dd.LoanID == SelectedLoan.LoanID &&
                dd.State != EscrowDisbursementStates.Paid).OrderBy(dd => dd.Date)
                .ThenBy(dd => dd.Amount).ToList();

            this.ScheduledDisbursements = Disbursements.Sum(dd => dd.Amount);
            // When nothing is unpaid, the list holds a single explanatory line instead of being
            // empty, and the total above is 0.
            if (Disbursements.Count < 1)
                this.PendingDisbursements = new List<string> { "There are no unpaid disbursements on this loan." };
            else
            {
                var Items = new List<string>();

                // Turns an EscrowDisbursementType value into its description text for the lines
                // below.
                var DisbursementTypeConverter = new EnumDescriptionTypeConverter(typeof(EscrowDisbursementType));
                //Generate descriptions
                foreach (var ss in Disbursements)
                {
                    string Text = Common.FormatMoney(ss.Amount) + " on " + ss.Date.ToShortDateString();
                    // An untyped disbursement falls back to its free-text description and leaves
                    // out the "for" clause when that text is empty. A typed one always uses the
                    // type's description.
                    if (ss.DisbursementType == EscrowDisbursementType.NotSet)
                    {
                        if (!string.IsNullOrEmpty(ss.Description))
                            Text += " for " + ss.Description;
                    }
                    else
                    {
                        Text += " for " + DisbursementTypeConverter.ConvertToString(ss.DisbursementType);
                    }
                    Items.Add(Text);
                }
                this.PendingDisbursements = Items;
            }

            //Get the settings for the escrow account
            var Settings = this.PortfolioAccess.Matches<LoanEscrowSetting>(ss => ss.LoanID == SelectedLoan.LoanID)
                .OrderBy(ss => ss.StartDate).ToList();
            // With the settings sorted by StartDate, the current setting is the latest one
            // starting on or before today and the future setting is the earliest one starting
            // after today. For settings starting 10 days ago and in 20 days, ChargeAmount takes
            // the first amount and ChargeEnding reads "Changes to <second amount> on <its start
            // date>".
            var CurrentSetting = Settings.LastOrDefault(ss => ss.StartDate <= DateTime.Today);
            var FutureSetting = Settings.FirstOrDefault(ss => ss.StartDate > DateTime.Today);

            if (CurrentSetting != null)
            {
                this.ChargeAmount = CurrentSetting.Amount;
                //The current setting is expiring
                if (FutureSetting == null)
                {
                    this.ChargeEnding = "Expires on " + CurrentSetting.EndDate.ToShortDateString();
                }
                else
                {
                    this.ChargeEnding = "Changes to " + Common.FormatMoney(FutureSetting.Amount) + " on " + FutureSetting.StartDate.ToShortDateString();
                }
            }
            else
            {
                // With no setting in effect the charge is 0, and ChargeEnding shows only an
                // upcoming change, or is empty if there is none.
                this.ChargeAmount = 0;
                if (FutureSetting != null)
                    this.ChargeEnding = "Changes to " + Common.FormatMoney(FutureSetting.Amount) + " on " + FutureSetting.StartDate.ToShortDateString();
                else
                    this.ChargeEnding = "";
            }
        }

        public double EscrowBalance
        {
            get => _EscrowBalance;
            set => SetProperty(() => EscrowBalance, ref _EscrowBalance, value);
        }

        public List<string> PendingDisbursements
        {
            get => _PendingDisbursements;
            set => SetProperty<List<string>>(() => PendingDisbursements, ref _PendingDisbursements, value);
        }

        public double ScheduledDisbursements
        {
            get => _ScheduledDisbursements;
            set => SetProperty<double>(() => ScheduledDisbursements, ref _ScheduledDisbursements, value);
        }

        public double ChargeAmount
        {
            get => _ChargeAmount;
            set => SetProperty<double>(() => ChargeAmount, ref _ChargeAmount, value);
        }

        public string ChargeEnding
        {
            get => _ChargeEnding;
            set => SetProperty<string>(() => ChargeEnding, ref _ChargeEnding, value);
        }

        private RelayCommand _DoSomething;
        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public RelayCommand DoSomething => _DoSomething ?? (_DoSomething = new RelayCommand(DoExecute));

        /// <summary>
        /// The command parameter must be a string naming the action. An unknown name does nothing,
        /// and a parameter that is not a string fails the cast.
        /// </summary>
        private void DoExecute(object obj)
        {
            var Type = (string)obj;
            switch (Type)
            {
                case "ManageDisbursements":
                    ManageDisbursements();
                    break;
                case "ManageCharges":
                    ManageCharges();
                    break;
                case "Calculator":
                    ManageChargeCalculator();
                    break;
            }
        }

        private void ManageDisbursements()
        {
            var VM = new ManageDisbursementsVM(PortfolioAccess, SelectedLoan);
            Common.ShowDialog(() => new ManageDisbursementsDialog(), VM);
            // Recalculates the loan starting 100 days back, so that the balance Refresh reads
            // afterwards includes any edits made in the dialog.
            PortfolioAccess.calculateLoan(SelectedLoan.LoanID, DateTime.Today.AddDays(-100));
            Refresh();
        }
        private void ManageCharges()
        {
            var VM = new ManageChargesVM(PortfolioAccess, SelectedLoan);
            Common.ShowDialog(() => new ManageEscrowCharges(), VM);
            PortfolioAccess.calculateLoan(SelectedLoan.LoanID, DateTime.Today.AddDays(-100));
            Refresh();
        }

        /// <summary>
        /// Only refreshes the display. Unlike the other two actions, it does not recalculate the
        /// loan first.
        /// </summary>
        private void ManageChargeCalculator()
        {
            var VM = new EscrowChargeCalculatorVM(PortfolioAccess, SelectedLoan);
            Common.ShowDialog(() => new EscrowChargeCalculator(), VM);
            Refresh();
        }
    }
}
