/*
 * Prepares one loan's interest setting for editing. The loan's type decides whether a schedule is
 * allowed, the given interest setting is exposed unchanged, and the portfolio's prime indexes are
 * listed by name, with a first entry meaning the rate does not follow prime.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MineDex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderInterface.ViewModels.Loans
{
    internal class InterestVM : ViewModelBase
    {
        private IPortfolioAccess _PortfolioAccess;

        private bool _AllowSchedule;
        private LoanInterestSetting _Interest;
        private List<PrimeIndex> _PrimeIndexes;

        /// <summary>
        /// This constructor leaves Interest and PrimeIndexes null and AllowSchedule false.
        /// </summary>
        public InterestVM() { }

        public InterestVM(IPortfolioAccess Portfolio, Loan Loan, LoanInterestSetting LoanInterest)
        {
            _PortfolioAccess = Portfolio;

            // Loan must not be null here, or reading LoanType throws.
            LoanType LT = Loan.LoanType;
            // Six loan types allow a schedule, and every other type turns it off.
            if (
                LT == LoanType.Payday ||
                LT == LoanType.Amortized ||
                LT == LoanType.LineOfCreditADB ||
                LT == LoanType.Precomputed ||
                LT == LoanType.FixedSchedule ||
                LT == LoanType.ExplicitAmortization)
                AllowSchedule = true;
            else
                AllowSchedule = false;

            Interest = LoanInterest;
            var PIs = Portfolio.Read<PrimeIndex>().OrderBy(o => o.IndexName).ToList();
            var NoPrime = new PrimeIndex();
            // The Guid.Empty entry stands for "no prime index". It is inserted after sorting so it
            // always comes first, ahead of the indexes ordered by name.
            NoPrime.PrimeIndexID = Guid.Empty;
            NoPrime.IndexName = "-does not vary with prime-";
            PIs.Insert(0, NoPrime);
            PrimeIndexes = PIs;
        }

        public bool AllowSchedule
        {
            get { return _AllowSchedule; }
            set { SetValue(() => AllowSchedule, ref _AllowSchedule, value); }
        }

        public LoanInterestSetting Interest
        {
            get { return _Interest; }
            set { SetValue(() => Interest, ref _Interest, value); }
        }

        public List<PrimeIndex> PrimeIndexes
        {
            get { return _PrimeIndexes; }
            set { SetValue(() => PrimeIndexes, ref _PrimeIndexes, value); }
        }
    }
}
