/*
 * Copies late fee settings from one loan to many in two steps, driven by a single command.
 * "GetFees" reads and holds the settings of the one loan selected in the main window. "SetFees"
 * asks for confirmation and then handles each selected loan: it optionally deletes that loan's
 * existing settings, writes copies of the held settings retargeted to the loan, and recalculates
 * the loan. GetFees must run before SetFees, because SetFees reads the held list. Bindable
 * properties expose the load status and the clear option, and DoneEvent tells the window to close.
 */
using Moneylender2;
using MoneylenderEntities3.Records;
using Evlatia;
using MineDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// ViewModel für BulkCopyLateFees.xaml
    /// </summary>
    public class BulkCopyLateFeesVM : ViewModelBase
    {
        /// <summary>
        /// Main window view model that supplies the data connection and the loan selection; only
        /// the second constructor sets it.
        /// </summary>
        MainWindowVM VM;
        DelegateCommand _DoSomething;
        /// <summary>
        /// Settings captured by the most recent LoadFees call; each load replaces them.
        /// </summary>
        List<LoanLateFeeSetting> _SourceLateFees;

        public BulkCopyLateFeesVM()
        {
        }

        public BulkCopyLateFeesVM(MainWindowVM v)
        {
            VM = v;
        }

        public DelegateCommand DoSomething
        {
            get
            {
                if (_DoSomething == null)
                    _DoSomething = new DelegateCommand(DoSomethingEvent);

               return _DoSomething;
            }
        }

        /// <summary>
        /// The command parameter is cast to string; values other than the two cases do nothing.
        /// </summary>
        void DoSomethingEvent(object xParam)
        {
            string param = (string)xParam;

            switch (param)
            {
                case "GetFees":
                    LoadFees();
                    break;

                case "SetFees":
                    SetFees();
                    break;
            }
        }

        private void LoadFees()
        {
            // Exactly one loan must be selected so that the source of the fees is unambiguous.
            if (!VM.IsOneLoanSelected)
            {
                Common.MessageBoxShow("Please choose exactly one loan in the main window and try again.");
                return;
            }

            var setter = new LoanLateFeeSettingsSetter(VM.data, VM.ListVM.SelectedLoan.LoanID);
            _SourceLateFees = setter.GetLoanLateFeeSettings();
            // For example, 1 setting gives "1 late fee setting", and 3 give "3 late fee settings".
            LoadedFeesMessage = "Ready to copy "+_SourceLateFees.Count.ToString() + " late fee setting" + (_SourceLateFees.Count == 1 ? "" : "s") + " to other loans.";
            FeesLoaded = true;
        }

        private void SetFees()
        {
            // Returns unless the user answers yes; the erase note appears only when ClearExisting
            // is set.
            if (Common.MessageBoxShowYesNo("Copy these late fees to " + VM.ListVM.SelectedLoans.Count.ToString() + " loan" + (VM.ListVM.SelectedLoans.Count == 1 ? "" : "s") + "?" + (ClearExisting ? "  Erase any existing fees." : ""), "Confirm Delete") != true)
                return;

            // If the source loan is also selected, it gets copies of its own settings, written
            // after any deletion.
            foreach (var LoanID in VM.ListVM.SelectedLoans.Select(o => o.LoanID))
            {
                var setter = new LoanLateFeeSettingsSetter(VM.data, LoanID);

                if (ClearExisting)
                {
                    // Existing settings are deleted before the copies are written, so the new
                    // copies are not removed.
                    foreach (var rec in setter.GetLoanLateFeeSettings())
                        ((IDataConnector)VM.data).Delete(rec);
                }

                foreach (var rec in _SourceLateFees)
                {
                    LoanLateFeeSetting rec2 = new LoanLateFeeSetting();
                    Evlatia.Common.CopyFieldsAndProperties(rec, rec2);
                    // The source record's LateFeeID is cleared so the copy does not carry it.
                    rec2.LateFeeID = Guid.Empty;
                    rec2.LoanID = setter.Loan.LoanID;
                    ((IDataConnector)VM.data).Write(rec2);
                }

                // Recalculates each loan after its fee settings change.
                VM.data.calculateLoan(setter.Loan.LoanID);
            }

            Common.MessageBoxShow("Copy complete.");
            // The window listens for this event and closes.
            DoneEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DoneEvent;

        /// <summary>
        /// The prompt is shown until LoadFees replaces it with a count.
        /// </summary>
        private string _LoadedFeesMessage = "-click [Get Late Fees] to load source fees-";
        
        public string LoadedFeesMessage {
            get { return _LoadedFeesMessage; }
            set { SetProperty(() => LoadedFeesMessage, ref _LoadedFeesMessage, value); }
        }

        private bool _ClearExisting;

        public bool ClearExisting {
            get { return _ClearExisting; }
            set { SetProperty(() => ClearExisting, ref _ClearExisting, value); }
        }

        private bool _FeesLoaded;

        /// <summary>
        /// Set to true by LoadFees; nothing in this class resets it.
        /// </summary>
        public bool FeesLoaded {
            get { return _FeesLoaded; }
            set { SetProperty(() => FeesLoaded, ref _FeesLoaded, value); }
        }
    }
}
