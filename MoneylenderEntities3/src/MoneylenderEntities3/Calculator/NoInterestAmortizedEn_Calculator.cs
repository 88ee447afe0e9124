/*
 * Replays a loan's recorded payments in date order and splits each one across the loan's escrow,
 * extension, fee, interest and principal accounts. setStartingDate places a cursor (PaymentsIdx)
 * at the first payment on or after a date. Each PerformTansaction call then sends every payment up
 * to the transaction date through Apply, advances the cursor and exposes the next pending payment
 * date through NextDate. Apply stores balances from before and after on the payment itself and
 * posts each share through loan.UpdateLoanAccount. Unload writes the payments back unless the loan
 * has a modification agreement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
  public class NoInterestAmortizedEn_Calculator: ILoanModule
  {
    /// <summary>
    /// Walked by PaymentsIdx. Both loops stop at the first payment past their cutoff, so the list
    /// must be sorted by PaymentDate.
    /// </summary>
    protected List<Payment> Payments;
    protected int PaymentsIdx;
    /// <summary>
    /// Date of the next unapplied payment, or DateTime.MaxValue once the cursor has passed the last
    /// payment.
    /// </summary>
    protected DateTime NextPaymentDate;
    /// <summary>
    /// When set, Apply takes interest off the InterestBearing account as well as principal.
    /// </summary>
    protected bool PrepaidInterest;
    /// <summary>
    /// When set, Apply reduces the AmountDue account by the share of the payment counted toward the
    /// regular amount due.
    /// </summary>
    protected bool InterestFeesDueForPayoff;
    private bool IsAmortizedCALOnly;


    /// <summary>
    /// The argument sets InterestFeesDueForPayoff; PrepaidInterest is left unchanged here.
    /// </summary>
    public NoInterestAmortizedEn_Calculator(bool prepaidinterest)
    {
      InterestFeesDueForPayoff = prepaidinterest;
    }
    private readonly LoanClosedStatuses[] DatesNotToUseForNextPaymentDue = { LoanClosedStatuses.Satisfied, LoanClosedStatuses.Unsatisfied, LoanClosedStatuses.DeniedApplication };

    public virtual DateTime NextDate
    {
      get { return NextPaymentDate; }
    }

    public void PreInitialize(Loan loan, IPortfolioAccess iloanaccess, Records.Loan pmloan)
    {
    }

    /// <summary>
    /// Once transactiondate reaches the loan's ClosedDate, the date test no longer matters and
    /// every remaining payment is applied. Each payment is still posted at its own PaymentDate, not
    /// at transactiondate.
    /// </summary>
    public virtual void PerformTansaction(Loan loan, DateTime transactiondate)
    {
      while (PaymentsIdx < Payments.Count && (Payments[PaymentsIdx].PaymentDate <= transactiondate || transactiondate >= loan.Calculatorsettings.ClosedDate))
      {
        Records.Payment current = Payments[PaymentsIdx];
        Apply(loan, current, current.PaymentDate);
        PaymentsIdx++;
      }
      if (PaymentsIdx == Payments.Count)
        NextPaymentDate = DateTime.MaxValue;
      else
        NextPaymentDate = Payments[PaymentsIdx].PaymentDate;
    }

    /// <summary>
    /// Works on extcalc, the rounded unallocated remainder, in a fixed order: escrow and fees first
    /// unless the settings defer them, then the regular interest and principal, then any deferred
    /// escrow and fees. Interest gets what is left, up to the interest due, and principal absorbs
    /// the rest, so an overpayment lands on principal. The payoff balance is adjusted out before
    /// allocation and back in at the end.
    /// </summary>
    protected void Apply(Loan loan, Records.Payment payment, DateTime whendateappliedtoaccount)
    {
      // After the modification's amortization start date, a regular payment's amount is replaced
      // by the whole account balance.
      if (IsAmortizedCALOnly && payment.PaymentType == PaymentTypes.Regular && loan.Loanmodificationagreement != null && whendateappliedtoaccount >= loan.Loanmodificationagreement.AmortizationPaymentBeginDate)
        payment.Amount = loan.Account.Balance;

      // A returned payment posts nothing and skips both payoff adjustments. DateApplied = MaxValue
      // marks it as never applied.
      if (payment.Returned)
      {	// payment is being "undone"
        payment.DateApplied = DateTime.MaxValue;
        payment.Principal = 0d;
        payment.Interest = 0d;
        payment.Escrow = 0d;
        payment.Fees = 0d;
        payment.AmountDueBeforePayment = 0d;
        payment.AmountStillDue = 0d;
        payment.EscrowBalance = 0d;
        payment.FeesBalance = 0d;
        payment.InterestBalance = 0d;
        payment.LedgerBalance = 0d;
        payment.LoanBalance = 0d;
        payment.ExtensionAccount1 = 0;
        payment.ExtensionAccount2 = 0;
        payment.ExtensionAccount3 = 0;
        return;
      }

      // subtract this amount from payment total
      loan.AdjustPayoffBalance(false, payment.Amount, whendateappliedtoaccount, payment.PaymentType, payment);

      string description = ("Payment " + payment.Description).Trim();
      // log the balances as-is in the payment
      payment.AmountDueBeforePayment = loan.Account.Balance;
      payment.EscrowDueBeforePayment = loan.AccountEscrowDue.Balance;

      // apply the payment
      payment.Escrow = 0;
      payment.Principal = 0;
      payment.Interest = 0;
      payment.Fees = 0;
      payment.ExtensionAccount1 = 0;
      payment.ExtensionAccount2 = 0;
      payment.ExtensionAccount3 = 0;
      double prepaidfees = 0d;
      // Amount later taken off AmountDue. It is zero for principal-only payments, the escrow
      // actually applied for escrow-only payments, and the fees paid for prepaid-interest
      // payments.
      double regularpaymenttopulldbw = payment.Amount;
      if (payment.PaymentType == PaymentTypes.EscrowOnly)
      {
        payment.Escrow = payment.Amount;
      }
      else if (payment.PaymentType == PaymentTypes.PrincipalOnly)
      {
        payment.Principal = payment.Amount;
        regularpaymenttopulldbw = 0;
      }
      else
      {
        double extcalc = Common.ROUND(payment.Amount);
        // Both flags are the inverse of their settings. Escrow is paid first when
        // RegularPaymentBeforeEscrow is off, and fees and extensions are paid first when
        // PayRegularPaymentBeforeFees is off or the payment is a payoff.
        bool paypmtbeforeescrow = !loan.Calculatorsettings.RegularPaymentBeforeEscrow;
        bool paypmtbeforefees = !loan.Calculatorsettings.PayRegularPaymentBeforeFees || payment.PaymentType == PaymentTypes.Payoff;
        double otherbalances = 0d;

        if (paypmtbeforeescrow)
        {
          payment.Escrow = Common.ROUND(Math.Max(Math.Min(loan.AccountEscrowDue.Balance, extcalc), 0));
          extcalc = Common.ROUND(extcalc - payment.Escrow);
        }
        else
        {
          // Deferred balances are summed here so they can be excluded from the regular-payment
          // share computed below.
          otherbalances = Common.ROUND(otherbalances + Math.Max(0, loan.AccountEscrowDue.Balance));
        }

        if (paypmtbeforefees)
        {
          payment.ExtensionAccount1 = Common.ROUND(Math.Max(Math.Min(loan.AccountExtension1.Balance, extcalc), 0));
          extcalc = Common.ROUND(extcalc - payment.ExtensionAccount1);

          payment.ExtensionAccount2 = Common.ROUND(Math.Max(Math.Min(loan.AccountExtension2.Balance, extcalc), 0));
          extcalc = Common.ROUND(extcalc - payment.ExtensionAccount2);

          payment.ExtensionAccount3 = Common.ROUND(Math.Max(Math.Min(loan.AccountExtension3.Balance, extcalc), 0));
          extcalc = Common.ROUND(extcalc - payment.ExtensionAccount3);

          payment.Fees = Common.ROUND(Math.Max(0, Math.Min(extcalc, loan.AccountFees.Balance)));
          // Share of the fees paid that also clears the InterestFees account. It is capped at that
          // account's balance.
          prepaidfees = Math.Min(payment.Fees, loan.AccountInterestFees.Balance);
          extcalc = Common.ROUND(extcalc - payment.Fees);
        }
        else
        {
          otherbalances = Common.ROUND(otherbalances + Math.Max(0, loan.AccountExtension1.Balance) + Math.Max(0, loan.AccountExtension2.Balance) + Math.Max(0, loan.AccountExtension3.Balance) + Math.Max(0, loan.AccountFees.Balance));
        }

        if (loan.Calculatorsettings.PayRegularPaymentBeforeFees || loan.Calculatorsettings.RegularPaymentBeforeEscrow)
        {
          if (payment.PaymentType != PaymentTypes.Payoff)
          {
            // Example: a payment of 500 with 100 escrow deferred, no fees, Account.Balance 400 and
            // 50 interest due. Then totalpmts = 300, interest = 50, principal = 250 and extcalc =
            // 200. Deferred escrow takes 100, and the final 100 goes to principal, so principal
            // ends at 350.
            double totalpmts = loan.Account.Balance - otherbalances;
            var t_fortype = loan.LoanTransactions.LastOrDefault(t => t.SourceRecordType == RecordID.LoanPaymentSetting);
            double actualdue = 0;
            if (t_fortype != null)
            {
              actualdue = t_fortype.Amount;
              // actualdue is the last payment-setting transaction's amount plus the amounts of
              // payment transactions dated on or after it, floored at 0. It raises the regular
              // share to at least that amount.
              actualdue = Math.Max(0, actualdue + loan.LoanTransactions.Where(r => r.TransactionDate >= t_fortype.TransactionDate && r.SourceRecordType == RecordID.Payment).Sum(t => t.Amount));
            }
            totalpmts = Math.Max(totalpmts, actualdue);
            totalpmts = Math.Min(totalpmts, extcalc);
            // Interest-only and prepaid-interest payments put the whole regular share into
            // interest. Other types take only up to the interest due.
            payment.Interest = payment.PaymentType == PaymentTypes.InterestOnly || payment.PaymentType == PaymentTypes.PrepaidInterest ? totalpmts : Common.ROUND(Math.Min(loan.AccountInterestDue.Balance, totalpmts));
            extcalc = Common.ROUND(extcalc - payment.Interest);
            totalpmts = Common.ROUND(totalpmts - payment.Interest);
            payment.Principal = Math.Min(extcalc, totalpmts);
            extcalc = Common.ROUND(extcalc - payment.Principal);
          }
        }

        if (!paypmtbeforeescrow)
        {
          payment.Escrow = Common.ROUND(Math.Max(Math.Min(loan.AccountEscrowDue.Balance, extcalc), 0));
          extcalc = Common.ROUND(extcalc - payment.Escrow);
        }
        if (!paypmtbeforefees)
        {
          payment.ExtensionAccount1 = Common.ROUND(Math.Max(Math.Min(loan.AccountExtension1.Balance, extcalc), 0));
          extcalc = Common.ROUND(extcalc - payment.ExtensionAccount1);

          payment.ExtensionAccount2 = Common.ROUND(Math.Max(Math.Min(loan.AccountExtension2.Balance, extcalc), 0));
          extcalc = Common.ROUND(extcalc - payment.ExtensionAccount2);

          payment.ExtensionAccount3 = Common.ROUND(Math.Max(Math.Min(loan.AccountExtension3.Balance, extcalc), 0));
          extcalc = Common.ROUND(extcalc - payment.ExtensionAccount3);

          payment.Fees = Common.ROUND(Math.Max(0, Math.Min(extcalc, loan.AccountFees.Balance)));
          prepaidfees = Math.Min(payment.Fees, loan.AccountInterestFees.Balance);
          extcalc = Common.ROUND(extcalc - payment.Fees);
        }


        // Interest already taken in the regular-share step is subtracted so interest due is not
        // paid twice.
        double toputtointerest = payment.PaymentType == PaymentTypes.InterestOnly || payment.PaymentType == PaymentTypes.PrepaidInterest ? extcalc : Common.ROUND(Math.Min(loan.AccountInterestDue.Balance - payment.Interest, extcalc));
        payment.Interest = Common.ROUND(payment.Interest + toputtointerest);
        extcalc = Common.ROUND(extcalc - toputtointerest);
        payment.Principal = Common.ROUND(payment.Principal + extcalc);
      }

      if (payment.Escrow != 0)
      {
        // -Max(-a, -b) equals Min(a, b), so an escrow-only payment counts at most the escrow due
        // toward AmountDue. EscrowDue itself is left unposted for that type.
        double e_amount = payment.PaymentType == PaymentTypes.EscrowOnly ? Math.Max(-payment.Escrow, -loan.AccountEscrowDue.Balance) : -payment.Escrow;
        if (payment.PaymentType == PaymentTypes.EscrowOnly)
          regularpaymenttopulldbw = -e_amount;
        else
          loan.UpdateLoanAccount(AccountType.EscrowDue, e_amount, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);
        loan.UpdateLoanAccount(AccountType.Escrow, payment.Escrow, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);
      }
      if (payment.ExtensionAccount1 != 0)
        loan.UpdateLoanAccount(AccountType.ExtensionAccount1, -payment.ExtensionAccount1, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);
      if (payment.ExtensionAccount2 != 0)
        loan.UpdateLoanAccount(AccountType.ExtensionAccount2, -payment.ExtensionAccount2, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);
      if (payment.ExtensionAccount3 != 0)
        loan.UpdateLoanAccount(AccountType.ExtensionAccount3, -payment.ExtensionAccount3, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);

      // payoff all of the fees that we can
      if (payment.PaymentType == PaymentTypes.PrepaidInterest)
      {
        // For this type, only the fees portion reduces AmountDue.
        regularpaymenttopulldbw = payment.Fees;
      }
      if (payment.Fees != 0)
        loan.UpdateLoanAccount(AccountType.Fees, -payment.Fees, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);
      if (payment.Interest != 0)
        loan.UpdateLoanAccount(AccountType.Interest, -payment.Interest, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);
      if (payment.Principal != 0)
        loan.UpdateLoanAccount(AccountType.Principal, -payment.Principal, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);

      // Prepaid fees are added here, and the total reduces InterestBearing only when it is
      // positive.
      double totalamttopayoff;
      if (PrepaidInterest)
        totalamttopayoff = payment.Principal + payment.Interest;
      else
        totalamttopayoff = payment.Principal;
      totalamttopayoff += prepaidfees;
      if (prepaidfees != 0)
        loan.UpdateLoanAccount(AccountType.InterestFees, -prepaidfees, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);
      if (totalamttopayoff > 0)
        loan.UpdateLoanAccount(AccountType.InterestBearing, -totalamttopayoff, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);

      if (InterestFeesDueForPayoff)
      {
        loan.UpdateLoanAccount(AccountType.AmountDue, -regularpaymenttopulldbw, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);
      }

      // move extra amounts to ledger balance
      if (payment.Escrow > 0) loan.UpdateLoanAccount(AccountType.Ledger, payment.Escrow, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, "Deposit to Escrow Account");
      // The full amount leaves the ledger while any escrow share is credited back, so the net
      // ledger change is the payment minus the escrow deposit.
      loan.UpdateLoanAccount(AccountType.Ledger, -payment.Amount, whendateappliedtoaccount, payment.PaymentID, RecordID.Payment, description);

      // get balances
      payment.LoanBalance = loan.AccountPrincipalBearing.Balance;
      payment.EscrowBalance = loan.AccountEscrow.Balance;
      payment.FeesBalance = loan.AccountFees.Balance;
      payment.InterestBalance = loan.AccountInterestDue.Balance;
      payment.LedgerBalance = loan.AccountLedger.Balance;
      payment.AmountStillDue = loan.Account.Balance;
      payment.EscrowStillDue = loan.AccountEscrowDue.Balance;
      payment.ExtensionBalance1 = loan.AccountExtension1.Balance;
      payment.ExtensionBalance2 = loan.AccountExtension2.Balance;
      payment.ExtensionBalance3 = loan.AccountExtension3.Balance;
      payment.OldestDueDate = loan.Calculatorsettings.NextPaymentDue;
      // Set last, after all postings, so the stored balances reflect this payment.
      payment.DateApplied = whendateappliedtoaccount;
      // update the payment availability
      loan.AdjustPayoffBalance(true, payment.Amount, whendateappliedtoaccount, payment.PaymentType, payment);
    }

    public void Unload(Loan loan, IPortfolioAccess iloanaccess)
    {
      // Payments are not written back at all when a modification agreement exists.
      if (loan.Loanmodificationagreement != null)
        return;
      foreach (Records.Payment p in Payments)
        iloanaccess.Write(p);
    }

    public virtual void QuotePayoff(Loan loan, DateTime income, DateTime confirmed, BusinessDayCalculator triggerinfo)
    {

    }

    #region ILoanModule Members

    public void setStartingDate(Loan loan, DateTime date, DateTime threxceptionsdate)
    {
      // The strict < keeps payments dated exactly on date pending. PerformTansaction's <= then
      // applies them on that date.
      PaymentsIdx = 0;
      while (PaymentsIdx < Payments.Count && Payments[PaymentsIdx].PaymentDate < date)
        PaymentsIdx++;
      if (PaymentsIdx == Payments.Count)
        NextPaymentDate = DateTime.MaxValue;
      else
        NextPaymentDate = Payments[PaymentsIdx].PaymentDate;
    }

    #endregion
  }
}
