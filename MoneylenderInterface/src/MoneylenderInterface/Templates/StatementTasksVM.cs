/*
 * Tracks one loan and its borrower during a statement run. It also holds a display label, whether
 * the statement will be e-mailed or printed, and whether e-mailing succeeded or failed. Every
 * property setter passes through ViewModelBase's SetProperty. ContactInfo is a method rather than
 * a property because it needs portfolio access to look up the servicing borrower.
 */
using MoneylenderEntities3.Records;
using MoneylenderEntities3;
using System.Windows;

namespace MoneylenderInterface.Templates
{
    public class StatementTasksVM : ViewModelBase
    {
        Loan m_Loan;
        public Loan Loan
        {
            get { return m_Loan; }
            set { SetProperty(() => Loan, ref m_Loan, value); }
        }

        Borrower m_Borrower;
        public Borrower Borrower
        {
            get { return m_Borrower; }
            set { SetProperty(() => Borrower, ref m_Borrower, value); }
        }

        /// <summary>
        /// The e-mail address of the loan's primary borrower; null when the loan has none.
        /// </summary>
        public string ContactInfo( IPortfolioAccess pManager )
        {
            // A new LoanData is built from the current Loan on each call, so Loan must be set
            // first; the Borrower property is not consulted here.
            var top = new LoanData(pManager, Loan);
            if (top.ServicingBorrower != null)
                return top.ServicingBorrower.EmailAddress;
            return null;
        }

        string m_DisplayLabel;
        public string DisplayLabel
        {
            get { return m_DisplayLabel; }
            set { SetProperty(() => DisplayLabel, ref m_DisplayLabel, value); }
        }

        bool m_WillEmail;
        public bool WillEmail
        {
            get { return m_WillEmail; }
            set { SetProperty(() => WillEmail, ref m_WillEmail, value); }
        }

        bool m_WillPrint;
        public bool WillPrint
        {
            get { return m_WillPrint; }
            set { SetProperty(() => WillPrint, ref m_WillPrint, value); }
        }

        /// <summary>
        /// EmailSuccess and EmailFailure are separate flags, so both can be false, for example
        /// before any send has been tried.
        /// </summary>
        bool m_EmailSuccess;
        public bool EmailSuccess
        {
            get { return m_EmailSuccess; }
            set { SetProperty(() => EmailSuccess, ref m_EmailSuccess, value); }
        }

        bool m_EmailFailure;
        public bool EmailFailure
        {
            get { return m_EmailFailure; }
            set { SetProperty(() => EmailFailure, ref m_EmailFailure, value); }
        }

    }
}
