using System;
using System.Linq;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.LoanRecords;
using MoneylenderInterface.PayoffClosing;
using MoneylenderInterface.Templates;

namespace MoneylenderInterface
{
    /// <summary>
    /// The Loan menu's payoff calculator, refinance calculator, loan deletion, reinstatement (Mark
    /// Current) and defer-and-extend (Push One Payment), from Moneylender3.MainContentControl.
    /// </summary>
    public partial class MainVM
    {
        #region Loan actions

        void ShowPayoffCalculator()
        {
            if (!IsOneLoanSelected) return;
            var calcVM = new PayoffCalculatorVM(data, data.Read<Loan>(ListVM.SelectedLoan.LoanID));
            if (Common.ShowDialog(() => new PayoffCalculator(), calcVM, mainView) != true) return;

            if (calcVM.FollowUpAction == PayoffCalculatorVM.Actions.SendQuote)
            {
                var loanDetails = new LoanDetails(data, ListVM.SelectedLoan.LoanID);
                // Each balance comes from the last transaction on or before the target payoff
                // date. An account with no such transaction is quoted as 0.
                var principal = loanDetails.GetTransactions(AccountType.Principal).LastOrDefault(tt => tt.TransactionDate <= calcVM.TargetPayoffDate);
                calcVM.PayoffQuote.Principal = principal == null ? 0d : principal.AccountBalance;
                var interest = loanDetails.GetTransactions(AccountType.Interest).LastOrDefault(tt => tt.TransactionDate <= calcVM.TargetPayoffDate);
                calcVM.PayoffQuote.Interest = interest == null ? 0d : interest.AccountBalance;
                var fees = loanDetails.GetTransactions(AccountType.Fees).LastOrDefault(tt => tt.TransactionDate <= calcVM.TargetPayoffDate);
                calcVM.PayoffQuote.Fees = fees == null ? 0d : fees.AccountBalance;

                Common.ShowDialog(() => new PrintTemplate(), new PrintTemplateVM(data, loanDetails.Loan, calcVM.PayoffQuote), mainView);
            }
            else if (calcVM.FollowUpAction == PayoffCalculatorVM.Actions.Payoff)
            {
                var payment = new Payment
                {
                    Amount = calcVM.PayoffQuote.TotalPayoff,
                    Description = "Payoff Payment",
                    LoanID = ListVM.SelectedLoan.LoanID,
                    PaymentDate = calcVM.TargetPayoffDate,
                    PaymentType = PaymentTypes.Payoff,
                };
                var paymentVM = new PaymentDialogVM(payment, data);
                if (Common.ShowDialog(() => new PaymentDialog(), paymentVM, mainView) == true)
                {
                    data.Write(payment);
                    // Custom values are saved after the payment is written and are keyed on its
                    // PaymentID.
                    paymentVM.Customs.Save(payment.PaymentID);
                    // The loan is recalculated from the payoff date so later entries reflect the
                    // payment.
                    data.calculateLoan(ListVM.SelectedLoan.LoanID, payment.PaymentDate);
                    updateLoanSelection();
                }
            }
        }

        void ShowRefinanceCalculator()
        {
            // Only SelectedLoan is checked here, unlike the other loan actions, which need exactly
            // one selection.
            if (ListVM.SelectedLoan == null) return;
            var refiVM = new RefinanceCalculatorVM(new LoanDetails(data, ListVM.SelectedLoan.LoanID));
            if (Common.ShowDialog(() => new RefinanceCalculator(), refiVM, mainView) == true)
            {
                AddNewLoanToList(refiVM.NewLoanID);
            }
        }

        /// <summary>
        /// The new row is added and selected before the loan is noted as new.
        /// </summary>
        void AddNewLoanToList(Guid loanId)
        {
            var row = data.GetLoan(loanId);
            ListVM.AddLoan(row);
            ListVM.SelectLoan(loanId);
            data.NoteNewLoan(loanId);
        }

        void DeleteSelectedLoans()
        {
            if (!IsOneOrMoreLoanSelected) return;
            string question;
            if (IsOneLoanSelected)
            {
                var loan = data.Read<Loan>(ListVM.SelectedLoan.LoanID);
                // A loan connected to AutoPay is never deleted here. It can only be closed as a
                // denied application, and the method returns whether or not the user agrees.
                if (loan.AutoPaymentEnabled)
                {
                    if (Common.Confirm("The loan is connected to the AutoPay service and cannot be deleted.  Would you like to close this loan as a denied application instead?", "Confirm Delete"))
                    {
                        loan.Closed = LoanClosedStatuses.DeniedApplication;
                        data.Write(loan);
                        data.calculateLoan(loan.LoanID);
                    }
                    return;
                }
                question = "Are you sure you want to permanently delete the loan " + loan.AccountNumber + " and ALL of it's corresponding settings?";
            }
            else
            {
                question = "Are you sure you want to permanently delete these " + ListVM.SelectedLoans.Count + " loans and ALL corresponding settings?";
            }
            if (!Common.Confirm(question, "Confirm Delete")) return;

            // The IDs are copied into a list before any deletion, so SelectedLoans is not
            // enumerated while loans are removed.
            foreach (var loanId in ListVM.SelectedLoans.Select(ll => ll.LoanID).ToList())
            {
                data.deleteLoan(loanId);
            }
        }

        void ReinstateLoan()
        {
            if (!IsOneLoanSelected) return;
            var loan = data.Read<Loan>(ListVM.SelectedLoan.LoanID);
            var dueDate = loan.CurrentDueDate;
            if (!Common.Confirm("Clear the past due amount on the loan prior to the current due date (" + dueDate.ToShortDateString() + ")?", "Confirm Delete")) return;

            var pastDue = new LoanDetails(data, loan).GetTransactions(AccountType.AmountDue).LastOrDefault(tt => tt.TransactionDate < dueDate);
            // The loan is left unchanged when there is no past-due entry before the due date or
            // when its balance is negative. Otherwise the adjustment cancels that balance exactly.
            if (pastDue == null || pastDue.AccountBalance < 0d) return;

            var adjustment = new LoanAdjustment
            {
                Account = AccountType.AmountDue,
                AdjustmentDate = dueDate.AddDays(-1),
                Amount = -pastDue.AccountBalance,
                Description = "Loan Reinstated",
                LoanID = loan.LoanID
            };
            data.Write(adjustment);
            // Recalculation starts at the adjustment date.
            data.calculateLoan(adjustment.LoanID, adjustment.AdjustmentDate);
        }

        void DeferAndExtendLoan()
        {
            if (!IsOneLoanSelected) return;
            var loanDetails = new LoanDetails(data, ListVM.SelectedLoan.LoanID);
            // This is -1 when there are no due dates or when NextDueDate is not one of the
            // scheduled dates.
            int dueIndex = loanDetails.DueDates.IndexOf(loanDetails.Loan.NextPaymentDue);
            if (dueIndex == -1)
            {
                Common.ShowMessage("This loan cannot be extended automatically because it has no due dates or is due for a date that is not a scheduled due date.  Please adjust the settings on the Settings tab to extend the loan as needed.");
                return;
            }
            var deferredDate = loanDetails.Loan.NextPaymentDue;
            // When the deferred date is the last scheduled one, the payment moves one period later,
            // where the extended schedule puts its new last date.
            var newDueDate = dueIndex + 1 < loanDetails.DueDates.Count ? loanDetails.DueDates[dueIndex + 1] : Evlatia.Scheduling.ScheduleManager.GetOccurrences(new Evlatia.Scheduling.Schedule { FirstInstance = deferredDate, ScheduleType = loanDetails.RegularPayments.Last().ScheduleType, NoEnd = Evlatia.Scheduling.ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 2 })[1];
            if (!Common.Confirm("Push the payment on " + deferredDate.ToShortDateString() + " back to " + newDueDate.ToShortDateString() + " and extend the loan by one payment?", "Confirm Delete")) return;

            var paymentSetting = loanDetails.RegularPayments.Last();
            // A count already at int.MaxValue is left as it is, because adding one would wrap it
            // to a negative number. Otherwise the last payment setting gains one occurrence, so
            // the schedule runs one payment longer.
            if (paymentSetting.OccurrenceCount < int.MaxValue)
            {
                paymentSetting.OccurrenceCount++;
            }
            data.Write(paymentSetting);

            // This skips the payment on the next due date (forbearance until the following
            // scheduled date, what is still due then cleared), leaving its interest owed.
            var specialSetting = new LoanSpecialSetting
            {
                EscrowHandling = SpecialEscrowHandling.Nothing,
                Forbearance = true,
                ForbearanceBeginningDate = loanDetails.Loan.NextPaymentDue,
                InterestHandling = SpecialInterestHandling.Nothing,
                ReinstateLoan = true,
                ReturnToNormalDate = newDueDate,
                LoanID = loanDetails.Loan.LoanID
            };
            data.Write(specialSetting);

            double deferredFees = 0d;
            foreach (var fee in loanDetails.OtherFees)
            {
                // Only a recurring fee that has more than one occurrence and falls on the deferred
                // date is counted. Fees with no schedule, with a schedule type stored as 255, or
                // with a count of 1 or less add nothing.
                if (fee.ScheduleType != ScheduleTypes.None && (int)fee.ScheduleType != 255 && fee.OccurrenceCount > 1 && ScheduleManager.GetDates(fee).Contains(deferredDate))
                {
                    // The total is rounded after each addition. For example, fees of 25 and 15
                    // both due on the deferred date give 40, which becomes a -40 Fees adjustment.
                    deferredFees = Common.RoundCurrency(deferredFees + fee.FeeAmount);
                    // A fee whose count is already int.MaxValue still adds to the deferred total,
                    // but it is not written back.
                    if (fee.OccurrenceCount < int.MaxValue)
                    {
                        fee.OccurrenceCount++;
                        data.Write(fee);
                    }
                }
            }

            // The Fees adjustment is written only when the summed total is above zero.
            if (deferredFees > 0d)
            {
                var adjustment = new LoanAdjustment
                {
                    Account = AccountType.Fees,
                    AdjustmentDate = deferredDate,
                    Amount = -deferredFees,
                    Description = "Loan Deferred and Extended",
                    LoanID = loanDetails.Loan.LoanID
                };
                data.Write(adjustment);
            }
            // No start date is passed, because the payment, fee and special settings were all
            // changed.
            data.calculateLoan(loanDetails.Loan.LoanID);
        }

        #endregion
    }
}
