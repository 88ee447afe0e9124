/*
 * Moves the accrued interest balance into principal on a recurring schedule. Initialize records
 * the loan, its origination date and its schedule type, and a compounding loan gets no schedule.
 * setStartingDate must run next: it builds the capitalization dates for the window and sets
 * nextDate. PerformTansaction then capitalizes once the given date reaches nextDate and moves on
 * to the next scheduled date. NextDate returns DateTime.MaxValue when no capitalization is
 * pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Evlatia;
using Evlatia.Scheduling;

using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
    public class CapitalizeInterestModule : ILoanModule
    {
        /// <summary>
        /// Date of the next pending capitalization; DateTime.MaxValue means none is pending.
        /// </summary>
        private DateTime nextDate;

        public DateTime NextDate
        {
            get { return nextDate; }
        }

        private List<DateTime> capitalizeDates;
        private int dateIndex;
        private DateTime originationDate;
        private ScheduleTypes scheduleType;
        private Guid loanID = Guid.Empty;

        public void Initialize(IPersistence persistence, IPortfolioAccess portfolio, Loan loan)
        {
            loanID = loan.LoanID;

            originationDate = loan.OriginationDate.Date;
            scheduleType = loan.CapitalizeInterestSchedule;

            // Setting None makes setStartingDate skip building a schedule.
            if (loan.CompoundingInterest)
            {
                scheduleType = ScheduleTypes.None;
            }
        }

        public void PerformTansaction(IPersistence persistence, DateTime date)
        {
            // Postings carry nextDate rather than date, so a late call still books the entry on
            // its scheduled day.
            if (date >= nextDate)
            {
                //  Capitalize the interest
                Double interest = persistence.InterestAccount.Balance;

                // A zero or negative interest balance posts nothing, but the schedule still
                // advances below.
                if (interest > 0)
                {
                    // For a balance of 12.50 this posts -12.50 to Interest and +12.50 to both
                    // Principal and InterestBearing.
                    persistence.AddTransaction(AccountType.Interest, -interest, nextDate, loanID, RecordID.Loan, "Capitalizing Interest");
                    persistence.AddTransaction(AccountType.Principal, interest, nextDate, loanID, RecordID.Loan, "Capitalizing Interest");
                    persistence.AddTransaction(AccountType.InterestBearing, interest, nextDate, loanID, RecordID.Loan, "Capitalizing Interest");
                }

                nextDate = DateTime.MaxValue;

                // Skips every date on or before date, so several missed dates collapse into one
                // capitalization: with dates Jan 1, Feb 1 and Mar 1 and date Feb 15, nextDate
                // becomes Mar 1.
                while (dateIndex < capitalizeDates.Count)
                {
                    if (capitalizeDates[dateIndex] > date)
                    {
                        nextDate = capitalizeDates[dateIndex];
                        break;
                    }

                    dateIndex++;
                }
            }
        }

        public void PreInitialize(IPersistence persistence, IPortfolioAccess portfolio, Loan loan)
        {
        }

        public void QuotePayoff(IPersistence persistence, DateTime quoteDate, DateTime payoffDate, ILoanTransaction transaction)
        {
        }

        public void setStartingDate(IPersistence persistence, DateTime startDate, DateTime endDate)
        {
            // With no schedule, nextDate stays MaxValue and capitalizeDates is not built.
            if (scheduleType == ScheduleTypes.None || scheduleType == ScheduleTypes.Unknown)
            {
                nextDate = DateTime.MaxValue;
                return;
            }

            ScheduleEventSource schedule = new ScheduleEventSource();

            schedule.ScheduleType = scheduleType;
            // The schedule is anchored at origination and then narrowed by startDate and endDate,
            // so the dates follow the loan's own cycle whatever the window start.
            schedule.FirstInstance = originationDate;

            schedule.NoEnd = ScheduleEndTypes.NoEnd;
            schedule.LastInstance = endDate;

            capitalizeDates = ScheduleManager.GetScheduleDates((ISchedule)schedule, endDate);
            ScheduleManager.FilterDates(capitalizeDates, startDate, endDate);

            // If filtering leaves no dates, nextDate is MaxValue, so nothing is capitalized.
            dateIndex = 0;
            nextDate = DateTime.MaxValue;
            if (capitalizeDates.Any())
            {
                nextDate = capitalizeDates[0];
            }
        }

        public void Unload(IPersistence persistence, IPortfolioAccess portfolio)
        {
        }
    }
}
