/*
 * Tracks pending late-payment checks for a loan and posts late fees when a check falls due. When
 * the loan bills an amount due from a regular payment, Overall_BalanceComputed queues one LoanLate
 * for each fee setting whose window covers that due date. PerformTansaction later drains every
 * queued check whose late date has arrived, asks CheckNoFees whether payments waive it, and posts
 * any fee through AddLateFee. Recurring fee types queue their own next check. PreInitialize must
 * run first because every later step reads _portfolio, and Initialize subscribes to balance events
 * that Unload removes.
 */
using MoneylenderEntities3.Records;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3.Calculator
{
    /// <summary>
    /// Version of late fees modified so that you can have conditional late fees.
    /// </summary>
    public class LateFeesv2 : ILoanModule
    {
        int feesCheck;
        /// <summary>
        /// The loan's fee settings. PerformTansaction writes FinalSettlementLateDate onto the
        /// setting it just charged, so the recurring types can tell whether a late date was already
        /// handled.
        /// </summary>
        List<LoanLateFeeSetting> _fees;
        /// <summary>
        /// Grace days used when a fee setting leaves its own grace as int.MinValue.
        /// </summary>
        int _defaultGrace;
        /// <summary>
        /// Raised once for each check that is not waived, even when no fee is then posted, and
        /// reset to 0 by each waived check. IncrementalIncreasingFee multiplies by it, so a 10 fee
        /// on the third straight late check charges 30.
        /// </summary>
        int _consecutiveLates;
        IPortfolioAccess _portfolio;
        /// <summary>
        /// Pending checks in insertion order, not sorted by date; NextDate and PerformTansaction
        /// search the whole list.
        /// </summary>
        List<LoanLate> _loanLates = new List<LoanLate>();
        private DateTime _nextDateDt = DateTime.MinValue;
        /// <summary>
        /// MaxValue while the loan is open. Amounts due after it queue nothing, and setStartingDate
        /// ignores due dates on or after it.
        /// </summary>
        private DateTime _finalDateDt = DateTime.MaxValue;

        /// <summary>
        /// The next date at which a transaction will be generated.
        /// </summary>
        public DateTime NextDate { get {
                // The earliest pending late date. With no checks it returns MaxValue, so the
                // caller sees nothing scheduled.
                if(_loanLates.Count > 0)
                {
                    return _loanLates.Min(x => x.LateDate);
                }
                else
                {
                    return DateTime.MaxValue;
                }
            } }

        /// <summary>
        /// Gives the module access to the current portfolio.
        /// </summary>
        /// <param name="sender">The loan.</param>
        /// <param name="portfolio">The portfolio.</param>
        /// <param name="cl">The loan record.</param>
        public void PreInitialize(LoanCore sender, IPortfolioAccess portfolio, Loan cl)
        {
            // Stored first because the event handler, the fee checks and QuotePayoff all read
            // portfolio settings through it.
            _portfolio = portfolio;
        }

        /// <summary>
        /// Takes the loan's late fee settings and grace period (int.MinValue on the loan means the
        /// portfolio's), stops late fees at the closing date of a closed loan, and listens for the
        /// amounts due that the regular payments bill.
        /// </summary>
        public void Initialize(LoanCore sender, IPortfolioAccess portfolio, Loan cl)
        {
            _fees = sender.Data.LateFees;
            // int.MinValue on the loan means it has no grace of its own, so the portfolio grace is
            // used.
            _defaultGrace = cl.GracePeriod == int.MinValue ? portfolio.PortfolioSettings.GracePeriod : cl.GracePeriod;
            if (cl.Closed != LoanClosedStatuses.Open) _finalDateDt = cl.ClosedDate;
            sender.BalanceComputed += Overall_BalanceComputed;
        }

        /// <summary>
        /// Reacts only to AmountDue postings from regular payments. Each fee setting active on the
        /// due date gets its own check, so two overlapping settings yield two checks for the same
        /// payment.
        /// </summary>
        void Overall_BalanceComputed(LoanCore sender, AccountType type, double amount, DateTime date, RecordID forID, Guid forRecord)
        {
            if (forID != RecordID.LoanPaymentSetting || type != AccountType.AmountDue) return;
            if (date > _finalDateDt) return;
            foreach (LoanLateFeeSetting f in _fees)
            {
                if (f.EffectiveDate <= date && f.FinalDate >= date)
                {
                    int grace = _defaultGrace;
                    // A due date of Mar 1 with a grace of 10 gives a late date of Mar 11.
                    if (f.GracePeriod != int.MinValue) grace = f.GracePeriod;
                    LoanLate l = new LoanLate() { LateDate = date.AddDays(grace), DueDate = date, PaymentAmount = amount, FeeSetting = f };
                    // Subtracting days from MinValue would throw, so that case and any other
                    // failure of the subtraction fall back to MinValue. The forgiveness date is
                    // how far back CheckNoFees scans transactions.
                    if (date == DateTime.MinValue)
                    {
                        l.ForgivenessDate = DateTime.MinValue;
                    } else {
                        try
                        {
                            l.ForgivenessDate = date.AddDays(-_portfolio.PortfolioSettings.FutureDaysforAmountDue);
                        }
                        catch
                        {
                            l.ForgivenessDate = DateTime.MinValue;
                        }
                    }

                    // A Saturday late date moves 2 days and a Sunday 1 day, so both land on
                    // Monday; the Sunday test cannot fire after a Saturday shift.
                    if (f.FeeType == LateFeeTypes.PerDiemWeekdays)
                    {
                        if (l.LateDate.DayOfWeek == DayOfWeek.Saturday) l.LateDate = l.LateDate.AddDays(2);
                        if (l.LateDate.DayOfWeek == DayOfWeek.Sunday) l.LateDate = l.LateDate.AddDays(1);
                    }

                    _loanLates.Add(l);
                }
            }
        }

        /// <summary>
        /// Performs a late fee transaction for on the next date.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="currentDate">The current date.</param>
        public void PerformTansaction(LoanCore sender, DateTime currentDate)
        {
            // Loops until no check is due on or before currentDate. Checks queued during the loop
            // count too, so a per-diem chain that starts in the past posts one fee per day up to
            // currentDate in a single call.
            DateTime loanLateMax = currentDate;
            if(_loanLates == null)
            {
                return;
            }
            while (_loanLates.Any(x => x.LateDate <= loanLateMax))
            {
                // All five lookups use the same predicate on an unchanged list, so they read the
                // same entry, which is then removed.
                DateTime date = _loanLates.First(x => x.LateDate <= loanLateMax).DueDate;
                DateTime lDate = _loanLates.First(x => x.LateDate <= loanLateMax).LateDate;
                DateTime forgiveness = _loanLates.First(x => x.LateDate <= loanLateMax).ForgivenessDate;
                double amount = _loanLates.First(x => x.LateDate <= loanLateMax).PaymentAmount;
                LoanLateFeeSetting fee = _loanLates.First(x => x.LateDate <= loanLateMax).FeeSetting;
                _loanLates.Remove(_loanLates.First(x => x.LateDate <= loanLateMax));

                // UsePortfolio uses the portfolio's flag. Otherwise only an explicit True waives.
                // The percent below is taken from the fee only when it is explicitly True, and
                // from the portfolio in every other case.
                bool noFeesWithReg = fee.NoLateFeeIfRegPayment == NoLateFeeIfRegPayment.UsePortfolio ? _portfolio.PortfolioSettings.NoLateFeeIfRegPaymentReceived : fee.NoLateFeeIfRegPayment == NoLateFeeIfRegPayment.True;
                int percentForNoFees = _portfolio.PortfolioSettings.NoLateFeeIfPaymentPercent;
                if (fee.NoLateFeeIfRegPayment == NoLateFeeIfRegPayment.True) percentForNoFees = fee.NoLateFeeIfPaymentPercent;
                // A true result waives the fee and breaks the run of consecutive lates.
                if (!CheckNoFees(sender, forgiveness, date, lDate, amount, noFeesWithReg, percentForNoFees))
                {
                    _consecutiveLates++;
                    // The window is checked again at the late date. A setting ending Mar 31 with a
                    // due date of Mar 28 and 10 days grace gives a late date of Apr 7, so no fee
                    // is charged, though the counter has already risen.
                    if (fee.EffectiveDate <= lDate && fee.FinalDate >= lDate && sender.DollarBalance.Balance >= fee.TriggerThreshhold)
                    {
                        switch (fee.FeeType)
                        {
                            case LateFeeTypes.FixedAmount:
                                AddLateFee(sender, lDate, fee.FeeAmount, fee.LateFeeID, fee.AlwaysEarnsInterest, fee.FeesAreNotDue);
                                break;
                            case LateFeeTypes.PercentOfRegularPayment:
                                // FeeAmount is a percent of the billed payment: 5 on a payment of
                                // 200 gives 10.
                                AddLateFee(sender, lDate, fee.FeeAmount / 100 * amount, fee.LateFeeID, fee.AlwaysEarnsInterest, fee.FeesAreNotDue);
                                break;
                            case LateFeeTypes.PercentAmountDue:
                                {
                                    // Starts from the balance after the last transaction on the
                                    // due date and lowers it by each negative transaction strictly
                                    // between the due and late dates. A balance of 300 and a -100
                                    // credit leave 200, so 5 percent gives 10. With no transaction
                                    // on the due date, no fee is posted.
                                    LoanTransaction prevTransaction = sender.Transactions.LastOrDefault(x => x.TransactionDate == date);
                                    if (prevTransaction != null)
                                    {
                                        double nextAmount = prevTransaction.AccountBalance;
                                        nextAmount += sender.Transactions.Where(x => x.TransactionDate > date && x.TransactionDate < lDate && x.Amount < 0).Sum(x => x.Amount);
                                        if (nextAmount > 0)
                                        {
                                            AddLateFee(sender, lDate, (nextAmount * fee.FeeAmount / 100), fee.LateFeeID, fee.AlwaysEarnsInterest, fee.FeesAreNotDue);
                                        }
                                    }
                                }
                                break;
                            case LateFeeTypes.IncrementalIncreasingFee:
                                AddLateFee(sender, lDate, fee.FeeAmount * _consecutiveLates, fee.LateFeeID, fee.AlwaysEarnsInterest, fee.FeesAreNotDue);
                                break;
                            case LateFeeTypes.PerDiemFee:
                                // Skips a late date already charged for this setting and stops the
                                // chain more than two months past today. Otherwise it queues the
                                // next day's check and then charges today's fee.
                                if (fee.FinalSettlementLateDate == lDate || lDate > DateTime.Today.AddMonths(2)) break;
                                LoanLate newLoanLate = new LoanLate() { DueDate = date, LateDate = lDate.AddDays(1), ForgivenessDate = forgiveness, PaymentAmount = amount, FeeSetting = fee };
                                _loanLates.Add(newLoanLate);

                                AddLateFee(sender, lDate, fee.FeeAmount, fee.LateFeeID, fee.AlwaysEarnsInterest, fee.FeesAreNotDue);
                                fee.FinalSettlementLateDate = lDate;
                                break;
                            case LateFeeTypes.PerDiemWeekdays:
                                {
                                    if (fee.FinalSettlementLateDate == lDate || lDate > DateTime.Today.AddMonths(2)) break;
                                    // The next day is shifted off the weekend the same way as in
                                    // the event handler, so weekday per-diem fees land only on
                                    // Monday through Friday.
                                    LoanLate ln = new LoanLate() { DueDate = date, LateDate = lDate.AddDays(1), ForgivenessDate = forgiveness, PaymentAmount = amount, FeeSetting = fee };
                                    if (ln.LateDate.DayOfWeek == DayOfWeek.Saturday) ln.LateDate = ln.LateDate.AddDays(2);
                                    if (ln.LateDate.DayOfWeek == DayOfWeek.Sunday) ln.LateDate = ln.LateDate.AddDays(1);
                                    _loanLates.Add(ln);

                                    AddLateFee(sender, lDate, fee.FeeAmount, fee.LateFeeID, fee.AlwaysEarnsInterest, fee.FeesAreNotDue);
                                    fee.FinalSettlementLateDate = lDate;
                                    break;
                                }
                            case LateFeeTypes.MonthlyRecurring:
                                {
                                    // Repeats monthly for up to 13 months ahead. AddMonths clamps
                                    // to the month's last day, so a late date of Jan 31 becomes
                                    // Feb 28 or 29, and later months keep that day.
                                    if (fee.FinalSettlementLateDate == lDate || lDate > DateTime.Today.AddMonths(13)) break;
                                    LoanLate ln = new LoanLate() { DueDate = date, LateDate = lDate.AddMonths(1), ForgivenessDate = forgiveness, PaymentAmount = amount, FeeSetting = fee };
                                    _loanLates.Add(ln);

                                    AddLateFee(sender, lDate, fee.FeeAmount, fee.LateFeeID, fee.AlwaysEarnsInterest, fee.FeesAreNotDue);
                                    fee.FinalSettlementLateDate = lDate;
                                    break;
                                }
                        }
                    }
                }
                else
                {
                    _consecutiveLates = 0;
                }
            }
        }
        /// <summary>
        /// Adds a late fee to the portfolio.
        /// </summary>
        /// <param name="hp"></param>
        /// <param name="latefeeDate"></param>
        /// <param name="amount"></param>
        void AddLateFee(LoanCore hp, DateTime latefeeDate, double amount, Guid lateFeeSettingId, bool alwaysEarnsInterest, bool feesAreNotDue)
        {
            // Rounded once so every account below gets the same amount.
            amount = _portfolio.PortfolioSettings.RoundAmount(amount);
            // Fees and Ledger always get the amount. AmountDue gets it unless the fees are not
            // due, and the two interest accounts get it only when the fee earns interest. Each
            // entry carries RecordID.LoanLateFeeSetting, the same record type QuotePayoff selects
            // on.
            hp.SetOverallBalance(AccountType.Fees, amount, latefeeDate, lateFeeSettingId, RecordID.LoanLateFeeSetting, "Late Fee");
            if (!feesAreNotDue)
                hp.SetOverallBalance(AccountType.AmountDue, amount, latefeeDate, lateFeeSettingId, RecordID.LoanLateFeeSetting, "Late Fee");
            if (alwaysEarnsInterest)
            {
                hp.SetOverallBalance(AccountType.InterestBearing, amount, latefeeDate, lateFeeSettingId, RecordID.LoanLateFeeSetting, "Late Fee");
                hp.SetOverallBalance(AccountType.InterestFees, amount, latefeeDate, lateFeeSettingId, RecordID.LoanLateFeeSetting, "Late Fee");
            }
            hp.SetOverallBalance(AccountType.Ledger, amount, latefeeDate, lateFeeSettingId, RecordID.LoanLateFeeSetting, "Late Fee");
        }

        /// <summary>
        /// Checks the no fees.
        /// </summary>
        /// <param name="hp">The hp.</param>
        /// <param name="forgivenessDate">The forgiveness date.</param>
        /// <param name="dueDate">The due date.</param>
        /// <param name="lateDate">The late date.</param>
        /// <param name="originalPaymentAmount">The original payment amount.</param>
        /// <param name="noLateFeesIfRegPayment">if set to <c>true</c> [no late fees if reg payment].</param>
        /// <returns></returns>
        bool CheckNoFees(LoanCore hp, DateTime forgivenessDate, DateTime dueDate, DateTime lateDate, double originalPaymentAmount, bool noLateFeesIfRegPayment, int percentForNoFees)
        {
            // Returns true when the fee should be waived. It starts from the current dollar
            // balance, so a balance of zero or less always waives.
            double startingLateFeeAmount = hp.DollarBalance.Balance;
            if (startingLateFeeAmount <= 0) return true;
            bool calculateGrace = noLateFeesIfRegPayment && hp.RecordConfig.HasDueDates;
            if (calculateGrace)
            {
                // Removes the balance that stood before the last regular billing on or before the
                // due date, leaving what has been billed since. Later billings up to the late date
                // are then taken off too.
                LoanTransaction startingPaymentTransaction = hp.Transactions.LastOrDefault(x => x.TransactionDate <= dueDate && x.SourceRecordType == RecordID.LoanPaymentSetting);
                double ignoreLater = 0;
                if (startingPaymentTransaction != null)
                {
                    startingLateFeeAmount -= startingPaymentTransaction.AccountBalance - startingPaymentTransaction.Amount;
                    ignoreLater = startingPaymentTransaction.Amount;
                }
                double valueAdded = hp.Transactions.Where(x => x.TransactionDate > dueDate && x.TransactionDate <= lateDate && x.SourceRecordType == RecordID.LoanPaymentSetting).Sum(x => x.Amount);
                startingLateFeeAmount -= valueAdded;
                // A balance of 500 and a last billing of 200 that took the balance to 450 leave
                // 250. With a percent of 90 the limit is 200 × 10 / 100 = 20, so 250 is not
                // waived.
                if (startingLateFeeAmount <= ignoreLater * (100 - percentForNoFees) / 100) //If we have fully paid the adjusted amount with late fee offset
                {
                    return true;
                }
            }
            bool foundStart = false;
            // Scans newest to oldest and stops at the forgiveness date. Until it reaches a
            // transaction dated exactly on the due date, it keeps the lowest balance seen on or
            // after that date.
            for (int i = hp.Transactions.Count - 1; i >= 0; i--)
            {
                LoanTransaction ts = hp.Transactions[i];
                if (ts.TransactionDate < forgivenessDate) break;
                if (ts.TransactionDate >= dueDate && !foundStart)
                {
                    startingLateFeeAmount = Math.Min(startingLateFeeAmount, ts.AccountBalance);
                    if (ts.TransactionDate == dueDate) foundStart = true;
                } else if(!_portfolio.PortfolioSettings.UnpaidFeesAlwaysCauseLateFees &&  ts.SourceRecordType == RecordID.LoanOtherFeeSetting)
                {
                    startingLateFeeAmount -= ts.Amount;
                }
            }
            if (_portfolio.PortfolioSettings.LenientLateFees)
            {
                // A lenient portfolio waives when what remains is at most a quarter of the billed
                // payment: up to 50 on a payment of 200.
                return startingLateFeeAmount <= (originalPaymentAmount * 0.25);
            }
            return (startingLateFeeAmount <= 0);
        }

        /// <summary>
        /// Detaches the module from the loan's balance events.
        /// </summary>
        /// <param name="cl">The cl.</param>
        /// <param name="_loanPortfolio">The loan portfolio.</param>
        public void Unload(LoanCore cl, IPortfolioAccess _loanPortfolio)
        {
            // Matches the subscription made in Initialize, so the module stops queuing checks.
            cl.BalanceComputed -= Overall_BalanceComputed;
        }

        /// <summary>
        /// Removes late fees between today and the payoff date from a payoff quote when requested.
        /// </summary>
        /// <param name="hp">The hp.</param>
        /// <param name="date">The date.</param>
        /// <param name="payoffDate">The payoff date.</param>
        /// <param name="quote">The payoff quote.</param>
        public void QuotePayoff(LoanCore hp, DateTime date, DateTime payoffDate, PayoffQuote quote)
        {
            if (!quote.SkipFutureLateFees) return;
            // Sums late-fee transactions dated from today through the payoff date and takes them
            // off both the overall balance and the fees, rounding each result.
            double futureFees = hp.AllTransactions.Where(x => x.TransactionDate >= DateTime.Today && x.TransactionDate <= payoffDate && x.SourceRecordType == RecordID.LoanLateFeeSetting).Sum(x => x.Amount);
            quote.OverallBalance = _portfolio.PortfolioSettings.RoundAmount(quote.OverallBalance - futureFees);
            quote.Fees = _portfolio.PortfolioSettings.RoundAmount(quote.Fees - futureFees);
        }

        /// <summary>
        /// Sets the starting date of the portfolio amortization.
        /// </summary>
        /// <param name="hp">The hp.</param>
        /// <param name="date">The date.</param>
        public void setStartingDate(LoanCore hp, DateTime date, DateTime maxDate)
        {
            // Seeds checks for the last due date before the start date, whose grace may still run
            // past the start.
            if (!hp.RecordConfig.HasDueDates) return;
            DateTime lastDate = hp.RecordConfig.DueDates.LastOrDefault(x => x < date);
            // LastOrDefault gives MinValue when no due date precedes the start, and that case is
            // skipped.
            if (lastDate > DateTime.MinValue && lastDate < _finalDateDt)
            {
                // The outer test uses the default grace, while each check uses its setting's
                // grace. A due date of Mar 1 with 10 days qualifies for a start of Mar 5, but a
                // setting with 3 days gives Mar 4 and is dropped.
                if (lastDate.AddDays(_defaultGrace) >= date)
                {
                    //Find the fees most applicable to this lastDate.
                    foreach (LoanLateFeeSetting f in _fees)
                    {
                        if (f.EffectiveDate <= lastDate && f.FinalDate >= lastDate)
                        {
                            int grace = _defaultGrace;
                            if (f.GracePeriod != int.MinValue) grace = f.GracePeriod;
                            LoanLate l = new LoanLate() { LateDate = lastDate.AddDays(grace), DueDate = lastDate, FeeSetting = f, ForgivenessDate = lastDate.AddDays(-_portfolio.PortfolioSettings.FutureDaysforAmountDue) };
                            // The billed amount comes from the regular payment posted on that due
                            // date, or 0 if none was posted.
                            LoanTransaction ts = hp.Transactions.LastOrDefault(x => x.TransactionDate == lastDate && x.SourceRecordType == RecordID.LoanPaymentSetting);
                            if (ts == null)
                            {
                                l.PaymentAmount = 0;
                            }
                            else
                            {
                                l.PaymentAmount = ts.Amount;
                            }
                            if (l.LateDate >= date)
                            {
                                _loanLates.Add(l);
                            }
                                
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One pending check: the due date, the date it turns late, how far back to look for
        /// payments, the billed amount and the fee setting that raised it.
        /// </summary>
        private class LoanLate
        {
            private DateTime _lateDate;
            private DateTime _dueDate;
            private double _payment;
            private DateTime _forgive;
            private LoanLateFeeSetting _fee;

            public DateTime LateDate
            {
                get
                {
                    return _lateDate;
                }

                set
                {
                    _lateDate = value;
                }
            }

            public DateTime DueDate
            {
                get
                {
                    return _dueDate;
                }

                set
                {
                    _dueDate = value;
                }
            }

            public double PaymentAmount
            {
                get
                {
                    return _payment;
                }

                set
                {
                    _payment = value;
                }
            }

            public DateTime ForgivenessDate
            {
                get
                {
                    return _forgive;
                }

                set
                {
                    _forgive = value;
                }
            }

            public LoanLateFeeSetting FeeSetting
            {
                get
                {
                    return _fee;
                }

                set
                {
                    _fee = value;
                }
            }
        }
    }
}
