using System;
using System.Collections.Generic;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Statements;

namespace MoneylenderInterface
{
    /// <summary>
    /// The names the loan details panel, its dialogs and the escrow screens call the records'
    /// properties by, as methods: a getter form and, with a value, a setter form.
    /// </summary>
    internal static class EntityNames
    {
        public static Guid GetLoanID(this Loan loan) => loan.LoanID;
        public static Guid Identifier(this Loan loan) => loan.LoanID;
        public static Guid ID(this Loan loan) => loan.LoanID;

        public static DateTime GetDisbursementDate(this EscrowDisbursement disbursement) => disbursement.Date;
        public static double GetDisbursementAmount(this EscrowDisbursement disbursement) => disbursement.Amount;
        public static string GetDisbursementDescription(this EscrowDisbursement disbursement) => disbursement.Description;
        public static EscrowDisbursementType GetDisbursementType(this EscrowDisbursement disbursement) => disbursement.DisbursementType;

        public static void SetEscrowLoanID(this LoanEscrowSetting setting, Guid loanID) => setting.LoanID = loanID;
        public static void SetEscrowAmount(this LoanEscrowSetting setting, double amount) => setting.Amount = amount;
        public static void SetEscrowEndDate(this LoanEscrowSetting setting, DateTime endDate) => setting.EndDate = endDate;
        public static void SetEscrowStartDate(this LoanEscrowSetting setting, DateTime startDate) => setting.StartDate = startDate;

        public static double GetOpeningEscrowBalance(this MoneylenderEntities.EscrowAnalysis analysis) => analysis.OpeningEscrowBalance;
        public static double GetDepositRequired(this MoneylenderEntities.EscrowAnalysis analysis) => analysis.DepositRequired;
        public static double GetAnalysisEscrowCharge(this MoneylenderEntities.EscrowAnalysis analysis) => analysis.EscrowCharge;
        public static DateTime GetAnalysisStartDate(this MoneylenderEntities.EscrowAnalysis analysis) => analysis.StartDate;
        public static List<StatementDataManager.StatementTotalLine> GetAnalysisLines(this MoneylenderEntities.EscrowAnalysis analysis) => analysis.AnalysisLines;
        public static void SetAnalysisLines(this MoneylenderEntities.EscrowAnalysis analysis, List<StatementDataManager.StatementTotalLine> lines) => analysis.AnalysisLines = lines;

        public static void SetLineDebit(this StatementDataManager.StatementTotalLine line, string debit) => line.Debit = debit;
        public static void SetLineCredit(this StatementDataManager.StatementTotalLine line, string credit) => line.Credit = credit;
        public static void SetLineBalance(this StatementDataManager.StatementTotalLine line, string balance) => line.Balance = balance;
        public static void SetLineDescription(this StatementDataManager.StatementTotalLine line, string description) => line.Description = description;

        public static DateTime GetScheduledItemDate(this EvergreenPaymentModule.ScheduledPaymentItem item) => item.Date;
        public static double GetScheduledItemAmount(this EvergreenPaymentModule.ScheduledPaymentItem item) => item.Amount;
        public static DateTime GetCalculationDate(this Loan loan) => loan.CalculationDate;
        public static DateTime GetCurrentDueDate(this Loan loan) => loan.CurrentDueDate;
        public static double GetAmountDue(this Loan loan) => loan.AmountDue;

        public static Guid GetPaymentID(this Payment payment) => payment.PaymentID;
        public static DateTime GetPaymentDate(this Payment payment) => payment.PaymentDate;
        public static bool IsPaymentReturned(this Payment payment) => payment.Returned;
        public static void SetPaymentLoanID(this Payment payment, Guid loanID) => payment.LoanID = loanID;
        public static void SetPaymentDate(this Payment payment, DateTime date) => payment.PaymentDate = date;
        public static void SetPaymentAmount(this Payment payment, double amount) => payment.Amount = amount;
        public static void AssignPaymentType(this Payment payment, MoneylenderEntities3.PaymentTypes type) => payment.PaymentType = type;

        public static DateTime GetTransactionDate(this LoanTransaction transaction) => transaction.TransactionDate;
        public static MoneylenderEntities3.RecordID GetSourceRecordType(this LoanTransaction transaction) => transaction.SourceRecordType;
        public static double GetTransactionAmount(this LoanTransaction transaction) => transaction.Amount;

        public static void SetPaymentSettingLoanID(this LoanPaymentSetting setting, Guid loanID) => setting.LoanID = loanID;
        public static void SetPaymentSettingAmount(this LoanPaymentSetting setting, double amount) => setting.PaymentAmount = amount;

        public static void SaveCustomValues(this Controls.CustomValuesVM values, Guid recordID) => values.Save(recordID);
        public static string Name(this Attachment attachment) => attachment.FileName;
        public static DateTime CreationDate(this Attachment attachment) => attachment.FileDate;
        public static Guid GetFolderID(this Attachment attachment) => attachment.AttachmentFolderID;
        public static byte[] GetData(this Attachment attachment) => attachment.Data;
        public static void RetrieveDataFrom(this Attachment attachment, MoneylenderEntities3.IPortfolioAccess portfolio) => attachment.ReadRecordBinaries(portfolio);
        public static void SetLink(this Attachment attachment, MoneylenderEntities3.IPortfolioAccess portfolio) => attachment.WriteRecordBinaries(portfolio);
        public static void SetData(this Attachment attachment, byte[] data) => attachment.Data = data;
        public static void SetName(this Attachment attachment, string name) => attachment.FileName = name;
        public static void SetAttachmentDate(this Attachment attachment, DateTime date) => attachment.AttachmentDate = date;
        public static void SetCreationDate(this Attachment attachment, DateTime date) => attachment.FileDate = date;
        public static void SetTargetLoanID(this Attachment attachment, Guid loanID) => attachment.LoanID = loanID;
        public static void SetFolderID(this Attachment attachment, Guid folderID) => attachment.AttachmentFolderID = folderID;

        public static Guid ID(this AttachmentFolder folder) => folder.AttachmentFolderID;
        public static Guid GetDestinationFolderID(this AttachmentFolder folder) => folder.ParentFolderID;
        public static void SetDestinationFolderID(this AttachmentFolder folder, Guid parentID) => folder.ParentFolderID = parentID;
    }
}
