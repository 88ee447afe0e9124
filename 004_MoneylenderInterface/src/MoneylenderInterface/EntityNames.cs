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
        public static Guid ZSJRRGXQXBTZLCJDMPXM(this Loan loan) => loan.LoanID;
        public static Guid Identifier(this Loan loan) => loan.LoanID;
        public static Guid ID(this Loan loan) => loan.LoanID;

        public static DateTime DZZJRMJWFKNBZZMHBMBB(this EscrowDisbursement disbursement) => disbursement.Date;
        public static double RFBSLQQKTLKKVDHKMGPK(this EscrowDisbursement disbursement) => disbursement.Amount;
        public static string ZTSBNRBHJNCFVRHPDKHG(this EscrowDisbursement disbursement) => disbursement.Description;
        public static EscrowDisbursementType GTNSLBLKRVNSSCHVFCQW(this EscrowDisbursement disbursement) => disbursement.DisbursementType;

        public static void CDTXRRGKCBSFJKTDVKWH(this LoanEscrowSetting setting, Guid loanID) => setting.LoanID = loanID;
        public static void RGNMXVMFRMFZKWDMNVTG(this LoanEscrowSetting setting, double amount) => setting.Amount = amount;
        public static void XBQPJKWKBQQVTPFFFNPT(this LoanEscrowSetting setting, DateTime endDate) => setting.EndDate = endDate;
        public static void QJCFBSMDQHNQGCHHNBTB(this LoanEscrowSetting setting, DateTime startDate) => setting.StartDate = startDate;

        public static double XZQTZXSXWHJFKTZDKBLJ(this MoneylenderEntities.EscrowAnalysis analysis) => analysis.OpeningEscrowBalance;
        public static double NSFQVWNWWXTQVWDNHGZW(this MoneylenderEntities.EscrowAnalysis analysis) => analysis.DepositRequired;
        public static double HVZLHMGVQZQSWRLRPJHX(this MoneylenderEntities.EscrowAnalysis analysis) => analysis.EscrowCharge;
        public static DateTime KZNCTDWDMVGBCGCNCWJM(this MoneylenderEntities.EscrowAnalysis analysis) => analysis.StartDate;
        public static List<StatementDataManager.StatementTotalLine> PBNJNDZPZPXJXVSLGMKK(this MoneylenderEntities.EscrowAnalysis analysis) => analysis.AnalysisLines;
        public static void BBBZLHMQLLDDMCPDBNJG(this MoneylenderEntities.EscrowAnalysis analysis, List<StatementDataManager.StatementTotalLine> lines) => analysis.AnalysisLines = lines;

        public static void LVBNQVCCZPXGFLVKWRNZ(this StatementDataManager.StatementTotalLine line, string debit) => line.Debit = debit;
        public static void HNXSHVHWZPLWGBKXKVMS(this StatementDataManager.StatementTotalLine line, string credit) => line.Credit = credit;
        public static void ZXZLNLRJTTZMGLXMVWHH(this StatementDataManager.StatementTotalLine line, string balance) => line.Balance = balance;
        public static void JWPGVXZSTMZQKMQHZDKR(this StatementDataManager.StatementTotalLine line, string description) => line.Description = description;

        public static DateTime TDBBNVVHVGFQJPTPGTCT(this EvergreenPaymentModule.ScheduledPaymentItem item) => item.Date;
        public static double VMLLBGMSCRDKJTNWHVLM(this EvergreenPaymentModule.ScheduledPaymentItem item) => item.Amount;
    }
}
