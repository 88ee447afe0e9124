/*
 * Part of the loan details panel's view model. It turns string command names from the panel into
 * actions on the current Loan, and builds the payment history and regular payment lists the panel
 * shows. Most edit handlers copy a record, open a modal dialog on the copy, and save the copy
 * through the portfolio's IDataConnector only when the dialog returns true. They then ask the
 * portfolio to recalculate the loan from the earliest date the change touches. The handlers share
 * the Loan, panelPortfolio, ownerWindow and loanRecords members, and most of them expect Loan to
 * be set.
 */
namespace MoneylenderInterface.Controls
{
    using MoneylenderEntities;
    using MoneylenderEntities3;
    using MoneylenderEntities3.Calculator;
    using MoneylenderEntities3.Records;
    using MoneylenderInterface.Escrow.ViewModels;
    using MoneylenderInterface.Escrow.Views;
    using MoneylenderInterface.Interop.AutoPay;
    using MoneylenderInterface.LoanRecords;
    using MoneylenderInterface.ViewModels.Loans;
    using MoneylenderInterface.Views.Loan;
    using Evlatia;
    using Common = MoneylenderInterface.Common;
    using Evlatia.Scheduling;
    using MineDex;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public partial class LoanDetailsPanelVM : BindableViewModelBase
    {
        /// <summary>
        /// Edits the current loan through the loan wizard dialog. The dialog works on a separate
        /// Loan filled by copying public properties, so a cancelled dialog leaves Loan as it was.
        /// On OK the edited values are copied back into Loan, and only then are the loan written,
        /// its custom values saved, the loan recalculated and CanEscrow refreshed.
        /// </summary>
        public void EditLoanDetails() // EditLoan
        {
            if (Loan == null)
                return;

            var newLoan = new Loan();
            Evlatia.Common.CopyPublicProperties(Loan, newLoan);
            var newLoanVM = new NewLoanWizardModel(panelPortfolio, newLoan);

            var result = Common.ShowDialog(() => new MoneylenderInterface.Views.Loan.LoanDialog(), newLoanVM, ownerWindow);

            if (result == true)
            {
                Evlatia.Common.CopyPublicProperties(newLoan, Loan);
                ((IDataConnector)panelPortfolio).Write(Loan);
                newLoanVM.Customs.SaveCustomValues(Loan.GetLoanID());
                panelPortfolio.calculateLoan(Loan.GetLoanID());
                // Escrow stays available only while the calculator still classes the edited loan
                // as amortizing, so a change of loan type can turn it off.
                CanEscrow = CalculatorManager.IsAmortizingLoan(Loan);
            }
        }

        /// <summary>
        /// Opens the escrow account dialog for the current loan. The dialog result is not checked,
        /// and no recalculation is started here.
        /// </summary>
        void OpenEscrowManager() // ManageEscrow
        {
            var evm = new ManageEscrowAccountVM(panelPortfolio, Loan);
            Common.ShowDialog(() => new ManageEscrowAccount(), evm, ownerWindow);
        }

        /// <summary>
        /// Builds the newest-first list of payment history lines. Postings on the AmountDue account
        /// are walked with a cursor held in the merge helper. Before each payment is added, every
        /// posting dated on or before that payment's date is consumed, so late fee and missed due
        /// date lines come before the payment they precede. After that, consecutive missed lines
        /// and consecutive late fee lines are folded into one line each.
        /// </summary>
        void BuildPaymentHistory() // BuildTimeline
        {
            LoanDetailsPanelVM.PaymentHistoryMerge m = new LoanDetailsPanelVM.PaymentHistoryMerge(); // timeline 

            LoanRecordSet tl = new LoanRecordSet(panelPortfolio, Loan); // timeline
            // Only AmountDue postings take part. Each posting's source record type decides whether
            // it becomes a late fee line, a possible missed due date line, or nothing.
            m.TimelinePostings = tl.TransactionsForAccount(AccountType.AmountDue);

            // The cursor only moves forward, so each posting is handled once across the payment
            // loop and the trailing loop below.
            m.PostingIndex = 0;


            List<TransactionLineItem> loanTransactions = new List<TransactionLineItem>();

            bool paymentEffectLate;

            // The inner while consumes postings up to and including this payment's date. A posting
            // dated the same day as the payment therefore lands before the payment in the list.
            foreach (Payment payment in loanRecords.GetLoanPayments())
            {
                while (m.PostingIndex < m.TimelinePostings.Count 
                    && m.TimelinePostings[m.PostingIndex].GetTransactionDate() <= payment.GetPaymentDate())
                {

                    RecordID id = m.TimelinePostings[m.PostingIndex].GetSourceRecordType();
                    switch (id)
                    {
                        case RecordID.LoanLateFeeSetting:
                            var Late = new TransactionLineItem() { Late = true };
                            Late.Description = "Late fee on " + m.TimelinePostings[m.PostingIndex].GetTransactionDate().ToShortDateString();
                            var charge = Late;
                            // Waived is true if any posting anywhere in the timeline matches the
                            // WaivesLateFee predicate, not just this fee's own posting.
                            charge.Waived = m.TimelinePostings.Any(m.WaivesLateFee);
                            if (charge.Waived)
                            {
                                charge.Description += " (waived)";
                            }
                            loanTransactions.Add(charge);
                            break;
                        case RecordID.LoanPaymentSetting:
                            // A positive due posting is marked missed only if the scan below
                            // reaches another LoanPaymentSetting posting, or the end of the list,
                            // before it meets a Loan-sourced posting or a non-positive amount. For
                            // example, with postings [+500 due, +500 due], the first scan stops at
                            // the second due posting and the second reaches the end, so both
                            // become missed lines. With [+500 due, -500 posting], the flag is set
                            // and no missed line is added. A due posting of zero or less never
                            // produces a missed line.
                            paymentEffectLate = false;

                            if (m.TimelinePostings[m.PostingIndex].GetTransactionAmount() > 0.0)
                            {
                                for (int j = m.PostingIndex + 1; j < m.TimelinePostings.Count; j++)
                                {
                                    if (m.TimelinePostings[j].GetSourceRecordType() == RecordID.Loan)
                                    {
                                        paymentEffectLate = true;
                                        break;
                                    }
                                    else if (m.TimelinePostings[j].GetSourceRecordType() == RecordID.LoanPaymentSetting)
                                    {
                                        break;
                                    }
                                    else if (m.TimelinePostings[j].GetTransactionAmount() <= 0.0)
                                    {
                                        paymentEffectLate = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                paymentEffectLate = true;
                            }

                            if (!paymentEffectLate)
                            {
                                loanTransactions.Add(new TransactionLineItem() { Missed = true, Description = "No payments for the " + m.TimelinePostings[m.PostingIndex].GetTransactionDate().ToShortDateString() + " due date" });

                            }
                            break;
                    }

                    // Postings of any other source type add no line but still move the cursor.
                    m.PostingIndex++;
                }

                // The payment's own line is added after the postings that came before it.
                loanTransactions.Add(new TransactionLineItem(payment));
            }

            // Postings left after the last payment are handled the same way, but only those
            // strictly before the loan's calculation date. Postings on or after that date never
            // appear in the history.
            while (m.PostingIndex < m.TimelinePostings.Count 
                && m.TimelinePostings[m.PostingIndex].GetTransactionDate() < Loan.GetCalculationDate())
            {
                RecordID id = m.TimelinePostings[m.PostingIndex].GetSourceRecordType();
                switch (id)
                {
                    case RecordID.LoanLateFeeSetting:
                        var Late = new TransactionLineItem() { Late = true };
                        Late.Description = "Late fee on " + m.TimelinePostings[m.PostingIndex].GetTransactionDate().ToShortDateString();
                        var charge = Late;
                        // This pass tests waivers with IsLateFeeWaiver, whereas the payment loop
                        // above uses WaivesLateFee. Each is applied across the whole timeline.
                        charge.Waived = m.TimelinePostings.Any(m.IsLateFeeWaiver);
                        if (charge.Waived)
                            charge.Description += " (waived)";
                        loanTransactions.Add(charge);
                        break;
                    case RecordID.LoanPaymentSetting:
                        bool effectLate = false;
                        if (m.TimelinePostings[m.PostingIndex].GetTransactionAmount() > 0.0)
                        {
                            for (int j = m.PostingIndex + 1; j < m.TimelinePostings.Count; j++)
                            {
                                if (m.TimelinePostings[j].GetSourceRecordType() == RecordID.Loan)
                                {
                                    effectLate = true;
                                    break;
                                }
                                else if (m.TimelinePostings[j].GetSourceRecordType() == RecordID.LoanPaymentSetting)
                                {
                                    break;
                                }
                                else if (m.TimelinePostings[j].GetTransactionAmount() <= 0.0)
                                {
                                    effectLate = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            effectLate = true;
                        }
                        if (!effectLate)
                        {
                            loanTransactions.Add(new TransactionLineItem() { Missed = true, Description = "No payments for the " + m.TimelinePostings[m.PostingIndex].GetTransactionDate().ToShortDateString() + " due date" });
                        }
                        break;
                }
                m.PostingIndex++;
            }
            // Folds each run of missed lines, and each run of late fee lines, into the run's first
            // line. A line whose Normal is true ends the run. Lines of the other kind inside the
            // run are skipped, not merged. Each merged line adds one to MissCount on the first
            // line and is removed. Removing it with j-- keeps the scan from skipping the next
            // entry.
            for (int i = 0; i < loanTransactions.Count; i++)
            {
                if (loanTransactions[i].Missed)
                {
                    for (int j = i + 1; j < loanTransactions.Count; j++)
                    {
                        if (loanTransactions[j].Normal)
                        {
                            break;
                        }
                        else if (loanTransactions[j].Missed)
                        {
                            loanTransactions[i].MissCount++;
                            loanTransactions.RemoveAt(j--);
                        }
                    }
                }
                if (loanTransactions[i].Late)
                {
                    for (int j = i + 1; j < loanTransactions.Count; j++)
                    {
                        if (loanTransactions[j].Normal)
                        {
                            break;
                        }
                        else if (loanTransactions[j].Late)
                        {
                            loanTransactions[i].MissCount++;
                            loanTransactions.RemoveAt(j--);
                        }
                    }
                }
                // The suffix uses MissCount minus one. For example, a MissCount of 3 gives " and 2
                // more".
                if (loanTransactions[i].Multiples)
                {
                    loanTransactions[i].Description += " and " + (loanTransactions[i].MissCount - 1).ToString() + " more";
                }
            }
            // Reversed so the newest line is first, then assigned to Payments for display.
            loanTransactions.Reverse();
            Payments = loanTransactions;
        }

        /// <summary>
        /// Routes a command name from the panel to its handler. The parameter is cast straight to
        /// string, so a non-string value throws InvalidCastException. A null or unknown name
        /// matches no case and does nothing. "NewPayment" and "PaymentNew" both run the same
        /// handler.
        /// </summary>
        private void ExecutePanelCommand(object parameter)
        {
            string cmd = (string)parameter;

            switch (cmd)
            {
                //############
                //Loan
                //############
                case "EditLoan":
                    EditLoanDetails();
                    break;
                //############
                //Payments
                //############
                case "NewPayment":
                    AddPaymentWithDefaults();
                    break;
                case "ManagePayments":
                    OpenManagePayments();
                    break;
                case "PaymentNew":
                    AddPaymentWithDefaults();
                    break;
                case "PaymentEdit":
                    EditSelectedPayment();
                    break;
                case "PaymentDelete":
                    DeleteSelectedPayments();
                    break;
                case "PaymentSplit":
                    SplitPayment();
                    break;
                case "AutoPay":
                    OpenAutoPay();
                    break;
                //############
                //Adjustments
                //############
                case "AdjustmentNew":
                    addAdjustment();
                    break;
                case "AdjustmentEdit":
                    editAdjustment();
                    break;
                case "AdjustmentDelete":
                    removeAdjustments();
                    break;
                //##################
                //Regular Payments
                //##################
                case "RegularPaymentNew":
                    AddRegularPayment();
                    break;
                case "RegularPaymentEdit":
                    EditRegularPayment();
                    break;
                case "RegularPaymentDelete":
                    removeRegularPayment();
                    break;
                //##########
                //Principals
                //##########
                case "PrincipalNew":
                    addPrincipalDisbursed();
                    break;
                case "PrincipalEdit":
                    editPrincipalDisbursed();
                    break;
                case "PrincipalDelete":
                    removePrincipalDisbursed();
                    break;
                case "PrincipalPrint":
                    printPrincipal();
                    break;
                //##############
                //InterestRates
                //##############
                case "InterestRateNew":
                    addInterestRate();
                    break;
                case "InterestRateEdit":
                    editInterestRate();
                    break;
                case "InterestRateDelete":
                    removeInterestRate();
                    break;
                //##########
                //Late Fees
                //##########
                case "LateFeeNew":
                    addLateFee();
                    break;
                case "LateFeeEdit":
                    editLateFee();
                    break;
                case "LateFeeDelete":
                    removeLateFee();
                    break;
                //#########
                //OtherFees
                //#########
                case "OtherFeeNew":
                    // Passing null means addFee has no date from a returned payment to work from,
                    // unlike the call made by EditSelectedPayment.
                    addFee(null);
                    break;
                case "OtherFeeEdit":
                    editFee();
                    break;
                case "OtherFeeDelete":
                    removeFee();
                    break;
                //############
                //Extensions
                //############
                case "ExtensionNew":
                    AddExtension(null);
                    break;
                case "ExtensionEdit":
                    EditSelectedExtension();
                    break;
                case "ExtensionDelete":
                    DeleteSelectedExtension();
                    break;
                //############
                // Attachments
                //############
                case "AttachmentNew":
                    AddAttachments();
                    break;
                case "AttachmentExport":
                    ExportAttachment();
                    break;
                case "AttachmentDelete":
                    RemoveAttachment();
                    break;
                case "AttachmentFolder":
                    AddDocumentFolder();
                    break;
                case "AttachmentEdit":
                    EditDocumentFolder();
                    break;
                //########
                // Notes
                //########
                case "NotesNew":
                    AddNote();
                    break;
                case "NotesEdit":
                    EditNote();
                    break;
                case "NotesDelete":
                    RemoveNote();
                    break;
                //########################
                //ひ Escrow
                //#######################
                case "ManageEscrow":
                    OpenEscrowManager();
                    break;
                //#####################
                //ひ Metro2
                //#####################
                case "Metro2":
                    setupMetro2();
                    break;
                //#########################################
                //ひ Borrower
                //#########################################
                case "BorrowerNew":
                    AddBorrowerCommandExecute();
                    break;
                case "BorrowerEdit":
                    UpadteBorrowerCommandExecute();
                    break;
                case "BorrowerDelete":
                    DeleteBorrowerCommandExecute();
                    break;
                case "BorrowerPrimary":
                    MakePrimaryBorrowerCommandExecute();
                    break;
                //#########################################
                //ひ Lender
                //#########################################
                case "LenderNew":
                    AddLenderCommandExecute();
                    break;
                case "LenderEdit":
                    UpadteLenderCommandExecute();
                    break;
                case "LenderDelete":
                    DeleteLenderCommandExecute();
                    break;
                case "LenderPrimary":
                    MakePrimaryLenderCommandExecute();
                    break;
                //#########################################
                //ひ  Special
                //#########################################
                case "SpecialNew":
                    AddSpecialCommandExecute();
                    break;
                case "SpecialEdit":
                    ModifySpecialCommandExecute();
                    break;
                case "SpecialDelete":
                    DeleteSpecialCommandExecute();
                    break;
                //#########################################################
                //ひ Expenses
                //#########################################################
                case "TransactionCommand":
                    ActOnSelectedTransaction();
                    break;
                case "ExpenseNew":
                    AddLoanExpense();
                    break;
                case "ExpenseEdit":
                    EditLoanExpense();
                    break;
                case "ExpenseDelete":
                    DeleteLoanExpense();
                    break;
            }
        }

        /// <summary>
        /// Creates a payment for the current loan with the date, amount and type chosen in the
        /// current settings. If a date or amount setting has neither listed value, that field keeps
        /// whatever the new Payment already had. The payment is saved only if the dialog returns
        /// true.
        /// </summary>
        public void AddPaymentWithDefaults() // NewPayment
        {
            if (Loan == null)
                return;

            // Create a new payment
            var newPayment = new Payment();
            newPayment.SetPaymentLoanID(Loan.GetLoanID());

            //Determine the date
            var date = Common.currentSettings.PaymentDefaultDate;
            switch (date)
            {
                case PaymentDefaultDate.DateToday:
                    newPayment.SetPaymentDate(DateTime.Today);
                    break;
                case PaymentDefaultDate.DateDue:
                    newPayment.SetPaymentDate(Loan.GetCurrentDueDate());
                    break;
            }


            //Determine the amount
            var amount = Common.currentSettings.PaymentDefaultAmount;
            switch (amount)
            {
                case PaymentDefaultAmount.AmountZero:
                    newPayment.SetPaymentAmount(0D);
                    break;
                case PaymentDefaultAmount.AmountDue:
                    newPayment.SetPaymentAmount(Loan.GetAmountDue());
                    break;
            }

            newPayment.AssignPaymentType(Common.currentSettings.PaymentDefaultType);

            //Open the window for editing the new payment.
            var vm = new PaymentDialogVM(newPayment, panelPortfolio);
            var result = Common.ShowDialog(() => new PaymentDialog(), vm, ownerWindow);

            if (result == true)
            {
                ((IDataConnector)panelPortfolio).Write(newPayment);
                vm.Customs.SaveCustomValues(newPayment.GetPaymentID());
                // Recalculation starts at the new payment's date, so only entries from that date
                // on are recomputed.
                panelPortfolio.calculateLoan(Loan.GetLoanID(), newPayment.GetPaymentDate());
            }

        }

        /// <summary>
        /// Edits a copy of the selected payment, so cancelling leaves the stored payment unchanged.
        /// The original date is captured before the dialog opens, so a date move in either
        /// direction is covered by the recalculation.
        /// </summary>
        void EditSelectedPayment() // PaymentEdit
        {
            Payment oldPayment = SelectedPayment.Payment;
            if (oldPayment == null)
            {
                return;
            }

            var newPayment = new Payment();
            Evlatia.Common.CopyPublicProperties(oldPayment, newPayment);
            var vm = new PaymentDialogVM(newPayment, panelPortfolio);

            DateTime lowestDate = oldPayment.GetPaymentDate();
            oldPayment.IsPaymentReturned();
            var result = Common.ShowDialog(() => new PaymentDialog(), vm, ownerWindow);

            if (result == true)
            {
                ((IDataConnector)panelPortfolio).Write(newPayment);
                vm.Customs.SaveCustomValues(newPayment.GetPaymentID());

                // For example, if the payment moves from March 10 to February 20, recalculation
                // starts on February 20. If it moves the other way, it still starts on March 10.
                DateTime date = Evlatia.Common.EarlierOf(lowestDate, newPayment.GetPaymentDate());

                bool refreshGrid = false;
                //If changed was made from unlocked to locked, recalculates
                if (!oldPayment.IsPaymentReturned() && newPayment.IsPaymentReturned())
                {
                    // addFee is called only when the payment changes from not returned to
                    // returned. When it returns true, the recalculation below is skipped.
                    refreshGrid = addFee(date);
                }

                if (!refreshGrid)
                {
                    panelPortfolio.calculateLoan(Loan.GetLoanID(), date);
                }
            }
        }

        /// <summary>
        /// Deletes the multi-selection when it holds more than one payment, otherwise the single
        /// selected payment. Each path asks for confirmation first. Recalculation starts at the
        /// earliest deleted date.
        /// </summary>
        void DeleteSelectedPayments() //PaymentDelete
        {
            List<Payment> list = SelectedPayments;
            Payment payment = SelectedPayment.Payment;
            if (payment == null)
                return;

            // The earliest date starts at today and only moves earlier. If every deleted payment
            // is dated in the future, recalculation therefore starts today.
            DateTime deleteLowestDate = DateTime.Today;

            if (list != null && list.Count > 1)
            {
                if (!Common.AskToConfirm("Are you sure you want to permanently delete these " + list.Count.ToString() + " payments?", "Confirm Delete"))
                    return;

                foreach (Payment pay in list)
                {
                    if (pay.GetPaymentDate() < deleteLowestDate)
                        deleteLowestDate = pay.GetPaymentDate();

                    ((IDataConnector)panelPortfolio).Delete(pay);
                } // foreach
            } // if
            else
            {
                // The payment itself is joined into the confirmation text, so the message shows
                // whatever its string form gives.
                if (!Common.AskToConfirm("Are you sure you want to permanently delete the payment " + payment + "?", "Confirm Delete"))
                    return;

                deleteLowestDate = payment.GetPaymentDate();
                ((IDataConnector)panelPortfolio).Delete(payment);
            } // else

            panelPortfolio.calculateLoan(Loan.GetLoanID(), deleteLowestDate);
        } // PaymentDelete

        /// <summary>
        /// Opens the manage payments dialog. Whatever the result, it then reloads the loan from
        /// storage and raises the property change so bindings show values changed inside the
        /// dialog.
        /// </summary>
        void OpenManagePayments() // ManagePayments
        {
            var vm = new ManagePaymentsVM(panelPortfolio, Loan);
            var result = Common.ShowDialog(() => new ManagePaymentsDialog(), vm, ownerWindow);

            Loan = ((IDataConnector)panelPortfolio).Read<Loan>(Loan.GetLoanID());
            NotifyProperty(() => Loan);
        }


        /// <summary>
        /// Does nothing unless the portfolio has AutoPay enabled. The dialog needs both a servicing
        /// borrower and a servicing lender, and it tells the user which one is missing.
        /// </summary>
        void OpenAutoPay() // AutoPay
        {
            if (panelPortfolio.PortfolioSettings.EnableAutoPay)
            {
                var borrowers = new LoanRecordSet(panelPortfolio, Loan);

                if (borrowers.GetServicingBorrower() == null)
                {
                    Common.ShowInfoMessage("This loan is missing a primary borrower.  Please mark a primary borrower on the Settings tab using the Star button and try again.");
                    return;
                }
                if (borrowers.GetServicingLender() == null)
                {
                    Common.ShowInfoMessage("This loan is missing a primary lender.  Please mark a primary lender on the Settings tab using the Star button and try again.");
                    return;
                }

                var vm = new AutoPayWindowVM(borrowers, ownerWindow);
                var result = Common.ShowDialog(() => new AutoPayWindow(), vm, ownerWindow);
                // SaveReturnFee runs after the dialog closes, whatever the dialog returned.
                vm.SaveReturnFee();
            }
        }

        /// <summary>
        /// Saves each payment the split dialog produced, then recalculates from the earliest of
        /// their dates. The count check ensures Min has at least one element.
        /// </summary>
        void SplitPayment() // PaymentSplit
        {
            var vm = new SplitPaymentsVM(panelPortfolio, Loan);
            var result = Common.ShowDialog(() => new SplitPayments(), vm, ownerWindow);

            if (result == true)
            {
                if (vm.Payments != null && vm.Payments.Count > 0)
                {
                    foreach (Payment pay in vm.Payments)
                        ((IDataConnector)panelPortfolio).Write(pay);

                    panelPortfolio.calculateLoan(Loan.GetLoanID(), vm.Payments.Min(x => x.GetPaymentDate()));
                }
            }
        }

        /// <summary>
        /// Rebuilds the regular payment list from scratch. Clearing first keeps repeated calls from
        /// adding the same settings twice.
        /// </summary>
        void BuildRegularPayments() //BuildRegularPayment
        {
            RegularPaymentSettings.Clear();
            (loanRecords.getRegularPaymentMods()).ToList().ForEach(AddPeriodPaymentSetting);
        }

        /// <summary>
        /// Starts a recurring payment setting at the loan's current amount due, first occurring
        /// today with no end. It is saved and the loan recalculated from its first instance only
        /// when the dialog returns true.
        /// </summary>
        public void AddRegularPayment() // RegularPaymentNew
        {
            if (Loan == null)
                return;

            var setting = new LoanPaymentSetting();
            setting.SetPaymentSettingLoanID(Loan.GetLoanID());
            setting.SetPaymentSettingAmount(Loan.GetAmountDue());
            setting.FirstInstance = DateTime.Today;
            setting.NoEnd = ScheduleEndTypes.NoEnd;

            var vm = new RegularPaymentVM(panelPortfolio, setting);
            var result = Common.ShowDialog(() => new RegularPaymentDialog(), vm, ownerWindow);

            if (result == true)
            {
                ((IDataConnector)panelPortfolio).Write(setting);
                panelPortfolio.calculateLoan(this.Loan.GetLoanID(), setting.FirstInstance);
            }
        }

        /// <summary>
        /// Edits a copy of the selected regular payment setting. The original first date is kept,
        /// so recalculation starts at the earlier of the old and new first instance.
        /// </summary>
        void EditRegularPayment() // RegularPaymentEdit
        {

            if (SelectedRegularPayment == null)
                return;

            DateTime date = SelectedRegularPayment.FirstInstance;


            var setting = new LoanPaymentSetting();
            Evlatia.Common.CopyPublicProperties(SelectedRegularPayment, setting);
            // The copy's end type is reset to NoEnd before the dialog opens, whatever end type the
            // stored setting had.
            setting.NoEnd = ScheduleEndTypes.NoEnd;
            var vm = new RegularPaymentVM(panelPortfolio, setting);
            var result = Common.ShowDialog(() => new RegularPaymentDialog(), vm, ownerWindow);

            if (result == true)
            {
                ((IDataConnector)panelPortfolio).Write(setting);
                panelPortfolio.calculateLoan(this.Loan.GetLoanID(), Evlatia.Common.EarlierOf(setting.FirstInstance, date));
            }
        }
    }
}
