/*
 * Books the extension charges for one extension account of a loan, as dated entries. Initialize
 * keeps the settings for this module's account number. setStartingDate then builds a date-sorted
 * list of charges from those settings and moves a cursor past any before minDate. Each
 * PerformTansaction call posts every pending charge dated up to forDate and advances NextDate. The
 * call order Initialize, setStartingDate, PerformTansaction is required, because the schedule is
 * built from _settings and posting does nothing until the schedule exists.
 */
using Evlatia;
using Evlatia.Scheduling;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using System;
using System.Collections.Generic;
using System.Linq;
using static Evlatia.Common;

namespace MoneylenderEntities3
{
    public class Extension : ILoanModule
    {
        /// <summary>
        /// Chooses which settings this module reads (those whose ExtensionAccountNumber equals it)
        /// and which extension account its charges post to.
        /// </summary>
        int _accountNumber;
        /// <summary>
        /// Cursor into _schedule. Entries before it are already posted or were skipped as earlier
        /// than minDate; setStartingDate and PerformTansaction both move it.
        /// </summary>
        int _index;
        LoanExtensionAccountSetting[] _settings;
        List<EX> _schedule;
        DateTime _nextDate;
        /// <summary>
        /// Upper bound for recurring dates, fixed when the object is built, so an open-ended
        /// recurrence still yields a finite list.
        /// </summary>
        DateTime _max = DateTime.Today.AddYears(100);

        /// <summary>
        /// Date of the next unposted charge, or DateTime.MaxValue when none remain; setStartingDate
        /// sets it, and so does each PerformTansaction after the schedule exists.
        /// </summary>
        public DateTime NextDate { get { return _nextDate; } }

        public Extension(int accountNumber)
        {
            _accountNumber = accountNumber;
        }

        public void PreInitialize(BalanceData engine, IPortfolioAccess access, Loan loan)
        {
        }

        /// <summary>
        /// Takes the loan's settings for this module's extension account.
        /// </summary>
        public void Initialize(BalanceData engine, IPortfolioAccess access, Loan loan)
        {
            _settings = engine.Data.ExtensionSettings.Where(setting => setting.ExtensionAccountNumber == _accountNumber).ToArray();
        }

        public void PerformTansaction(BalanceData engine, DateTime forDate)
        {
            // Before setStartingDate has run this posts nothing and leaves NextDate unchanged.
            if (_schedule == null) return;

            // Relies on the ascending sort from setStartingDate to stop at the first charge after
            // forDate. Example: with charges on Jan 1, Jan 15 and Feb 1 and forDate Jan 20, the
            // first two post, _index ends at 2 and NextDate becomes Feb 1.
            while (_index < _schedule.Count && _schedule[_index].ChargeAt <= forDate)
            {
                EX item = _schedule[_index];

                // Numbers 1 and 2 map to their own accounts; any other number, including 0, falls
                // to ExtensionAccount3.
                AccountType type = _accountNumber == 1 ? AccountType.ExtensionAccount1 : _accountNumber == 2 ? AccountType.ExtensionAccount2 : AccountType.ExtensionAccount3;

                engine.AddValue(type, item.ChargeAmount, item.ChargeAt, item.ExtensionPeriod, RecordID.LoanExtensionAccountSetting, item.Description);

                // Every charge goes to its extension account and to the ledger, but only charges
                // not flagged ChargedButNotDue also raise the amount due.
                if (!item.ChargedButNotDue)
                    engine.AddValue(AccountType.AmountDue, item.ChargeAmount, item.ChargeAt, item.ExtensionPeriod, RecordID.LoanExtensionAccountSetting, item.Description);

                engine.AddValue(AccountType.Ledger, item.ChargeAmount, item.ChargeAt, item.ExtensionPeriod, RecordID.LoanExtensionAccountSetting, item.Description);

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
        }

        public void setStartingDate(BalanceData engine, DateTime minDate, DateTime maxDate)
        {
            // Populate schedule;
            _schedule = new List<EX>();

            foreach (LoanExtensionAccountSetting setting in _settings)
            {
                if (setting.ScheduleType == ScheduleTypes.Once)
                {
                    // A one-off charge dated before minDate is left out entirely.
                    if (setting.FirstInstance >= minDate)
                    {
                        EX ex = new EX()
                        {
                            ChargeAmount = setting.Amount,
                            ChargeAt = setting.FirstInstance,                            
                            Description = setting.Description,
                            ExtensionPeriod = setting.ExtensionID,
                            ChargedButNotDue = setting.ChargedButNotDue
                        };

                        _schedule.Add(ex);
                    }
                }
                else
                {
                    // The bound is taken from maxDate and _max, so an open-ended recurrence is
                    // still limited.
                    DateTime newMaxDate = Common.Min(maxDate, _max);

                    List<DateTime> schedule = ScheduleManager.RecurringDates(setting, newMaxDate);
                    ScheduleManager.TrimDates(schedule, minDate, newMaxDate);

                    // Add each day to the schedule
                    foreach (DateTime d in schedule)
                    {
                        EX ex = new EX()
                        {
                            ChargeAmount = setting.Amount,
                            ChargeAt = d,
                            Description = setting.Description,
                            ExtensionPeriod = setting.ExtensionID,
                            ChargedButNotDue = setting.ChargedButNotDue
                        };

                        _schedule.Add(ex);
                    }
                }
            }

            // Orders by date, and by amount among charges on the same day; the posting loop
            // depends on this date order.
            _schedule = _schedule.OrderBy(p => p.ChargeAt).ThenBy(p => p.ChargeAmount).ToList();

            // Skips entries still earlier than minDate so replay starts there. An empty schedule
            // leaves _index at 0 and NextDate at MaxValue.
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
        /// One scheduled charge, copied from its setting along with its date, ready to post.
        /// </summary>
        class EX
        {
            public string Description;
            public double ChargeAmount;
            public DateTime ChargeAt;
            public Guid ExtensionPeriod;
            public bool ChargedButNotDue;
        }
    }
}
