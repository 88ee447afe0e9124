/*
 * Works out the late fees and interest paid on a loan by payments made after an as-of date. It
 * also supplies date predicates for filtering a loan's settings, transactions, payments, borrowers
 * and escrow disbursements. The instance overload reads the loan through DGLFLZVQRKXXBNWJXJTV,
 * builds a LoanBalanceSheet, and passes it with NGQDSCWDSFZCXTSGDQVC as the as-of date to the
 * static overload, which does the arithmetic. The predicates read MFRXMBDNSRCVBLXTBBNW.Loan,
 * RNWGHQDDKLQVGVMHSMMM or NGQDSCWDSFZCXTSGDQVC each time they are called.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using System;
using System.Collections.Generic;
using System.Linq;



public partial class LoanBalances
{
    /// <param name="company_only">skip loans with a company borrower if True</param>
    private double GetLoanLateFeeCurrentAmount(Guid LoanID, bool company_only = false)
    {
        Loan loan = DGLFLZVQRKXXBNWJXJTV.Read<Loan>(LoanID);

        // A loan that cannot be read gives 0 rather than an error.
        if (loan == null) return 0;

        LoanBalanceSheet loanbal = new LoanBalanceSheet(DGLFLZVQRKXXBNWJXJTV, loan);
        // When company_only is set, a servicing borrower with a non-empty Company gives 0.
        if (company_only && !string.IsNullOrEmpty(loanbal.ServicingBorrower.Company)) return 0;

        return GetLoanLateFeeCurrentAmount(loanbal, NGQDSCWDSFZCXTSGDQVC);
    }
    public static double GetLoanLateFeeCurrentAmount(LoanBalanceSheet LoanBal, DateTime AsOfDate)
    {
        // Only payments dated strictly after AsOfDate count toward the result, so with none of
        // them nothing was paid.
        IEnumerable<Payment> PaymentsMade = LoanBal.Payments.Where(payment => payment.PaymentDate > AsOfDate);
        if (!PaymentsMade.Any()) return 0;

        // Fee-account transactions up to AsOfDate are replayed in sortable-number order, so each
        // charge is added before the payments that come after it reduce it.
        IOrderedEnumerable<LoanTransaction> Charges = LoanBal.GetTransactions(AccountType.Fees).Where(transaction => transaction.TransactionDate <= AsOfDate)
            .OrderBy(txn => txn.TransactionSortableNumber);

        double LateFees = 0;
        double OtherFees = 0;
        double LateFeesPaid = 0;
        // AfterPaidUp records that a counted payment has been applied, and Breakout ends the
        // replay.
        bool AfterPaidUp = false, Breakout = false;

        foreach (var change in Charges)
        {
            // Breakout is set when an uncounted payment follows a counted one, and the loop stops
            // at the next transaction, so later entries are ignored.
            if (Breakout)
                break;

            switch (change.SourceRecordType)
            {
                case RecordID.Payment:
                    // The payment's amount is negated to get the funds applied to fees.
                    double RemainingFundsPaid = -change.Amount;
                    // A payment among PaymentsMade goes to other fees first and then to late fees,
                    // and only its late-fee share is counted. For example, with other fees 10,
                    // late fees 25 and a payment of 30, other fees drop to 0, 20 remains,
                    // LateFeesPaid gains 20, and late fees stay at 5.
                    if (PaymentsMade.Any(payment => payment.TransactionSortableNumber == change.TransactionSortableNumber))
                    {
                        AfterPaidUp = true;
                        if (OtherFees > 0)
                        { // if there are still other fees owing then reduce them first
                            if (OtherFees > RemainingFundsPaid)
                            {
                                OtherFees -= RemainingFundsPaid;
                                RemainingFundsPaid = 0;
                            }
                            else
                            {
                                RemainingFundsPaid -= OtherFees;
                                OtherFees = 0;
                            }
                        }
                        if (LateFees > 0 && RemainingFundsPaid > 0)
                        { // payments only pay late fees once Other Fees are zero regardless
                            double LateFeDebit = Math.Min(LateFees, RemainingFundsPaid);
                            LateFeesPaid += LateFeDebit;
                            LateFees -= LateFeDebit;
                        }
                    }
                    else if (!AfterPaidUp)
                    {
                        // A payment before any counted one lowers the balances in the same order
                        // but adds nothing to LateFeesPaid, so earlier payments are not counted.
                        if (OtherFees > RemainingFundsPaid)
                        {
                            OtherFees -= RemainingFundsPaid;
                            RemainingFundsPaid = 0;
                        }
                        else
                        {
                            RemainingFundsPaid -= OtherFees;
                            OtherFees = 0;
                        }
                        if (RemainingFundsPaid > 0 && LateFees > 0)
                        {
                            if (RemainingFundsPaid >= LateFees)
                                LateFees = 0;
                            else
                                LateFees -= RemainingFundsPaid;
                        }
                    }
                    else Breakout = true;
                    break;
                case RecordID.LoanLateFeeSetting:
                    // Late and other fee settings add their amounts to separate running balances,
                    // because payments treat the two differently.
                    LateFees += change.Amount;
                    break;
                case RecordID.LoanOtherFeeSetting:
                    OtherFees += change.Amount;
                    break;
                case RecordID.LoanAdjustment:
                    // After negation, a negative value raises other fees, and a positive one
                    // clears late fees first and puts the rest against other fees. For example,
                    // with late fees 15 and an amount of -20, late fees go to 0 and 5 comes off
                    // other fees.
                    double AdjustFunds = -change.Amount;
                    if (AdjustFunds < 0)
                        OtherFees -= AdjustFunds;
                    else
                    {
                        if (AdjustFunds >= LateFees)
                        {
                            AdjustFunds -= LateFees;
                            LateFees = 0;
                        }
                        else if (LateFees > 0 && AdjustFunds > 0)
                        {
                            LateFees -= AdjustFunds;
                            AdjustFunds = 0;
                        }
                        if (AdjustFunds > 0)
                        {
                            OtherFees -= AdjustFunds;
                            AdjustFunds = 0;
                        }
                    }
                    break;
            }
        }

        double InterestPaid = 0;
        // Interest is summed over the same post-AsOfDate payments used for matching above.
        foreach (Payment payment in LoanBal.Payments.Where(payment => payment.PaymentDate > AsOfDate))
            InterestPaid += payment.Interest;

        // The reported figure is interest plus late fees paid, rounded by the portfolio's rounding
        // model.
        InterestPaid = LoanBal.Portfolio.PortfolioSettings.RoundingModel(InterestPaid + LateFeesPaid);

        if (InterestPaid == 0)
            return 0;

        return InterestPaid;
    }
    private bool InterestSettingsIncludeCurrentAmount(LoanInterestSetting IS)
    {
        // True when the setting first applies on or before the loan's current due date.
        return IS.FirstInstance <= MFRXMBDNSRCVBLXTBBNW.Loan.CurrentDueDate;
    }
    private bool OccurredByCurrentDate(LoanInterestSetting IS)
    {
        // Same comparison as the previous predicate: first instance on or before the current due
        // date.
        return IS.FirstInstance <= MFRXMBDNSRCVBLXTBBNW.Loan.CurrentDueDate;
    }
    private bool InstanceLaterThanAmountDueDate(LoanInterestSetting IS)
    {
        // True when the first instance is on or before the amount due date.
        return IS.FirstInstance <= MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate;
    }
    private bool FilterInterestAdjustmentOccuringByCurrentDate(LoanTransaction txn)
    {
        // Requires both a date on or before the current due date and an interest-setting source.
        return txn.TransactionDate <= MFRXMBDNSRCVBLXTBBNW.Loan.CurrentDueDate && txn.SourceRecordType == RecordID.LoanInterestSetting;
    }
    private bool PreLateFeeLimit(LoanLateFeeSetting LateFeeSetting)
    {
        // Uses the setting's effective date, inclusive of the current due date.
        return LateFeeSetting.EffectiveDate <= MFRXMBDNSRCVBLXTBBNW.Loan.CurrentDueDate;
    }
    private bool FilterCurrentPaymentsMade(Payment payment)
    {
        // Strictly before the amount due date, so a payment on that day is excluded.
        return (payment.PaymentDate < MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate);
    }
    private bool FilterPrincipalPaidAfterCurrentDueDate(Payment payment)
    {
        return (payment.PaymentDate < MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate);
    }
    private bool FilterInterestPaidAfterCurrentDueDate(Payment AP)
    {
        return (AP.PaymentDate < MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate);
    }
    private bool FilterPrincipalFundedAfterAmountDueDate(LoanPaymentSetting ps)
    {
        return ps.FirstInstance <= MFRXMBDNSRCVBLXTBBNW.Loan.CurrentDueDate;
    }
    private bool FilterPaymentsDueAfterCurrentAmountDueDate(LoanPaymentSetting ps)
    {
        return ps.FirstInstance <= MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate;
    }
    private bool IsPrincipalAdjustment(LoanTransaction txn)
    {
        // Matches only payment-setting transactions dated exactly on the amount due date.
        return txn.TransactionDate == MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate && txn.SourceRecordType == RecordID.LoanPaymentSetting;
    }
    private bool FindLateCharges(LoanTransaction SD)
    {
        // Positive late-fee transactions on or before the amount due date.
        return (SD.TransactionDate <= MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate) && (SD.SourceRecordType == RecordID.LoanLateFeeSetting) && SD.Amount > 0;
    }
    private bool FindOtherCharges(LoanTransaction SD)
    {
        // Any source type qualifies here, as long as the amount is positive and dated by the
        // amount due date.
        return SD.TransactionDate <= MFRXMBDNSRCVBLXTBBNW.Loan.AmountDueDate && SD.Amount > 0;
    }
    private bool IsApplicableBorrower(LoanBorrowerSetting BorrowerSetting)
    {
        // Both ends of the borrower's date range are inclusive.
        return (BorrowerSetting.DateBeginning <= RNWGHQDDKLQVGVMHSMMM && BorrowerSetting.DateEnding >= RNWGHQDDKLQVGVMHSMMM);
    }
    private bool FilterMortgageInsuranceDisbursementInCurrentYear(EscrowDisbursement ed)
    {
        // The window is half-open, from NGQDSCWDSFZCXTSGDQVC up to one year later, excluding that
        // later date.
        return ed.Date >= NGQDSCWDSFZCXTSGDQVC && ed.Date < NGQDSCWDSFZCXTSGDQVC.AddYears(1) && ed.DisbursementType == EscrowDisbursementType.MortgageInsurance;
    }
    private bool FilterPropertyTaxDisbursementInCurrentYear(EscrowDisbursement ed)
    {
        return ed.Date >= NGQDSCWDSFZCXTSGDQVC && ed.Date < NGQDSCWDSFZCXTSGDQVC.AddYears(1) && ed.DisbursementType == EscrowDisbursementType.PropertyTax;
    }
}
