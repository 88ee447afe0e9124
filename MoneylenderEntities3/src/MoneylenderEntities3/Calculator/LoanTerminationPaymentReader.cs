/*
 * Applies a loan's recorded payments to the loan calculator in date order, splitting each payment
 * among escrow, three extension accounts, fees, interest and principal, and posting the matching
 * account adjustments. PreInitialize stores the portfolio settings used for rounding, Initialize
 * takes the processor's payment list, and setStartingDate positions the cursor in that list. After
 * that, PerformTansaction is called with advancing dates, applies the payments that have come due
 * and exposes the next payment date through NextDate. ApplyPayment does the allocation and then
 * copies the resulting balances onto the payment record. Unload writes the payment records back
 * through the portfolio access unless the processor has an amortization.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
    public class LoanTerminationPaymentReader : ILoanModule
    {
        /// <summary>
        /// Refers to the processor's own payment list, assigned in Initialize, so ApplyPayment
        /// writes its allocations and balances straight into those records.
        /// </summary>
        protected List<Payment> paymentsCollection;
        /// <summary>
        /// Cursor into paymentsCollection pointing at the first payment not yet applied; nextDate
        /// holds that payment's date, or DateTime.MaxValue once the list is used up.
        /// </summary>
        protected int nextPaymentIndex;
        protected DateTime nextDate;
        protected bool reduceAmountDue;
        /// <summary>
        /// Set only by the constructor; when false, ApplyPayment never touches the AmountDue
        /// account, so totalPaid has no effect.
        /// </summary>
        protected bool adjustAmountDue;
        private bool removeEscrow;
        private PortfolioSettings portfolioOptions;
        /// <summary>
        /// Only these closed statuses make PerformTansaction apply all remaining payments once the
        /// closed date is reached; any other Closed value leaves payments to their own dates.
        /// </summary>
        private readonly LoanClosedStatuses[] closedStatuses = new LoanClosedStatuses[] { LoanClosedStatuses.Satisfied, LoanClosedStatuses.Unsatisfied, LoanClosedStatuses.DeniedApplication };

        public LoanTerminationPaymentReader(bool adjustAmountDue)
        {
            this.adjustAmountDue = adjustAmountDue;
        }

        /// <summary>
        /// Gets the date the termination payment should be applied.
        /// </summary>
        public virtual DateTime NextDate { get { return nextDate; } }

        /// <summary>
        /// Required early initialization, parse at constructor normally.
        /// </summary>
        /// <param name="processor"></param>
        /// <param name="access"></param>
        /// <param name="loan"></param>
        public void PreInitialize(LoanCalculatorProcessor processor, IPortfolioAccess access, Loan loan)
        {
            // Must run before any payment is applied, because ApplyPayment rounds every allocated
            // amount through these settings.
            portfolioOptions = access.PortfolioSettings;
        }

        /// <summary>
        /// Takes the loan's payments. Interest paid lowers the interest-bearing balance when the
        /// loan's interest compounds into it.
        /// </summary>
        public virtual void Initialize(LoanCalculatorProcessor processor, IPortfolioAccess access, Loan loan)
        {
            // The list is used in place and is indexed by setStartingDate and PerformTansaction,
            // so both can only run after this and both rely on it being ordered by PaymentDate.
            paymentsCollection = processor.Data.Payments;
            reduceAmountDue = loan.CompoundingInterest;
        }

        // The names under which the payment-holding module derived from this one reaches it.
        protected List<Payment> PaymentRecords => paymentsCollection;
        protected int NextPaymentPosition { get => nextPaymentIndex; set => nextPaymentIndex = value; }
        protected DateTime NextEventDate { get => nextDate; set => nextDate = value; }
        /// <summary>
        /// Forwards to ApplyPayment unchanged, using the date the caller passes rather than the
        /// payment's own date.
        /// </summary>
        protected void ApplyPaymentRecord(LoanCalculatorProcessor loanAccount, Payment paymentRecord, DateTime currentDate) { ApplyPayment(loanAccount, paymentRecord, currentDate); }

        /// <summary>
        /// Performs the transaction expected
        /// </summary>
        /// <param name="loanAccount"></param>
        /// <param name="currentDate"></param>
        public virtual void PerformTansaction(LoanCalculatorProcessor loanAccount, DateTime currentDate)
        {
            // Payments are assumed sorted by date. Every remaining payment is applied once
            // currentDate reaches the closed date of a closed loan, even one dated later. Each
            // payment is applied on its own date rather than on currentDate.
            while (nextPaymentIndex < paymentsCollection.Count && (paymentsCollection[nextPaymentIndex].PaymentDate <= currentDate || (closedStatuses.Contains(loanAccount.loan.Closed) && currentDate >= loanAccount.loan.ClosedDate)))
            {
                var payment = paymentsCollection[nextPaymentIndex];
                ApplyPayment(loanAccount, payment, payment.PaymentDate);
                nextPaymentIndex += 1;
            }

            // An empty list also arrives here directly, and DateTime.MaxValue tells the caller
            // that no further payment event is pending.
            if (nextPaymentIndex == paymentsCollection.Count)
            {
                nextDate = DateTime.MaxValue;
                return;
            }

            nextDate = paymentsCollection[nextPaymentIndex].PaymentDate;
        }

        /// <summary>
        /// Allocates and posts one payment. Returned payments are cleared and skipped, EscrowOnly
        /// and PrincipalOnly go wholly to one bucket, and any other type is split according to the
        /// loan's ordering flags. The per-bucket amounts then drive the AdjustLoanValue postings,
        /// and the balances after posting are stored on the record. currentDate serves both as the
        /// posting date and as the DateApplied value.
        /// </summary>
        protected void ApplyPayment(LoanCalculatorProcessor loanAccount, Payment paymentRecord, DateTime currentDate)
        {
            if (removeEscrow && paymentRecord.PaymentType == PaymentTypes.Regular && loanAccount.amortization != null && currentDate >= loanAccount.amortization.AmortizationPaymentBeginDate)
            {
                paymentRecord.Amount = loanAccount.amountDue.Balance;
            }

            // A returned payment posts nothing: its allocation and balance fields are zeroed,
            // DateApplied is pushed to DateTime.MaxValue, and the method returns before either
            // SummaryEscrowAccount call.
            if (paymentRecord.Returned)
            {
                paymentRecord.DateApplied = DateTime.MaxValue;
                paymentRecord.Principal = 0.0;
                paymentRecord.Interest = 0.0;
                paymentRecord.Escrow = 0.0;
                paymentRecord.Fees = 0.0;
                paymentRecord.AmountDueBeforePayment = 0.0;
                paymentRecord.AmountStillDue = 0.0;
                paymentRecord.EscrowBalance = 0.0;
                paymentRecord.FeesBalance = 0.0;
                paymentRecord.InterestBalance = 0.0;
                paymentRecord.LedgerBalance = 0.0;
                paymentRecord.LoanBalance = 0.0;
                paymentRecord.ExtensionAccount1 = 0.0;
                paymentRecord.ExtensionAccount2 = 0.0;
                paymentRecord.ExtensionAccount3 = 0.0;
                return;
            }

            // Called here with false and again with true once posting is done, so the two calls
            // bracket the whole application with the same amount, date and type.
            loanAccount.SummaryEscrowAccount(false, paymentRecord.Amount, currentDate, paymentRecord.PaymentType, paymentRecord);
            string description = ("Payment " + paymentRecord.Description).Trim();

            // These before-payment snapshots are taken after the opening SummaryEscrowAccount
            // call. Every bucket is then reset to zero so that values already on the record cannot
            // leak into branches that fill only some buckets.
            paymentRecord.AmountDueBeforePayment = loanAccount.amountDue.Balance;
            paymentRecord.EscrowDueBeforePayment = loanAccount.escrowDue.Balance;
            paymentRecord.Escrow = 0.0;
            paymentRecord.Principal = 0.0;
            paymentRecord.Interest = 0.0;
            paymentRecord.Fees = 0.0;
            paymentRecord.ExtensionAccount1 = 0.0;
            paymentRecord.ExtensionAccount2 = 0.0;
            paymentRecord.ExtensionAccount3 = 0.0;

            double feesPaid = 0.0;

            // totalPaid is the amount AmountDue is reduced by: the full amount by default, zero
            // for PrincipalOnly, the escrow actually owed for EscrowOnly, and only the fees for
            // PrepaidInterest.
            double totalPaid = paymentRecord.Amount;
            if (paymentRecord.PaymentType == PaymentTypes.EscrowOnly)
            {
                // The whole amount goes to escrow even when it exceeds escrowDue; the cap to
                // escrowDue applies only to totalPaid further down.
                paymentRecord.Escrow = paymentRecord.Amount;
                totalPaid = paymentRecord.Amount;
            }
            else if (paymentRecord.PaymentType == PaymentTypes.PrincipalOnly)
            {
                // no interest calculation
                paymentRecord.Principal = paymentRecord.Amount;
                totalPaid = 0.0;
            }
            else
            {
                // In the general split, money flows from this rounded remainder into each bucket
                // in turn. Each bucket takes the smaller of its due balance and what remains,
                // floored at zero and rounded.
                double moneyRemaining = portfolioOptions.RoundMoney(paymentRecord.Amount);

                bool escrowsFirst = !loanAccount.loan.RegularPaymentBeforeEscrow;
                // A payoff always pays extension accounts and fees before interest, and it skips
                // the regular-payment block below.
                bool feeBeforeInterest = !loanAccount.loan.PayRegularPaymentBeforeFees || paymentRecord.PaymentType == PaymentTypes.Payoff;
                // Sums the escrow and fee-type dues that are deferred until after the regular
                // payment; subtracting this total from AmountDue leaves the regular portion.
                double totalRequired = 0.0;

                // proceed to escrow
                if (escrowsFirst)
                {
                    paymentRecord.Escrow = portfolioOptions.RoundMoney(Math.Max(Math.Min(loanAccount.escrowDue.Balance, moneyRemaining), 0.0));
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.Escrow);
                }
                else
                {
                    totalRequired = portfolioOptions.RoundMoney(totalRequired + Math.Max(0, loanAccount.escrowDue.Balance));
                }

                // proceed to fee account
                if (feeBeforeInterest)
                {
                    // Extension accounts are paid one after another before general fees, each only
                    // from what the previous one left.
                    paymentRecord.ExtensionAccount1 = portfolioOptions.RoundMoney(Math.Max(Math.Min(loanAccount.extensionOneDue.Balance, moneyRemaining), 0.0));
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.ExtensionAccount1);

                    paymentRecord.ExtensionAccount2 = portfolioOptions.RoundMoney(Math.Max(Math.Min(loanAccount.extensionTwoDue.Balance, moneyRemaining), 0.0));
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.ExtensionAccount2);

                    paymentRecord.ExtensionAccount3 = portfolioOptions.RoundMoney(Math.Max(Math.Min(loanAccount.extensionThreeDue.Balance, moneyRemaining), 0.0));
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.ExtensionAccount3);

                    paymentRecord.Fees = portfolioOptions.RoundMoney(Math.Max(0.0, Math.Min(moneyRemaining, loanAccount.feesDue.Balance)));
                    // feesPaid is the part of the fee payment that clears interest-type fees,
                    // capped at interestFeesDue; it is later taken off both InterestFees and
                    // InterestBearing.
                    feesPaid = Math.Min(paymentRecord.Fees, loanAccount.interestFeesDue.Balance);
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.Fees);
                }
                else
                {
                    totalRequired = portfolioOptions.RoundMoney(totalRequired + Math.Max(0.0, loanAccount.extensionOneDue.Balance)
                        + Math.Max(0.0, loanAccount.extensionTwoDue.Balance)
                        + Math.Max(0.0, loanAccount.extensionThreeDue.Balance)
                        + Math.Max(0.0, loanAccount.feesDue.Balance));
                }

                // proceed to principal and interest
                if (paymentRecord.PaymentType != PaymentTypes.Payoff && (loanAccount.loan.PayRegularPaymentBeforeFees || loanAccount.loan.RegularPaymentBeforeEscrow))
                {
                    // Reached only for a non-payoff payment on a loan that defers escrow, fees or
                    // both; interest and then principal take the regular portion first. Example:
                    // amount 500, escrowDue 100 deferred, fees 20 paid first, amountDue 400,
                    // interestDue 150 and no origination transaction give a regular portion of
                    // 300, so interest 150 and principal 150, leaving 180. Escrow then takes 100,
                    // and the last 80 goes to principal, for 230 in all.
                    double totalInterestDue = loanAccount.amountDue.Balance - totalRequired;
                    double originationInterest = 0.0;
                    {
                        // The latest LoanPaymentSetting transaction, plus the amounts of Payment
                        // transactions dated on or after it and floored at zero, sets a lower
                        // bound on the regular portion; without such a transaction the bound is
                        // zero.
                        var originationTransaction = loanAccount.transactions.LastOrDefault(a => a.SourceRecordType == RecordID.LoanPaymentSetting);
                        if (originationTransaction != null)
                        {
                            originationInterest = originationTransaction.Amount;
                            originationInterest = Math.Max(0.0,
                                originationInterest + loanAccount.transactions.Where(a => a.TransactionDate >= originationTransaction.TransactionDate && a.SourceRecordType == RecordID.Payment)
                                    .Sum(a => a.Amount));
                        }
                    }
                    totalInterestDue = Math.Max(totalInterestDue, originationInterest);
                    // Capping at the money left keeps interest plus principal within what the
                    // payment still holds.
                    totalInterestDue = Math.Min(totalInterestDue, moneyRemaining);

                    // InterestOnly and PrepaidInterest take the whole capped regular portion as
                    // interest. Other types take no more than interestDue, and the rest of the
                    // regular portion then goes to principal.
                    paymentRecord.Interest = paymentRecord.PaymentType == PaymentTypes.InterestOnly || paymentRecord.PaymentType == PaymentTypes.PrepaidInterest ? totalInterestDue : portfolioOptions.RoundMoney(Math.Min(loanAccount.interestDue.Balance, totalInterestDue));
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.Interest);
                    totalInterestDue = portfolioOptions.RoundMoney(totalInterestDue - paymentRecord.Interest);
                    paymentRecord.Principal = Math.Min(moneyRemaining, totalInterestDue);
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.Principal);
                }

                // Deferred escrow is paid only from what the regular portion left over.
                if (!escrowsFirst)
                {
                    paymentRecord.Escrow = portfolioOptions.RoundMoney(Math.Max(Math.Min(loanAccount.escrowDue.Balance, moneyRemaining), 0.0));
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.Escrow);
                }

                // Deferred extension accounts and fees are paid in the same order as the
                // fees-first branch, from whatever remains.
                if (!feeBeforeInterest)
                {
                    paymentRecord.ExtensionAccount1 = portfolioOptions.RoundMoney(Math.Max(Math.Min(loanAccount.extensionOneDue.Balance, moneyRemaining), 0.0));
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.ExtensionAccount1);

                    paymentRecord.ExtensionAccount2 = portfolioOptions.RoundMoney(Math.Max(Math.Min(loanAccount.extensionTwoDue.Balance, moneyRemaining), 0.0));
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.ExtensionAccount2);

                    paymentRecord.ExtensionAccount3 = portfolioOptions.RoundMoney(Math.Max(Math.Min(loanAccount.extensionThreeDue.Balance, moneyRemaining), 0.0));
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.ExtensionAccount3);

                    paymentRecord.Fees = portfolioOptions.RoundMoney(Math.Max(0.0, Math.Min(moneyRemaining, loanAccount.feesDue.Balance)));
                    feesPaid = Math.Min(paymentRecord.Fees, loanAccount.interestFeesDue.Balance);
                    moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - paymentRecord.Fees);
                }

                // Leftover money first tops up interest to interestDue (all of it for InterestOnly
                // and PrepaidInterest), and anything beyond becomes extra principal. Example with
                // escrow and fees both first, so that no regular block runs: 500 against escrow
                // 100, fees 20 and interestDue 150 gives interest 150 and principal 230.
                double principalPaid = paymentRecord.PaymentType == PaymentTypes.InterestOnly || paymentRecord.PaymentType == PaymentTypes.PrepaidInterest ? moneyRemaining : portfolioOptions.RoundMoney(Math.Min(loanAccount.interestDue.Balance - paymentRecord.Interest, moneyRemaining));
                paymentRecord.Interest = portfolioOptions.RoundMoney(paymentRecord.Interest + principalPaid);
                moneyRemaining = portfolioOptions.RoundMoney(moneyRemaining - principalPaid);
                paymentRecord.Principal = portfolioOptions.RoundMoney(paymentRecord.Principal + moneyRemaining);
            }

            // In the posting stage, each nonzero bucket is taken off its due account with a
            // negative adjustment; escrow is also added to the Escrow account.
            if (paymentRecord.Escrow != 0.0)
            {
                // For EscrowOnly, EscrowDue is not adjusted here. Instead totalPaid becomes the
                // escrow paid capped at escrowDue: for example, 150 paid against 100 due lowers
                // AmountDue by 100 while the Escrow account still rises by 150.
                double escrowMovement = paymentRecord.PaymentType == PaymentTypes.EscrowOnly ? Math.Max(-paymentRecord.Escrow, -loanAccount.escrowDue.Balance) : -paymentRecord.Escrow;
                if (paymentRecord.PaymentType == PaymentTypes.EscrowOnly)
                {
                    totalPaid = -escrowMovement;
                }
                else
                {
                    loanAccount.AdjustLoanValue(AccountType.EscrowDue, escrowMovement, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
                }
                loanAccount.AdjustLoanValue(AccountType.Escrow, paymentRecord.Escrow, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
            }

            if (paymentRecord.ExtensionAccount1 != 0.0)
            {
                loanAccount.AdjustLoanValue(AccountType.ExtensionAccount1, -paymentRecord.ExtensionAccount1, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
            }

            if (paymentRecord.ExtensionAccount2 != 0.0)
            {
                loanAccount.AdjustLoanValue(AccountType.ExtensionAccount2, -paymentRecord.ExtensionAccount2, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
            }

            if (paymentRecord.ExtensionAccount3 != 0.0)
            {
                loanAccount.AdjustLoanValue(AccountType.ExtensionAccount3, -paymentRecord.ExtensionAccount3, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
            }

            if (paymentRecord.PaymentType == PaymentTypes.PrepaidInterest)
            {
                totalPaid = paymentRecord.Fees;
            }

            if (paymentRecord.Fees != 0.0)
            {
                loanAccount.AdjustLoanValue(AccountType.Fees, -paymentRecord.Fees, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
            }

            if (paymentRecord.Interest != 0.0)
            {
                loanAccount.AdjustLoanValue(AccountType.Interest, -paymentRecord.Interest, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
            }

            if (paymentRecord.Principal != 0.0)
            {
                loanAccount.AdjustLoanValue(AccountType.Principal, -paymentRecord.Principal, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
            }

            // value is the InterestBearing reduction: principal, plus interest when
            // reduceAmountDue is set, plus the fee part that cleared InterestFees.
            double value;

            if (reduceAmountDue)
            {
                value = paymentRecord.Principal + paymentRecord.Interest;
            }
            else
            {
                value = paymentRecord.Principal;
            }

            value += feesPaid;

            if (feesPaid != 0.0)
            {
                loanAccount.AdjustLoanValue(AccountType.InterestFees, -feesPaid, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
            }

            // Only a positive total is posted, so a zero or negative sum leaves InterestBearing
            // unchanged.
            if (value > 0)
            {
                loanAccount.AdjustLoanValue(AccountType.InterestBearing, -value, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
            }

            if (adjustAmountDue)
            {
                loanAccount.AdjustLoanValue(AccountType.AmountDue, -totalPaid, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);
            }

            // The escrow portion is added to the ledger as its own deposit entry, and the next
            // line then takes the whole payment amount off.
            if (paymentRecord.Escrow > 0.0)
            {
                loanAccount.AdjustLoanValue(AccountType.Ledger, paymentRecord.Escrow, currentDate, paymentRecord.PaymentID, RecordID.Payment, "Deposit to Escrow Account");
            }
            loanAccount.AdjustLoanValue(AccountType.Ledger, -paymentRecord.Amount, currentDate, paymentRecord.PaymentID, RecordID.Payment, description);

            // post process for user display
            paymentRecord.LoanBalance = loanAccount.loanBalance.Balance;
            paymentRecord.EscrowBalance = loanAccount.escrowBalance.Balance;
            paymentRecord.FeesBalance = loanAccount.feesDue.Balance;
            paymentRecord.InterestBalance = loanAccount.interestDue.Balance;
            paymentRecord.LedgerBalance = loanAccount.ledgerBalance.Balance;
            paymentRecord.AmountStillDue = loanAccount.amountDue.Balance;
            paymentRecord.EscrowStillDue = loanAccount.escrowDue.Balance;
            paymentRecord.ExtensionBalance1 = loanAccount.extensionOneDue.Balance;
            paymentRecord.ExtensionBalance2 = loanAccount.extensionTwoDue.Balance;
            paymentRecord.ExtensionBalance3 = loanAccount.extensionThreeDue.Balance;
            // These values are read after every posting, so each record shows the loan's state
            // right after that payment. DateApplied is the date passed in, which is the payment's
            // own date when PerformTansaction calls this method.
            paymentRecord.OldestDueDate = loanAccount.loan.NextPaymentDue;
            paymentRecord.DateApplied = currentDate;

            loanAccount.SummaryEscrowAccount(true, paymentRecord.Amount, currentDate, paymentRecord.PaymentType, paymentRecord);

        }

        /// <summary>
        /// Persists every payment record, including the allocations and balances ApplyPayment
        /// stored on it, through access.Write. When the processor has an amortization, nothing is
        /// written here.
        /// </summary>
        public void Unload(LoanCalculatorProcessor loanModel, IPortfolioAccess access)
        {
            if (loanModel.amortization != null)
            {
                return;
            }
            foreach (var payment in paymentsCollection)
            {
                access.Write(payment);
            }
        }

        /// <summary>
        /// Does nothing in this class; derived modules may override it.
        /// </summary>
        public virtual void QuotePayoff(LoanCalculatorProcessor loan, DateTime effectiveDate, DateTime startingDate, PaymentOptionsState options)
        {

        }

        /// <summary>
        /// Rewinds the cursor to the first payment dated on or after startingDate, so later
        /// PerformTansaction calls never apply earlier payments. Example: payments on days 1, 10
        /// and 20 with startingDate at day 10 leave the index at 1 and nextDate at day 10, because
        /// only strictly earlier payments are skipped.
        /// </summary>
        public void setStartingDate(LoanCalculatorProcessor processor, DateTime startingDate, DateTime endingDate)
        {
            nextPaymentIndex = 0;
            while (nextPaymentIndex < paymentsCollection.Count && paymentsCollection[nextPaymentIndex].PaymentDate < startingDate)
            {
                nextPaymentIndex += 1;
            }

            // When no payment falls on or after startingDate, or the list is empty,
            // DateTime.MaxValue marks that nothing is pending.
            if (nextPaymentIndex == paymentsCollection.Count)
            {
                nextDate = DateTime.MaxValue;
                return;
            }

            nextDate = paymentsCollection[nextPaymentIndex].PaymentDate;
        }
    }
}
