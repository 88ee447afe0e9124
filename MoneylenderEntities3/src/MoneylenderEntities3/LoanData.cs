/*
 * Gathers one loan's related records from an IPortfolioAccess store and exposes them as properties
 * that load lazily. Each collection is queried once on first read, filtered by Loan.LoanID,
 * usually sorted, and kept in a private field so later reads return the same list object.
 * Borrowers and Lenders read one record per settings entry, while the servicing properties reuse
 * those lists only when they are already loaded. DueDates and ExtendedDueDates expand
 * RegularPayments through ScheduleManager. The Adjust and Set methods replace cached lists, so
 * later reads see the replacement instead of the store.
 */
using FendaFen;
using Evlatia.Scheduling;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3
{
    public partial class LoanData
    {
        private Records.Loan loan;
        private List<Records.LoanBorrowerSetting> borrowersettings;
        private List<Records.Borrower> borrowers;
        /// <summary>
        /// Rewritten on every read of ServicingBorrower, so IsServicingBorrowerLoaded reflects only
        /// the most recent lookup.
        /// </summary>
        private Records.Borrower servicingBorrower = null;
        private Records.LoanLenderSetting[] lendersettings;
        private List<Records.Lender> lenders;
        private Records.Lender servicingLender = null;
        private List<Records.LoanAccount> accounts;
        /// <summary>
        /// Caches transactions per account type, filled by AccountTransactions on demand or by
        /// AdjustTransactions directly.
        /// </summary>
        private Dictionary<Records.AccountType, List<Records.LoanTransaction>> accounttransactions = new Dictionary<Records.AccountType, List<Records.LoanTransaction>>();
        private List<Records.LoanInterestSetting> rates;
        private List<Records.LoanPaymentSetting> regularpayments;
        private List<DateTime> duedates;
        private List<DateTime> extendeddates;
        private List<Records.LoanPrincipalSetting> principal;
        private List<Records.Payment> payments;
        /// <summary>
        /// Stays DateTime.MinValue until set through AmortizationPaymentBeginDate; nothing in this
        /// class assigns it otherwise.
        /// </summary>
        private DateTime amortizationstartdate = DateTime.MinValue;
        private List<Records.LoanEscrowSetting> escrowcharges;
        private List<Records.EscrowDisbursement> disbursements;
        private List<Records.LoanLateFeeSetting> latefeesettings;
        private List<Records.LoanOtherFeeSettings> otherfeesettings;
        private List<Records.LoanExtensionAccountSetting> extensionsettings;
        private List<Records.LoanAdjustment> adjustments;
        private List<Records.Error> loanerrors;

        public IPortfolioAccess Access;

        /// <summary>
        /// Loads nothing here; every collection is queried on its first read, and each query
        /// filters on Loan.LoanID.
        /// </summary>
        public LoanData(IPortfolioAccess A, Records.Loan L)
        {
            Access = A;
            Loan = L;
        }

        public LoanData(IPortfolioAccess A, Guid LoanID)
        {
            Access = A;
            Loan = A.Read<Records.Loan>(LoanID);
        }

        public Records.Loan Loan { get => loan; set => loan = value; }
        public List<Records.LoanBorrowerSetting> BorrowerSettings
        {
            get
            {
                // Booleans sort false before true, so non-primary settings come first and primary
                // settings last, each group ordered by DateBeginning.
                if (borrowersettings == null)
                    borrowersettings = Access.Matches<Records.LoanBorrowerSetting>(ll => ll.LoanID == Loan.LoanID).OrderBy(o => o.IsPrimary).ThenBy(o => o.DateBeginning).ToList();
                return borrowersettings;
            }
        }
        public List<Records.Borrower> Borrowers
        {
            get
            {
                if (borrowers == null)
                {
                    // The list follows BorrowerSettings order with one store read per setting, so
                    // a BorrowerID repeated across settings yields a repeated entry.
                    borrowers = new List<Records.Borrower>();
                    foreach (Records.LoanBorrowerSetting lb in BorrowerSettings)
                        borrowers.Add(Access.Read<Records.Borrower>(lb.BorrowerID));
                }
                return borrowers;
            }
        }
        public Records.Borrower ServicingBorrower
        {
            get
            {
                // Unlike most properties this is recomputed on every read, picking the first
                // primary setting in BorrowerSettings order.
                var bs = BorrowerSettings.FirstOrDefault(l => l.IsPrimary);
                // With no primary setting the field is reset to null; the backing field rather
                // than Borrowers is tested, so an unloaded borrower list is not loaded just to
                // find one borrower.
                if (bs == null)
                    servicingBorrower = null;
                else if (borrowers != null)
                    servicingBorrower = Borrowers.FirstOrDefault(b => b.BorrowerID == bs.BorrowerID);
                else
                    servicingBorrower = Access.Read<Records.Borrower>(bs.BorrowerID);
                return servicingBorrower;
            }
        }
        /// <summary>
        /// True only when the last ServicingBorrower read found a borrower, including one found in
        /// the loaded list.
        /// </summary>
        public bool IsServicingBorrowerLoaded { get => servicingBorrower != null; }
        public Records.LoanLenderSetting[] LenderSettings
        {
            get
            {
                // Returned unsorted in store order, so the servicing lender chosen below depends
                // on that order.
                if (lendersettings == null)
                    lendersettings = Access.Matches<Records.LoanLenderSetting>(ll => ll.LoanID == Loan.LoanID);
                return lendersettings;
            }
        }
        public List<Records.Lender> Lenders
        {
            get
            {
                if (lenders == null)
                {
                    lenders = new List<Records.Lender>();
                    foreach (Records.LoanLenderSetting ll in LenderSettings)
                        lenders.Add(Access.Read<Records.Lender>(ll.LenderID));
                }
                return lenders;
            }
        }
        public Records.Lender ServicingLender
        {
            get
            {
                // A found lender is cached and never re-evaluated, but a null result is not
                // cached, so every read retries while no servicing setting exists.
                if (servicingLender == null) 
                {
                    // Returns before touching the field when no setting is flagged as servicing.
                    Records.LoanLenderSetting ls = LenderSettings.FirstOrDefault(l => l.IsServicingLender);
                    if (ls == null) return null;
                    // The backing field is tested so the full Lenders list is not loaded just to
                    // obtain one lender.
                    if (lenders != null)
                        servicingLender = Lenders.FirstOrDefault(l => l.LenderID == ls.LenderID);
                    else
                        servicingLender = Access.Read<Records.Lender>(ls.LenderID);
                }
                return servicingLender;
            }
        }
        public bool IsServicingLenderLoaded { get => servicingLender != null; }
        public List<Records.LoanAccount> Accounts
        {
            get
            {
                if (accounts == null)
                {
                    accounts = Access.Matches<Records.LoanAccount>(aa => aa.LoanID == Loan.LoanID).ToList();
                }
                return accounts;
            }
        }
        public List<Records.LoanTransaction> AccountTransactions(Records.AccountType Account)
        {
            // An account type with no matching account returns a fresh empty list that is not
            // cached, so edits to it are lost and the next call looks the account up again.
            if (!accounttransactions.ContainsKey(Account))
            {
                // Only the first account of the given type is used; transactions of other accounts
                // sharing that type are not fetched.
                var a = Accounts.FirstOrDefault(aa => aa.AccountType == Account);
                if (a != null)
                    accounttransactions.Add(Account, Access.GetTransactions(a.AccountID));
                else
                    return new List<Records.LoanTransaction>();
            }
            return accounttransactions[Account];
        }
        public void AdjustTransactions(Records.AccountType Account, List<Records.LoanTransaction> T)
        {
            // Overwrites or adds the cached list, so later AccountTransactions calls return T
            // without reading the store, even if Accounts holds no account of this type.
            if (accounttransactions.ContainsKey(Account))
                accounttransactions[Account] = T;
            else
                accounttransactions.Add(Account, T);
        }
        public List<Records.LoanInterestSetting> Rates
        {
            get
            {
                if (rates == null)
                    rates = Access.Matches<Records.LoanInterestSetting>(ii => ii.LoanID == Loan.LoanID).OrderBy(oo => oo.FirstInstance).ToList();
                return rates;
            }
        }
        public List<Records.LoanPaymentSetting> RegularPayments
        {
            get
            {
                if (regularpayments == null)
                    regularpayments = Access.Matches<Records.LoanPaymentSetting>(ii => ii.LoanID == Loan.LoanID).OrderBy(oo => oo.FirstInstance).ToList();
                return regularpayments;
            }
        }
        public List<DateTime> DueDates
        {
            get
            {
                if (duedates == null)
                    duedates = ScheduleManager.GetOccurrences(RegularPayments.Select(p => (ISchedule)p).ToList());
                return duedates;
            }
        }
        public List<DateTime> ExtendedDueDates
        {
            get
            {
                if (extendeddates == null)
                {
                    // A loan set to Default takes the portfolio's DefaultContinuation instead of
                    // its own value.
                    AutoContinuation cont = Loan.Continuation == AutoContinuation.Default ? Access.PortfolioSettings.DefaultContinuation : Loan.Continuation;
                    if (cont == AutoContinuation.NoContinuation)
                        extendeddates = DueDates;
                    else
                    {
                        // Settings are copied so that clearing the end on the last schedule does
                        // not alter the cached RegularPayments records.
                        List<Records.LoanPaymentSetting> regular = new List<Records.LoanPaymentSetting>();
                        foreach (Records.LoanPaymentSetting lp in RegularPayments)
                        {
                            Records.LoanPaymentSetting lps = new Records.LoanPaymentSetting();
                            Evlatia.Common.CopyProperties(lp, lps);
                            regular.Add(lps);
                        }
                        // Only the last schedule is made open-ended; with no payment settings an
                        // empty list is passed on.
                        if (regular.Any())
                            regular.Last().NoEnd = ScheduleEndTypes.NoEnd;
                        // The horizon is two years past the day of the first read, and the result
                        // stays cached, so it does not move forward as days pass.
                        extendeddates = ScheduleManager.GetOccurrences(regular.Select(p => (ISchedule)p).ToList(), DateTime.Today.AddYears(2));
                    }
                }
                return extendeddates;
            }
        }
        public List<Records.LoanPrincipalSetting> Principal
        {
            get
            {
                if (principal == null)
                    principal = Access.Matches<Records.LoanPrincipalSetting>(ii => ii.LoanID == Loan.LoanID).OrderBy(oo => oo.DatePaid).ThenByDescending(oo => oo.PrincipalAmount).ToList();
                return principal;
            }
        }
        public List<Records.Payment> Payments
        {
            get
            {
                if (payments == null)
                    payments = Access.Matches<Records.Payment>(pp => pp.LoanID == Loan.LoanID).OrderBy(oo => oo.PaymentDate).ThenBy(oo=>oo.Amount).ToList();
                return payments;
            }
        }
        public void AdjustPaymentList(List<Records.Payment> P)
        {
            // Replaces the cached payments without touching the store.
            payments = P;
            // Escrow caches become empty lists rather than null, so EscrowDisbursements and
            // EscrowCharges then return empty lists instead of reloading from the store.
            disbursements = new List<Records.EscrowDisbursement>();
            escrowcharges = new List<Records.LoanEscrowSetting>();
        }
        public void SetPaymentCollection(List<Records.Payment> P)
        {
            // Replaces payments only, leaving escrow charges and disbursements cached or loadable
            // as before.
            payments = P;
        }

        public DateTime AmortizationPaymentBeginDate { get => amortizationstartdate; set => amortizationstartdate = value; }
        public List<Records.LoanEscrowSetting> EscrowCharges
        {
            get
            {
                if (escrowcharges == null)
                    escrowcharges = Access.Matches<Records.LoanEscrowSetting>(ll => ll.LoanID == Loan.LoanID).OrderBy(o => o.StartDate).ToList();
                return escrowcharges;
            }
        }
        public List<Records.EscrowDisbursement> EscrowDisbursements
        {
            get
            {
                if (disbursements == null)
                    disbursements = Access.Matches<Records.EscrowDisbursement>(dd => dd.LoanID == Loan.LoanID).OrderBy(oo => oo.Date).ThenBy(o=>o.Amount).ToList();
                return disbursements;
            }
        }
        public List<Records.LoanLateFeeSetting> LateFees
        {
            get
            {
                if (latefeesettings == null)
                    latefeesettings  = Access.Matches<Records.LoanLateFeeSetting>(ff => ff.LoanID == Loan.LoanID).OrderBy(oo => oo.EffectiveDate).ToList();
                return latefeesettings;
            }
        }
        public List<Records.LoanOtherFeeSettings> OtherFees
        {
            get
            {
                if (otherfeesettings == null)
                    otherfeesettings = Access.Matches<Records.LoanOtherFeeSettings>(ff => ff.LoanID == Loan.LoanID).OrderBy(oo => oo.FirstInstance).ToList();
                return otherfeesettings;
            }
        }
        public List<Records.LoanExtensionAccountSetting> ExtensionSettings
        {
            get
            {
                if (extensionsettings == null)
                    extensionsettings = Access.Matches<Records.LoanExtensionAccountSetting>(ss => ss.LoanID == Loan.LoanID).OrderBy(oo => oo.FirstInstance).ToList();
                return extensionsettings;
            }
        }
        public List<Records.LoanAdjustment> Adjustments
        {
            get
            {
                if (adjustments == null)
                    adjustments = Access.Matches<Records.LoanAdjustment>(aa => aa.LoanID == Loan.LoanID).OrderBy(oo => oo.AdjustmentDate).ThenBy(oo => oo.Amount).ToList();
                return adjustments;
            }
        }

        public List<Records.Error> Errors
        {
            get
            {
                if (loanerrors == null)
                    loanerrors = Access.Matches<Records.Error>(ee => ee.LoanID == Loan.LoanID).ToList();
                return loanerrors;
            }
        }
    }
}
