/*
 * Records a lender's purchase discount on a loan and earns it back as principal is repaid.
 * PreInitialize hooks the calculator's payment-starting event, so PerformTansaction can post the
 * discount once, on the date setStartingDate chose. That posting is the gap between the lender's
 * share of principal and the purchase price, and it stores the resulting DiscountRatio. Initialize
 * hooks payment-applied events, and each one posts a negative amount in proportion to the
 * principal repaid. Every posting updates the account balance, writes through IPortfolioAccess and
 * appends to the shared transaction list; Unload saves the account unless the calculator has an
 * active quote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
    internal class PurchaseDiscountModule : ILoanModule
    {
        LoanLenderSetting _lenderSetting;
        LoanAccount _myAccount;
        /// <summary>
        /// The caller's own list: addTransaction appends to it, so new sortable numbers continue
        /// from the ones already there.
        /// </summary>
        List<LoanTransaction> _transactions;
        IPortfolioAccess _access;
        /// <summary>
        /// Date on which the one-time purchase discount is due; DateTime.MaxValue means it is
        /// disabled or has already been posted.
        /// </summary>
        DateTime _nextDate;
        public DateTime NextDate { get { return _nextDate; } }

        public PurchaseDiscountModule(LoanLenderSetting lenderSetting, LoanAccount myAccount, List<LoanTransaction> transactions)
        {
            _lenderSetting = lenderSetting;
            _myAccount = myAccount;
            _transactions = transactions;
        }
        #region IModule Members

        public void Initialize(LoanCalculator calc, IPortfolioAccess access, Loan loan)
        {
            _access = access;

            // Discount earnings are hooked only when there is no active quote, so payments in a
            // quote calculation post no earnings.
            if (calc.ActiveQuote == null)
            {
                calc.PaymentApplied += _paymentApplied;
            }
        }


        private void _paymentApplied(LoanCalculator calculator, double amount, DateTime date, PaymentTypes paymentType, Payment payment)
        {
            // Earns only while the account still holds discount, the payment repaid principal, the
            // ratio is a fraction in (0, 1] and the date falls within the lender's interest
            // period.
            if (_myAccount.Balance > 0 &&
                payment.Principal > 0 &&
                _lenderSetting.DiscountRatio > 0 &&
                _lenderSetting.DiscountRatio <= 1 &&
                date >= _lenderSetting.InterestBegins &&
                date <= _lenderSetting.InterestEnds)
            {
                double earned = payment.Principal * _lenderSetting.OwnershipRatio * _lenderSetting.DiscountRatio;
                // Example: principal 1000, ownership 0.5 and ratio 0.2 give 100; with only 60 left
                // on the balance, the cap posts -60 and the balance stops at 0 instead of going
                // negative.
                earned = _access.PortfolioSettings.RoundCurrency(Math.Min(earned, _myAccount.Balance));
                addTransaction(-earned, date, "Discount Earned from Payment " + payment.Description, payment.PaymentID, RecordID.Payment);
            }
        }

        public void PerformTansaction(LoanCalculator calc, DateTime actual)
        {
            if (calc.ActiveQuote != null)
            {
                _nextDate = DateTime.MaxValue;
                return;
            }
            // The exact match with NextDate means the discount posts only when a payment starts on
            // that date, and resetting NextDate afterwards limits it to once.
            if (actual == NextDate && NextDate < DateTime.MaxValue)
            {
                double lenderBalance = calc.PrincipalAccount.Balance * _lenderSetting.OwnershipRatio;
                if (lenderBalance > _lenderSetting.PurchasePrice)
                {
                    // Example: a principal balance of 10000 at ownership 0.5 gives 5000; a price
                    // of 4000 sets the ratio to 0.2 and posts +1000, which earnings on the full
                    // 5000 repaid (5000 × 0.2) use up exactly. If the share does not exceed the
                    // price, nothing posts and the ratio is unchanged.
                    _lenderSetting.DiscountRatio = 1 - _lenderSetting.PurchasePrice / lenderBalance;
                    addTransaction(_access.PortfolioSettings.RoundCurrency(lenderBalance - _lenderSetting.PurchasePrice), actual, "Purchase Discount", _lenderSetting.LoanLenderID, RecordID.LoanLenderSetting);
                    // The new ratio is saved so that _paymentApplied and later calculations use
                    // it.
                    _access.Write(_lenderSetting);
                }
                _nextDate = DateTime.MaxValue;
            }
        }

        private void addTransaction(double amount, DateTime date, string description, Guid sourceID, RecordID sourceType)
        {
            // The balance is updated before the record is built, so the transaction carries the
            // running balance after this amount.
            _myAccount.Balance = _access.PortfolioSettings.RoundCurrency(amount + _myAccount.Balance);
            var transaction = new LoanTransaction()
            {
                AccountID = _myAccount.AccountID,
                AccountBalance = _myAccount.Balance,
                Amount = amount,
                Description = description,
                SourceRecordID = sourceID,
                SourceRecordType = sourceType,
                TransactionDate = date,
                TransactionSortableNumber = _transactions.Any() ? _transactions.Max(t => t.TransactionSortableNumber) + 1 : 1
            };
            _access.Write(transaction);
            _transactions.Add(transaction);
        }

        public void PreInitialize(LoanCalculator calc, IPortfolioAccess access, Loan loan)
        {
            // Unlike PaymentApplied, this is subscribed whether or not a quote is active;
            // PerformTansaction checks the quote itself.
            calc.PaymentStarting += _paymentStarting;
        }

        private void _paymentStarting(LoanCalculator calc, double amount, DateTime date, PaymentTypes paymentType, Payment payment)
        {
            PerformTansaction(calc, date);
        }

        public void QuotePayoff(LoanCalculator calc, DateTime quoteDate, DateTime endDate, PayoffQuote quote)
        {
            
        }

        public void setStartingDate(LoanCalculator calc, DateTime startDate, DateTime endDate)
        {
            DateTime beginDate = _lenderSetting.InterestBegins;
            // With no explicit start, the loan's earliest principal payment date is used; if the
            // loan has none, beginDate stays MinValue and any later start disables the discount.
            if (beginDate == DateTime.MinValue)
            {
                var principals = _access.Matches<LoanPrincipalSetting>(pp => pp.LoanID == _lenderSetting.LoanID);
                if (principals.Any())
                {
                    beginDate = principals.Min(p => p.DatePaid);
                }
            }

            // A calculation that starts after the begin date would never reach it, so the discount
            // is disabled for this run.
            if (startDate > beginDate)
            {
                _nextDate = DateTime.MaxValue;
                return;
            }
            _nextDate = beginDate;
        }


        public void Unload(LoanCalculator calc, IPortfolioAccess access)
        {
            calc.PaymentStarting -= _paymentStarting;
            // Quote runs leave the stored account untouched.
            if (calc.ActiveQuote != null)
            {
                return;
            }
            access.Write(_myAccount);
        }
        #endregion
    }
}
