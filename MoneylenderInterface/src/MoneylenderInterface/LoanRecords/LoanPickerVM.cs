/*
 * Builds a searchable list of loans, each paired with its borrower, and filters it from free text.
 * The constructor reads every loan from the portfolio, takes its borrower from a LoanViewModel and
 * then assigns an empty SearchText, so the setter fills VisibleLoans with the whole list. Each
 * later change to SearchText rebuilds VisibleLoans from Loans. Setting SelectedLoan also updates
 * the LoanSelected flag.
 */
using MineDex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderInterface.LoanRecords
{
    public class LoanPickerVM : ViewModelBase
    {
        /// <summary>
        /// With this constructor Loans stays empty and VisibleLoans stays null, because the
        /// SearchText setter never runs.
        /// </summary>
        public LoanPickerVM() { }

        public LoanPickerVM(MoneylenderEntities3.IPortfolioAccess Portfolio)
        {
            foreach (var loan in Portfolio.Read<MoneylenderEntities3.Records.Loan>())
            {
                LoanViewModel LVM = new LoanViewModel(Portfolio, loan);
                Loans.Add(new LoanInfo()
                {
                    Loan = loan,
                    Borrower = LVM.GetBorrower(),
                });
            }
            // Assigning through the property runs the filter once. Without this line VisibleLoans
            // would remain null until the user typed something.
            SearchText = "";
        }

        private List<LoanInfo> _loans = new List<LoanInfo>();
        public List<LoanInfo> Loans
        {
            get { return _loans; }
            set { SetValue(() => Loans, ref _loans, value); }
        }

        private List<LoanInfo> _visibleLoans;
        public List<LoanInfo> VisibleLoans
        {
            get { return _visibleLoans; }
            set { SetValue(() => VisibleLoans, ref _visibleLoans, value); }
        }

        private string _SearchText;
        public string SearchText
        {
            get { return _SearchText; }
            set
            {
                SetValue(() => SearchText, ref _SearchText, value);

                if (string.IsNullOrEmpty(SearchText))
                {
                    // VisibleLoans then refers to the same list instance as Loans, not to a copy.
                    VisibleLoans = Loans;
                    return;
                }

                var words = Evlatia.TextFunctions.Words(SearchText.ToLower());

                // If the lowered text yields no words, the filter is skipped and every loan is
                // shown.
                if (words.Length < 1)
                {
                    VisibleLoans = Loans;
                    return;
                }

                List<LoanInfo> VisLoans = new List<LoanInfo>();
                foreach (var loan in Loans)
                {
                    // Each term must be found in at least one field, but different terms may match
                    // different fields. For "smith 555", a loan is kept when "smith" is in the
                    // last name and "555" is in a phone number.
                    bool TermsMet = true;
                    foreach (string term in words)
                    {
                        bool IsAMatch = false;

                        // When both Loan and Borrower are null, no term can match, so that entry
                        // is hidden whenever a search is active.
                        if (loan.Loan != null)
                        {
                            if (!IsAMatch)
                                IsAMatch = IsMatch(loan.Loan.GetLoanNumber(), term);
                            if (!IsAMatch)
                                IsAMatch = IsMatch(loan.Loan.GetPhysicalTag(), term);
                        }

                        if (loan.Borrower != null)
                        {
                            if (!IsAMatch)
                                IsAMatch = IsMatch(loan.Borrower.GetLastName(), term);
                            if (!IsAMatch)
                                IsAMatch = IsMatch(loan.Borrower.GetFirstName(), term);
                            if (!IsAMatch)
                                IsAMatch = IsMatch(loan.Borrower.GetHomePhoneNumber(), term);
                            if (!IsAMatch)
                                IsAMatch = IsMatch(loan.Borrower.GetMobilePhoneNumber(), term);
                            if (!IsAMatch)
                                IsAMatch = IsMatch(loan.Borrower.MailingAddress, term);
                        }

                        TermsMet = IsAMatch;
                        // The first term that matches no field rules the loan out, so the
                        // remaining terms are not checked.
                        if (!TermsMet)
                            break;
                    }
                    if (TermsMet)
                        VisLoans.Add(loan);
                }
                VisibleLoans = VisLoans;
            }
        }

        /// <summary>
        /// An empty or null field never matches. Only the haystack is lowered here, because the
        /// terms are already lowercase from SearchText.ToLower().
        /// </summary>
        bool IsMatch(string Haystack, string Needle)
        {
            if (string.IsNullOrEmpty(Haystack))
                return false;
            return Haystack.ToLower().Contains(Needle);
        }

        private LoanInfo _selectedLoan;
        public LoanInfo SelectedLoan
        {
            get { return _selectedLoan; }
            set
            {
                SetValue(() => SelectedLoan, ref _selectedLoan, value);
                // Keeps LoanSelected true exactly while a loan is selected, including when
                // SelectedLoan is set to null.
                LoanSelected = SelectedLoan != null;
            }
        }

        private bool _loanSelected;
        public bool LoanSelected
        {
            get { return _loanSelected; }
            set { SetValue(() => LoanSelected, ref _loanSelected, value); }
        }

        /// <summary>
        /// Pairs a loan with its borrower. Borrower can be null, and the filter checks for that.
        /// </summary>
        public class LoanInfo
        {
            private MoneylenderEntities3.Records.Loan _Loan;
            public MoneylenderEntities3.Records.Loan Loan { get { return _Loan; } set { _Loan = value; } }

            private MoneylenderEntities3.Records.Borrower _Borrower;
            public MoneylenderEntities3.Records.Borrower Borrower { get { return _Borrower; } set { _Borrower = value; } }
        }
    }
}
