/*
 * Books a loan's other fees as dated entries and quotes the fees owed at closing. PreInitialize
 * keeps the portfolio access, which QuotePayoff uses for formatting and rounding. Initialize takes
 * the fee settings and the loan's closed status and date. setStartingDate builds a date-sorted
 * charge list: one-off and recurring fees from their schedules, plus, only for a loan that is not
 * open, each paid-at-closing fee on the closing date. PerformTansaction then posts the pending
 * charges dated up to forDate, the same way the extension module does. QuotePayoff reads the
 * settings directly and ignores the schedule.
 */
using Evlatia;
using Evlatia.Scheduling;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using static Evlatia.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3
{
    public class OtherFees : ILoanModule
    {
        /// <summary>
        /// Cursor into _schedule marking the first charge not yet posted.
        /// </summary>
        int _index;
        LoanOtherFeeSettings[] _settings;
        List<EX> _schedule;
        DateTime _nextDate;
        /// <summary>
        /// Kept from PreInitialize; QuotePayoff needs it, so it fails if PreInitialize was never
        /// called.
        /// </summary>
        IPortfolioAccess _access;
        /// <summary>
        /// True for any closed status other than Open; only then do paid-at-closing fees enter the
        /// schedule.
        /// </summary>
        bool _applyClosingFees;
        DateTime _closingDate;
        /// <summary>
        /// Upper bound for recurring fee dates, fixed when the object is built.
        /// </summary>
        DateTime _max = DateTime.Today.AddYears(100);

        public DateTime NextDate { get { return _nextDate; } }

        public void PreInitialize(BalanceData engine, IPortfolioAccess access, Loan loan)
        {
            _access = access;
        }

        /// <summary>
        /// Takes the loan's fee settings; fees paid at closing are booked once the loan is closed,
        /// on its closing date.
        /// </summary>
        public void Initialize(BalanceData engine, IPortfolioAccess access, Loan loan)
        {
            _settings = engine.Data.OtherFees.ToArray();
            _applyClosingFees = loan.Closed != LoanClosedStatuses.Open;
            _closingDate = loan.ClosedDate;
        }

        public void PerformTansaction(BalanceData engine, DateTime forDate)
        {
            // Posts nothing until setStartingDate has built the schedule.
            if (_schedule == null) return;

            // Stops at the first charge dated after forDate, which is correct only because the
            // schedule is sorted by date.
            while (_index < _schedule.Count && _schedule[_index].ChargeAt <= forDate)
            {
                EX item = _schedule[_index];

                // Fees and the ledger always receive the charge. The amount due gets it unless the
                // fee is flagged ChargedButNotDue.
                engine.AddValue(AccountType.Fees, item.ChargeAmount, item.ChargeAt, item.SettingID, RecordID.LoanOtherFeeSetting, item.Description);

                if (!item.ChargedButNotDue)
                    engine.AddValue(AccountType.AmountDue, item.ChargeAmount, item.ChargeAt, item.SettingID, RecordID.LoanOtherFeeSetting, item.Description);

                // A fee flagged to always earn interest also goes into the interest-bearing
                // balance and is tracked under InterestFees.
                if (item.AlwaysEarnsInterest)
                {
                    engine.AddValue(AccountType.InterestBearing, item.ChargeAmount, item.ChargeAt, item.SettingID, RecordID.LoanOtherFeeSetting, item.Description);
                    engine.AddValue(AccountType.InterestFees, item.ChargeAmount, item.ChargeAt, item.SettingID, RecordID.LoanOtherFeeSetting, item.Description);
                }

                engine.AddValue(AccountType.Ledger, item.ChargeAmount, item.ChargeAt, item.SettingID, RecordID.LoanOtherFeeSetting, item.Description);

                _index++;
            }

            if (_index == _schedule.Count) _nextDate = DateTime.MaxValue;
            else _nextDate = _schedule[_index].ChargeAt;
        }

        public void Unload(BalanceData engine, IPortfolioAccess access)
        {
        }

        public void QuotePayoff(BalanceData engine, DateTime start, DateTime end, PayoffComponents quote)
        {
            // The quote is reset first, so repeat calls do not pile up totals.
            quote.ClosingFees = 0.0;
            quote.ItemizedClosingFees = "";

            // Every paid-at-closing fee is counted, whether or not the loan is already closed.
            // Example: fees of 10 and 5 produce a total of RoundCurrency(15) and two lines, each
            // an amount, " - " and the description.
            foreach (LoanOtherFeeSettings fee in _settings.Where(p => p.PaidAtClosing))
            {
                quote.ClosingFees += fee.FeeAmount;
                quote.ItemizedClosingFees += _access.PortfolioSettings.MoneyFormat(fee.FeeAmount) + " - " + fee.Description + "\r\n";
            }

            // The total is rounded only once, after summing, so the itemized lines show the
            // unrounded amounts as formatted by MoneyFormat.
            quote.ClosingFees = _access.PortfolioSettings.RoundCurrency(quote.ClosingFees);
            // Trim removes the trailing line break after the last item; with no closing fees the
            // text stays empty.
            quote.ItemizedClosingFees = quote.ItemizedClosingFees.Trim();
        }

        public void setStartingDate(BalanceData engine, DateTime minDate, DateTime maxDate)
        {
            // Populate schedule;
            _schedule = new List<EX>();

            foreach (LoanOtherFeeSettings setting in _settings)
            {
                if (setting.PaidAtClosing)
                {
                    // A closing fee is set only with amount, date and description, so its flags
                    // stay false: it counts toward the amount due and never earns interest.
                    if (_applyClosingFees)
                    {
                        // Add the closing fee
                        _schedule.Add(new EX()
                        {
                            ChargeAmount = setting.FeeAmount,
                            ChargeAt = _closingDate,
                            Description = setting.Description
                        });
                    }
                }
                else
                {
                    if (setting.ScheduleType == ScheduleTypes.Once)
                    {
                        // A one-off fee dated before minDate is left out.
                        if (setting.FirstInstance >= minDate)
                        {
                            EX ex = new EX()
                            {
                                ChargeAmount = setting.FeeAmount,
                                ChargeAt = setting.FirstInstance,
                                Description = setting.Description,
                                SettingID = setting.FeeSettingID,
                                AlwaysEarnsInterest = setting.AlwaysEarnsInterest,
                                ChargedButNotDue = setting.ChargedButNotDue
                            };

                            _schedule.Add(ex);
                        }
                    }
                    else
                    {
                        // The recurrence is bounded by maxDate and the _max ceiling.
                        DateTime newMaxDate = Common.Min(maxDate, _max);

                        List<DateTime> schedule = ScheduleManager.RecurringDates(setting, newMaxDate);
                        ScheduleManager.TrimDates(schedule, minDate, newMaxDate);

                        // Add each day to the schedule
                        foreach (DateTime d in schedule)
                        {
                            EX ex = new EX()
                            {
                                ChargeAmount = setting.FeeAmount,
                                ChargeAt = d,
                                Description = setting.Description,
                                SettingID = setting.FeeSettingID,
                                AlwaysEarnsInterest = setting.AlwaysEarnsInterest,
                                ChargedButNotDue = setting.ChargedButNotDue
                            };

                            _schedule.Add(ex);
                        }
                    }
                }
            }

            // Sorts by date, then by amount within a day, so that posting can advance in date
            // order.
            _schedule = _schedule.OrderBy(p => p.ChargeAt).ThenBy(p => p.ChargeAmount).ToList();

            // Skips charges before minDate. This includes a closing fee whose closing date is
            // earlier than minDate, which therefore never posts.
            for (_index = 0; _index < _schedule.Count && _schedule[_index].ChargeAt < minDate; _index++) ;

            if (_index == _schedule.Count)
            {
                _nextDate = DateTime.MaxValue;
            }
            else
            {
                _nextDate = _schedule[_index].ChargeAt;
            }
        }

        /// <summary>
        /// One scheduled fee charge with the flags that decide which accounts it posts to.
        /// </summary>
        class EX
        {
            public string Description;
            public double ChargeAmount;
            public DateTime ChargeAt;
            public Guid SettingID;
            public bool AlwaysEarnsInterest;
            public bool ChargedButNotDue;
        }
    }
}
