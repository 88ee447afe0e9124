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

    public partial class LoanDetailsPanelVM : RCWBLRXZCLWXTDPWVFJL
    {
        /// <summary>
        /// Returns without doing anything when no loan is loaded, so the dialog never opens on an
        /// empty panel.
        /// </summary>
        public void RLBXBHXKKXTHZCBFWXXL() // EditLoan
        {
            if (Loan == null)
                return;

            // The dialog edits a copy, so cancelling leaves the bound Loan untouched. The copy is
            // written back into Loan only after the dialog returns true.
            var newLoan = new Loan();
            Evlatia.Common.BTMKFLVFKMJPJJCJXJHG(Loan, newLoan);
            var newLoanVM = new QTVNQGCZHJCZLDNNFDDM(XQWPJMRFJSXKSBHTDVZL, newLoan);

            var result = Common.ShowDialog(() => new MoneylenderInterface.Views.Loan.LoanDialog(), newLoanVM, LQTLVZJLDNRCBHSHNRND);

            if (result == true)
            {
                // The edits are copied back into the existing Loan instance rather than replacing
                // it, so anything still holding that reference sees the new values.
                Evlatia.Common.BTMKFLVFKMJPJJCJXJHG(newLoan, Loan);
                ((IDataConnector)XQWPJMRFJSXKSBHTDVZL).Write(Loan);
                // Custom values are saved against the loan's key after the loan itself is written.
                // The recalculation then runs on the stored data.
                newLoanVM.Customs.XVBSHCKNSFPLTNXCSDKQ(Loan.ZSJRRGXQXBTZLCJDMPXM());
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.ZSJRRGXQXBTZLCJDMPXM());
                // Escrow availability is re-evaluated after the edit, because the edited loan may
                // now qualify or stop qualifying.
                CanEscrow = CalculatorManager.KSRSWPRVJMMWBSSPGMZJ(Loan);
            }
        }

        void KZKBFMJSRMHQGWDBMRQJ() // ManageEscrow
        {
            var evm = new ManageEscrowAccountVM(XQWPJMRFJSXKSBHTDVZL, Loan);
            Common.ShowDialog(() => new ManageEscrowAccount(), evm, LQTLVZJLDNRCBHSHNRND);
        }

        /// <summary>
        /// Builds the payment history. Principal timeline events are merged with the payments in
        /// date order, runs of missed due dates and late fees are collapsed, and the result is set
        /// on Payments newest first.
        /// </summary>
        void NDLJSNFSRZZXNCPRCBSN() // BuildTimeline
        {
            LoanDetailsPanelVM.NKCFSNLDBCJQTVSGGGHJ m = new LoanDetailsPanelVM.NKCFSNLDBCJQTVSGGGHJ(); // timeline 

            CSGCSRDQRHLLDKVJZVQZ tl = new CSGCSRDQRHLLDKVJZVQZ(XQWPJMRFJSXKSBHTDVZL, Loan); // timeline
            // The merge below walks this list once through the shared index. It relies on the
            // timeline and the payments both coming in ascending date order.
            m.PKNBZPVZLGKVWVZVGTXD = tl.HSPWCTMMTQFVJTSSRFTH(AccountType.AmountDue);

            m.TCQPLDKJVMGFRPTZFFJS = 0;


            List<GHLRNBNTXVPNLWKZRHSX> loanTransactions = new List<GHLRNBNTXVPNLWKZRHSX>();

            bool paymentEffectLate;

            foreach (Payment payment in KXVPSJTQFZDSRVMJWLTJ.CRJKFKHWWCSDZPHHVBBV())
            {
                // Timeline entries dated on or before this payment are emitted first. An event on
                // the same day as a payment is therefore listed ahead of it in the oldest-first
                // list.
                while (m.TCQPLDKJVMGFRPTZFFJS < m.PKNBZPVZLGKVWVZVGTXD.Count 
                    && m.PKNBZPVZLGKVWVZVGTXD[m.TCQPLDKJVMGFRPTZFFJS].MTLKSHPGQFKQLFGZDKFK() <= payment.DNVVPFRHJPHHVKTKBKZH())
                {

                    RecordID id = m.PKNBZPVZLGKVWVZVGTXD[m.TCQPLDKJVMGFRPTZFFJS].CSQZKGPNQPZGBRFMVNLQ();
                    switch (id)
                    {
                        case RecordID.LoanLateFeeSetting:
                            var Late = new GHLRNBNTXVPNLWKZRHSX() { Late = true };
                            Late.Description = "Late fee on " + m.PKNBZPVZLGKVWVZVGTXD[m.TCQPLDKJVMGFRPTZFFJS].MTLKSHPGQFKQLFGZDKFK().ToShortDateString();
                            var charge = Late;
                            // A late fee is flagged as waived when any timeline entry matches the
                            // model's waiver predicate.
                            charge.Waived = m.PKNBZPVZLGKVWVZVGTXD.Any(m.RCJMNZTWDWLLLZCFQMNB);
                            if (charge.Waived)
                            {
                                charge.Description += " (waived)";
                            }
                            loanTransactions.Add(charge);
                            break;
                        case RecordID.LoanPaymentSetting:
                            // "paymentEffectLate" set to true here means the due date is not
                            // reported as missed. Only a false value adds a "No payments" row.
                            paymentEffectLate = false;

                            // A non-positive value on the due-date entry counts as nothing owed,
                            // so no missed row is added.
                            if (m.PKNBZPVZLGKVWVZVGTXD[m.TCQPLDKJVMGFRPTZFFJS].CPXRXDQXRXNFWMKNHZPT() > 0.0)
                            {
                                // Scans forward to the next deciding entry. A Payoff, or an entry
                                // with a non-positive value, means the due date was covered.
                                // Reaching another Principal entry first, or the end of the list,
                                // leaves it reported as missed.
                                for (int j = m.TCQPLDKJVMGFRPTZFFJS + 1; j < m.PKNBZPVZLGKVWVZVGTXD.Count; j++)
                                {
                                    if (m.PKNBZPVZLGKVWVZVGTXD[j].CSQZKGPNQPZGBRFMVNLQ() == RecordID.Loan)
                                    {
                                        paymentEffectLate = true;
                                        break;
                                    }
                                    else if (m.PKNBZPVZLGKVWVZVGTXD[j].CSQZKGPNQPZGBRFMVNLQ() == RecordID.LoanPaymentSetting)
                                    {
                                        break;
                                    }
                                    else if (m.PKNBZPVZLGKVWVZVGTXD[j].CPXRXDQXRXNFWMKNHZPT() <= 0.0)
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
                                loanTransactions.Add(new GHLRNBNTXVPNLWKZRHSX() { Missed = true, Description = "No payments for the " + m.PKNBZPVZLGKVWVZVGTXD[m.TCQPLDKJVMGFRPTZFFJS].MTLKSHPGQFKQLFGZDKFK().ToShortDateString() + " due date" });

                            }
                            break;
                    }

                    // The index always advances, including for record types the switch ignores, so
                    // every timeline entry is consumed exactly once.
                    m.TCQPLDKJVMGFRPTZFFJS++;
                }

                // The payment row is added after the timeline events that precede or share its
                // date.
                loanTransactions.Add(new GHLRNBNTXVPNLWKZRHSX(payment));
            }

            // Timeline events after the last payment are still emitted, but only those strictly
            // before the loan's cut-off date. This lets trailing missed due dates and late fees
            // show up.
            while (m.TCQPLDKJVMGFRPTZFFJS < m.PKNBZPVZLGKVWVZVGTXD.Count 
                && m.PKNBZPVZLGKVWVZVGTXD[m.TCQPLDKJVMGFRPTZFFJS].MTLKSHPGQFKQLFGZDKFK() < Loan.ZSQHWHTCFCNXLXCFTRSW())
            {
                // This applies the same missed and late-fee rules as the loop above, for events
                // with no later payment.
                RecordID id = m.PKNBZPVZLGKVWVZVGTXD[m.TCQPLDKJVMGFRPTZFFJS].CSQZKGPNQPZGBRFMVNLQ();
                switch (id)
                {
                    case RecordID.LoanLateFeeSetting:
                        var Late = new GHLRNBNTXVPNLWKZRHSX() { Late = true };
                        Late.Description = "Late fee on " + m.PKNBZPVZLGKVWVZVGTXD[m.TCQPLDKJVMGFRPTZFFJS].MTLKSHPGQFKQLFGZDKFK().ToShortDateString();
                        var charge = Late;
                        charge.Waived = m.PKNBZPVZLGKVWVZVGTXD.Any(m.GGDTTTVPKKRGLHSSLMSD);
                        if (charge.Waived)
                            charge.Description += " (waived)";
                        loanTransactions.Add(charge);
                        break;
                    case RecordID.LoanPaymentSetting:
                        bool effectLate = false;
                        if (m.PKNBZPVZLGKVWVZVGTXD[m.TCQPLDKJVMGFRPTZFFJS].CPXRXDQXRXNFWMKNHZPT() > 0.0)
                        {
                            for (int j = m.TCQPLDKJVMGFRPTZFFJS + 1; j < m.PKNBZPVZLGKVWVZVGTXD.Count; j++)
                            {
                                if (m.PKNBZPVZLGKVWVZVGTXD[j].CSQZKGPNQPZGBRFMVNLQ() == RecordID.Loan)
                                {
                                    effectLate = true;
                                    break;
                                }
                                else if (m.PKNBZPVZLGKVWVZVGTXD[j].CSQZKGPNQPZGBRFMVNLQ() == RecordID.LoanPaymentSetting)
                                {
                                    break;
                                }
                                else if (m.PKNBZPVZLGKVWVZVGTXD[j].CPXRXDQXRXNFWMKNHZPT() <= 0.0)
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
                            loanTransactions.Add(new GHLRNBNTXVPNLWKZRHSX() { Missed = true, Description = "No payments for the " + m.PKNBZPVZLGKVWVZVGTXD[m.TCQPLDKJVMGFRPTZFFJS].MTLKSHPGQFKQLFGZDKFK().ToShortDateString() + " due date" });
                        }
                        break;
                }
                m.TCQPLDKJVMGFRPTZFFJS++;
            }
            // Collapses each run of missed rows, and each run of late-fee rows, into the first row
            // of the run. A run ends at the next normal row. The merged rows are counted in
            // MissCount.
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
                            // Decrementing j after RemoveAt keeps the scan on the element that
                            // moved into the removed slot.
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
                // For example, a row whose MissCount is 3 gets " and 2 more" appended to its
                // description.
                if (loanTransactions[i].Multiples)
                {
                    loanTransactions[i].Description += " and " + (loanTransactions[i].MissCount - 1).ToString() + " more";
                }
            }
            // The list is built oldest first for the merge and reversed here so the panel shows
            // the newest entries first.
            loanTransactions.Reverse();
            Payments = loanTransactions;
        }

        /// <summary>
        /// Routes panel commands by name. The parameter must be a string, otherwise the cast
        /// throws. Unknown names are silently ignored.
        /// </summary>
        private void SLNNXWTRMBQDLWJDBSTT(object parameter)
        {
            string cmd = (string)parameter;

            switch (cmd)
            {
                //############
                //Loan
                //############
                case "EditLoan":
                    RLBXBHXKKXTHZCBFWXXL();
                    break;
                //############
                //Payments
                //############
                case "NewPayment":
                    // "NewPayment" and "PaymentNew" both open the same new-payment dialog.
                    XGSWRDCDXZRGHPWGPBJR();
                    break;
                case "ManagePayments":
                    BXVNBGHGFPVBKTFHTJKS();
                    break;
                case "PaymentNew":
                    XGSWRDCDXZRGHPWGPBJR();
                    break;
                case "PaymentEdit":
                    JPBRNKDDHLZMZCKJLPRP();
                    break;
                case "PaymentDelete":
                    MCTSJTQXFKDBRBGKGCKH();
                    break;
                case "PaymentSplit":
                    NKSPPDRXWZQXSQNVXWGC();
                    break;
                case "AutoPay":
                    TFZXJXTXVBCJFLPPGHRC();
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
                    HWBWLFQPWSQKCQRFZPCD();
                    break;
                case "RegularPaymentEdit":
                    JSSGZDHLLDKNNBTPHNTJ();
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
                    KZKBFMJSRMHQGWDBMRQJ();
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
        /// Pre-fills a new payment from the user's default settings. It writes and recalculates
        /// only when the dialog is confirmed.
        /// </summary>
        public void XGSWRDCDXZRGHPWGPBJR() // NewPayment
        {
            if (Loan == null)
                return;

            // Create a new payment
            var newPayment = new Payment();
            newPayment.QLVGXPNHDNFBKNVTLQPR(Loan.ZSJRRGXQXBTZLCJDMPXM());

            //Determine the date
            var date = Common.currentSettings.PaymentDefaultDate;
            // Any default-date setting other than the two handled here leaves the payment's own
            // initial date in place.
            switch (date)
            {
                case PaymentDefaultDate.DateToday:
                    newPayment.XPCLLDLXJRGZRFPCLNXB(DateTime.Today);
                    break;
                case PaymentDefaultDate.DateDue:
                    newPayment.XPCLLDLXJRGZRFPCLNXB(Loan.JDJVPBSPQFKWXKJLJXWP());
                    break;
            }


            //Determine the amount
            var amount = Common.currentSettings.PaymentDefaultAmount;
            // Any default-amount setting other than the two handled here leaves the payment's own
            // initial amount in place.
            switch (amount)
            {
                case PaymentDefaultAmount.AmountZero:
                    newPayment.RCZMXQLTRNRKDKQKPBBW(0D);
                    break;
                case PaymentDefaultAmount.AmountDue:
                    newPayment.RCZMXQLTRNRKDKQKPBBW(Loan.DMLVGFVLXMWFFWSCNWKR());
                    break;
            }

            newPayment.WJGGDVXXMCZKDQSFSMSG(Common.currentSettings.PaymentDefaultType);

            //Open the window for editing the new payment.
            var vm = new PaymentDialogVM(newPayment, XQWPJMRFJSXKSBHTDVZL);
            var result = Common.ShowDialog(() => new PaymentDialog(), vm, LQTLVZJLDNRCBHSHNRND);

            if (result == true)
            {
                ((IDataConnector)XQWPJMRFJSXKSBHTDVZL).Write(newPayment);
                vm.Customs.XVBSHCKNSFPLTNXCSDKQ(newPayment.KLZRRSNHNZHRNXLVGCNP());
                // Recalculation starts at the new payment's date, so earlier results are left as
                // they are.
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.ZSJRRGXQXBTZLCJDMPXM(), newPayment.DNVVPFRHJPHHVKTKBKZH());
            }

        }

        void JPBRNKDDHLZMZCKJLPRP() // PaymentEdit
        {
            // Edits a copy of the selected payment, so a cancelled dialog changes nothing.
            Payment oldPayment = SelectedPayment.Payment;
            if (oldPayment == null)
            {
                return;
            }

            var newPayment = new Payment();
            Evlatia.Common.BTMKFLVFKMJPJJCJXJHG(oldPayment, newPayment);
            var vm = new PaymentDialogVM(newPayment, XQWPJMRFJSXKSBHTDVZL);

            // The original date is captured before the dialog, so the recalculation can take both
            // the old and the new payment date into account.
            DateTime lowestDate = oldPayment.DNVVPFRHJPHHVKTKBKZH();
            oldPayment.VMJBJJCHPCJWFRKKVXDC();
            var result = Common.ShowDialog(() => new PaymentDialog(), vm, LQTLVZJLDNRCBHSHNRND);

            if (result == true)
            {
                ((IDataConnector)XQWPJMRFJSXKSBHTDVZL).Write(newPayment);
                vm.Customs.XVBSHCKNSFPLTNXCSDKQ(newPayment.KLZRRSNHNZHRNXLVGCNP());

                DateTime date = Evlatia.Common.VBZTVVXNHHMWXJCLDKKD(lowestDate, newPayment.DNVVPFRHJPHHVKTKBKZH());

                bool refreshGrid = false;
                //If changed was made from unlocked to locked, recalculates
                if (!oldPayment.VMJBJJCHPCJWFRKKVXDC() && newPayment.VMJBJJCHPCJWFRKKVXDC())
                {
                    refreshGrid = addFee(date);
                }

                // The normal recalculation runs unless the call above reported that it already
                // refreshed.
                if (!refreshGrid)
                {
                    XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.ZSJRRGXQXBTZLCJDMPXM(), date);
                }
            }
        }

        void MCTSJTQXFKDBRBGKGCKH() //PaymentDelete
        {
            List<Payment> list = SelectedPayments;
            Payment payment = SelectedPayment.Payment;
            if (payment == null)
                return;

            // Starts at today, so with several payments selected the recalculation begins at the
            // earliest of today and their dates.
            DateTime deleteLowestDate = DateTime.Today;

            // The bulk branch needs more than one selected payment. Otherwise only SelectedPayment
            // is deleted, whatever the list holds.
            if (list != null && list.Count > 1)
            {
                if (!Common.NPFBJDDVZVDXKXKMBTSG("Are you sure you want to permanently delete these " + list.Count.ToString() + " payments?", "Confirm Delete"))
                    return;

                foreach (Payment pay in list)
                {
                    if (pay.DNVVPFRHJPHHVKTKBKZH() < deleteLowestDate)
                        deleteLowestDate = pay.DNVVPFRHJPHHVKTKBKZH();

                    ((IDataConnector)XQWPJMRFJSXKSBHTDVZL).Delete(pay);
                } // foreach
            } // if
            else
            {
                if (!Common.NPFBJDDVZVDXKXKMBTSG("Are you sure you want to permanently delete the payment " + payment + "?", "Confirm Delete"))
                    return;

                deleteLowestDate = payment.DNVVPFRHJPHHVKTKBKZH();
                ((IDataConnector)XQWPJMRFJSXKSBHTDVZL).Delete(payment);
            } // else

            // Recalculates from the earliest affected date after all deletions are done.
            XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.ZSJRRGXQXBTZLCJDMPXM(), deleteLowestDate);
        } // PaymentDelete

        void BXVNBGHGFPVBKTFHTJKS() // ManagePayments
        {
            var vm = new ManagePaymentsVM(XQWPJMRFJSXKSBHTDVZL, Loan);
            var result = Common.ShowDialog(() => new ManagePaymentsDialog(), vm, LQTLVZJLDNRCBHSHNRND);

            // The loan is reloaded whatever the dialog result, because the dialog may already have
            // saved changes. Setting Loan and raising the change notification refreshes the panel.
            Loan = ((IDataConnector)XQWPJMRFJSXKSBHTDVZL).Read<Loan>(Loan.ZSJRRGXQXBTZLCJDMPXM());
            BVFRMFVBFKBPQHKQXVSS(() => Loan);
        }


        void TFZXJXTXVBCJFLPPGHRC() // AutoPay
        {
            // AutoPay is offered only when the portfolio setting allows it.
            if (XQWPJMRFJSXKSBHTDVZL.PortfolioSettings.EnableAutoPay)
            {
                var borrowers = new CSGCSRDQRHLLDKVJZVQZ(XQWPJMRFJSXKSBHTDVZL, Loan);

                // A primary borrower and a primary lender are both required before the AutoPay
                // window opens. The user is told which one is missing.
                if (borrowers.DBWTHRKPZDMVGLLPWNPN() == null)
                {
                    Common.ZDFBDPHZCLFBVPQQXRGB("This loan is missing a primary borrower.  Please mark a primary borrower on the Settings tab using the Star button and try again.");
                    return;
                }
                if (borrowers.XLSSFCTFHTXXBHZBZXBV() == null)
                {
                    Common.ZDFBDPHZCLFBVPQQXRGB("This loan is missing a primary lender.  Please mark a primary lender on the Settings tab using the Star button and try again.");
                    return;
                }

                var vm = new AutoPayWindowVM(borrowers, LQTLVZJLDNRCBHSHNRND);
                var result = Common.ShowDialog(() => new AutoPayWindow(), vm, LQTLVZJLDNRCBHSHNRND);
                // This runs after the window closes, whatever the dialog result.
                vm.SaveReturnFee();
            }
        }

        void NKSPPDRXWZQXSQNVXWGC() // PaymentSplit
        {
            var vm = new SplitPaymentsVM(XQWPJMRFJSXKSBHTDVZL, Loan);
            var result = Common.ShowDialog(() => new SplitPayments(), vm, LQTLVZJLDNRCBHSHNRND);

            if (result == true)
            {
                // The non-empty check also guards the Min call below, which throws on an empty
                // sequence.
                if (vm.Payments != null && vm.Payments.Count > 0)
                {
                    foreach (Payment pay in vm.Payments)
                        ((IDataConnector)XQWPJMRFJSXKSBHTDVZL).Write(pay);

                    // Recalculation starts at the earliest date among the split payments.
                    XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.ZSJRRGXQXBTZLCJDMPXM(), vm.Payments.Min(x => x.DNVVPFRHJPHHVKTKBKZH()));
                }
            }
        }

        void LJKFNMVZFQBMQHFKLKKF() //BuildRegularPayment
        {
            // The list is cleared first so that rebuilding it does not duplicate entries.
            RegularPaymentSettings.Clear();
            (KXVPSJTQFZDSRVMJWLTJ.RKJZCBRWMMBWJQGMKNTS()).ToList().ForEach(AddPeriodPaymentSetting);
        }

        public void HWBWLFQPWSQKCQRFZPCD() // RegularPaymentNew
        {
            if (Loan == null)
                return;

            // A new schedule defaults to the loan's amortized amount and starts today. The
            // recalculation below starts from its first instance.
            var setting = new LoanPaymentSetting();
            setting.RSJKNSNFTTFKZXVWGWSZ(Loan.ZSJRRGXQXBTZLCJDMPXM());
            setting.HKVFZKHVRLPQSXDXJLVC(Loan.DMLVGFVLXMWFFWSCNWKR());
            setting.FirstInstance = DateTime.Today;
            setting.NoEnd = ScheduleEndTypes.NoEnd;

            var vm = new RegularPaymentVM(XQWPJMRFJSXKSBHTDVZL, setting);
            var result = Common.ShowDialog(() => new RegularPaymentDialog(), vm, LQTLVZJLDNRCBHSHNRND);

            if (result == true)
            {
                ((IDataConnector)XQWPJMRFJSXKSBHTDVZL).Write(setting);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(this.Loan.ZSJRRGXQXBTZLCJDMPXM(), setting.FirstInstance);
            }
        }

        void JSSGZDHLLDKNNBTPHNTJ() // RegularPaymentEdit
        {

            if (SelectedRegularPayment == null)
                return;

            // The old first date is captured before editing. The recalculation receives both the
            // old and the new first dates, so moving the start date either way is covered.
            DateTime date = SelectedRegularPayment.FirstInstance;


            var setting = new LoanPaymentSetting();
            // The dialog edits a copy of the selected schedule, so cancelling leaves it unchanged.
            Evlatia.Common.BTMKFLVFKMJPJJCJXJHG(SelectedRegularPayment, setting);
            setting.NoEnd = ScheduleEndTypes.NoEnd;
            var vm = new RegularPaymentVM(XQWPJMRFJSXKSBHTDVZL, setting);
            var result = Common.ShowDialog(() => new RegularPaymentDialog(), vm, LQTLVZJLDNRCBHSHNRND);

            if (result == true)
            {
                ((IDataConnector)XQWPJMRFJSXKSBHTDVZL).Write(setting);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(this.Loan.ZSJRRGXQXBTZLCJDMPXM(), Evlatia.Common.VBZTVVXNHHMWXJCLDKKD(setting.FirstInstance, date));
            }
        }
    }
}
