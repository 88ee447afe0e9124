/*
 * Posts a loan's principal disbursements, and a charge-off for a loan closed unsatisfied, to the
 * Principal, InterestBearing and Ledger accounts as the calculation date passes them. Initialize
 * captures the disbursement list and the charge-off date, and setStartingDate then places the read
 * position at the window start. Each PerformTansaction posts everything now due. It then sets
 * nextDate to the earlier of the next disbursement date and any pending charge-off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evlatia;
using MoneylenderEntities3.Records;
using Evlatia.Scheduling;

namespace MoneylenderEntities3.Calculator {
    public class PrincipalModule : ILoanModule {
        /// <summary>
        /// Index of the first disbursement not yet posted; the scans stop at the first later-dated
        /// entry.
        /// </summary>
        private int principalIndex;
        private List<LoanPrincipalSetting> principalSettings;
        private DateTime nextDate;
        private Double chargeOffAmount;
        private Guid loanID;

        public DateTime NextDate {
            get { return nextDate; }
        }

        public void PreInitialize(IPersistence persistence, IPortfolioAccess portfolio, Loan loan) {
        }

        /// <summary>
        /// Takes the loan's disbursements and, for a loan closed unsatisfied, its charge-off on the
        /// closing date.
        /// </summary>
        public void Initialize(IPersistence persistence, IPortfolioAccess portfolio, Loan loan) {
            loanID = loan.LoanID;
            principalSettings = persistence.Data.Principal;
            chargeOffAmount = loan.ChargeOffAmount;
            // A charge-off is pending only when the loan is closed unsatisfied with a nonzero
            // amount; otherwise MaxValue means none.
            chargeOffDate = loan.Closed == LoanClosedStatuses.Unsatisfied && chargeOffAmount != 0 ? loan.ClosedDate : System.DateTime.MaxValue;
        }

        public void PerformTansaction(IPersistence persistence, DateTime date) {
            if (date < nextDate) {
                return;
            }

            // Posts every disbursement dated on or before date, each at its own DatePaid.
            while (principalIndex < principalSettings.Count && principalSettings[principalIndex].DatePaid <= date) {
                LoanPrincipalSetting setting = principalSettings[principalIndex];
                
                String description = "Principal Disbursed";
     
                // A null or empty description falls back to the default text.
                if (null != setting.Description && setting.Description.Length > 0)
                {
     
                    description = setting.Description;
                }

                PostPrincipal(persistence, setting.PrincipalAmount, setting.DatePaid, setting.LoanPrincipalID, RecordID.LoanPrincipalSetting, description);

                principalIndex++;
            }

            // Posted once, negated: a ChargeOffAmount of 500 posts -500 to each account. Clearing
            // the date afterwards keeps it from posting again.
            if (chargeOffDate <= date) {
                PostPrincipal(persistence, -chargeOffAmount, chargeOffDate, loanID, RecordID.Loan, "Charge Off");

                chargeOffDate = System.DateTime.MaxValue;
            }

            if (principalIndex == principalSettings.Count) {
                // With no disbursements left, only a pending charge-off can set nextDate;
                // otherwise it is MaxValue.
                nextDate = Common.MinDate(DateTime.MaxValue, chargeOffDate);
            } else {
                nextDate = Common.MinDate(principalSettings[principalIndex].DatePaid, chargeOffDate);
            }
        }

        /// <summary>
        /// Posts the same signed amount to all three accounts so they move together.
        /// </summary>
        private void PostPrincipal(IPersistence persistence, Double amount, DateTime date, Guid recordKey, RecordID recordType, String description) {
            persistence.AddTransaction(AccountType.Principal, amount, date, recordKey, recordType, description);
            persistence.AddTransaction(AccountType.InterestBearing, amount, date, recordKey, recordType, description);
            persistence.AddTransaction(AccountType.Ledger, amount, date, recordKey, recordType, description);
        }

        public void QuotePayoff(IPersistence persistence, DateTime quoteDate, DateTime payoffDate, ILoanTransaction transaction) {
        }

        public void Unload(IPersistence persistence, IPortfolioAccess portfolio) {
        }

        public void setStartingDate(IPersistence persistence, DateTime startDate, DateTime endDate) {
            principalIndex = 0;
            while (principalIndex < principalSettings.Count && principalSettings[principalIndex].DatePaid < startDate) principalIndex++;

            if (principalIndex == principalSettings.Count) {
                nextDate = Common.MinDate(DateTime.MaxValue, chargeOffDate);
            } else {
                // The first setting still to post gives the next date.
                nextDate = Common.MinDate(principalSettings[principalIndex].DatePaid, chargeOffDate);
            }
        }

        /// <summary>
        /// Stays MaxValue until Initialize finds a charge-off.
        /// </summary>
        private DateTime chargeOffDate = System.DateTime.MaxValue;
    }
}
