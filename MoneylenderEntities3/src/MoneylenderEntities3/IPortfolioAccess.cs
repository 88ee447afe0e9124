/*
 * Declares the portfolio-wide data service used by calculators and other callers. It covers record
 * storage inherited from the data connector, binary blobs and custom values keyed by record ID and
 * RecordID, loan calculation, copying and deletion, auto-pay enrollment, loan summaries, and
 * events raised by loan ID when loans change.
 */
using System;
using System.Collections.Generic;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3
{
    /// <summary>
    /// Write and Matches, which the calculator modules call on this interface, are not declared
    /// here and so come from this base interface.
    /// </summary>
    public interface IPortfolioAccess : MineDex.IDataConnector
    {
        Guid PortfolioID { get; }
        UserPermissions CurrentPermissions { get; }
        PortfolioConnectionStates ConnectionState { get; }
        PortfolioTypes PortfolioType { get; }
        /// <summary>
        /// Binary data is addressed by record ID, record type and a name, so one record can hold
        /// several named blocks.
        /// </summary>
        byte[] readBinary(Guid recordID, RecordID recordType, string name);
        void saveBinary(Guid recordID, RecordID recordType, string name, byte[] data);
        void clearBinary(Guid recordID, RecordID recordType, string name);
        Dictionary<string, string> GetCustomValues(RecordID recordType, Guid recordID);
        string nextAccountNumber();
        void calculateLoan(Guid loanID);
        void calculateLoan(Guid loanID, DateTime date);
        void refreshAmountDue(Guid loanID);
        Guid copyLoan(Guid loanID);
        Guid copyLoan(Guid loanID, IPortfolioAccess destination, bool keepIDs = false);
        void deleteLoan(Guid loanID);
        void NoteNewLoan(Guid loanID);
        void Close();
        PortfolioSettings PortfolioSettings { get; set; }
        List<LoanTransaction> GetTransactions(Guid accountID);
        string GetCustomValue(RecordID recordType, Guid recordID, string key);
        void SetCustomValue(RecordID recordType, Guid recordID, string key, string value);
        void QuickBackup(string path);
        bool AutoPayReInvite(Guid loanID);
        bool AutoPayEnrollLoan(Guid loanID, out string message);
        AutoPayIntercom.EnrollmentResponse AutoPayEnrollPortfolio(string userName, string password);
        LoanSummary[] GetLoans(LoanClosedStatuses[] statuses);
        LoanSummary GetLoan(Guid loanID);
        void ResetDisplayLoans();
        bool NetworkDebugLogging { get; set; }
        LoanDetails GetDetails(Guid loanID);
        /// <summary>
        /// Loan events carry only the loan's Guid, so a handler that needs more must query for it,
        /// for example with GetLoan or GetDetails.
        /// </summary>
        event LoanEventHandler LoanRecalculated;
        event LoanEventHandler LoanAdded;
        event LoanEventHandler LoanDeleted;
        event LoanEventHandler NoteCompleted;
        event SettingsChangedEventHandler SettingsChanged;
    }
}
