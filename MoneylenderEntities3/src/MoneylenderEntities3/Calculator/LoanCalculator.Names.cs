using System;
using System.Collections.Generic;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
    /// <summary>
    /// The names under which the modules, the engines and CalculatorManager reach the calculator.
    /// </summary>
    public partial class LoanCalculator
    {
        // The engine.
        public void SetEngine(ILoanEngine engine) { Engine = engine; }
        public ILoanEngine CurrentEngine => Engine;
        public ILoanEngine RawLoan => Engine;
        public ILoanEngine LoanCalculation => Engine;
        public ILoanEngine RecordConfig => Engine;
        public ILoanEngine LoanDue => Engine;

        // The projected schedule.
        public LoanData ProjectedSchedule { get => Amortization; set => Amortization = value; }
        public LoanData amortization => Amortization;

        // The loan and the portfolio.
        public Loan loan => LoanRecord;
        public Loan LoanSettings => LoanRecord;
        public IPortfolioAccess PortfolioInterface => Portfolio;

        // Runs.
        public void RunRecalculation(DateTime from) { Recalculate(from); }
        public void RunRecalculation(DateTime from, DateTime to) { Recalculate(from, to); }
        public void RecalculateAndStore(IPortfolioAccess portfolio) { RecalculateAndSave(portfolio); }
        public PayoffQuote CalculatePayoffQuote(DateTime payoffDate, bool interestOnDayOfClosing, bool skipFutureLateFees) { return GetPayoffQuote(payoffDate, interestOnDayOfClosing, skipFutureLateFees); }
        public void AdjustInterestSetting(Guid sourceId, RecordID sourceType, string message) { Warn(sourceId, sourceType, message); }
        public void SummaryEscrowAccount(bool applied, double amount, DateTime date, PaymentTypes paymentType, Payment payment) { ApplyingPayment(applied, amount, date, paymentType, payment); }

        // Postings.
        public void PostToAccount(AccountType type, double amount, DateTime date, Guid sourceId, RecordID sourceType, string description) { Post(type, amount, date, sourceId, sourceType, description); }
        public void AddTransaction(AccountType type, double amount, DateTime date, Guid sourceId, RecordID sourceType, string description) { Post(type, amount, date, sourceId, sourceType, description); }
        public void PostTransaction(AccountType type, double amount, DateTime date, Guid sourceId, RecordID sourceType, string description) { Post(type, amount, date, sourceId, sourceType, description); }
        public void IssueTransaction(AccountType type, double amount, DateTime date, Guid sourceId, RecordID sourceType, string description) { Post(type, amount, date, sourceId, sourceType, description); }
        public void GenerateTransaction(AccountType type, double amount, DateTime date, Guid sourceId, RecordID sourceType, string description) { Post(type, amount, date, sourceId, sourceType, description); }
        public void SetOverallBalance(AccountType type, double amount, DateTime date, Guid sourceId, RecordID sourceType, string description) { Post(type, amount, date, sourceId, sourceType, description); }
        public void AdjustLoanValue(AccountType type, double amount, DateTime date, Guid sourceId, RecordID sourceType, string description) { Post(type, amount, date, sourceId, sourceType, description); }
        public void AddValue(AccountType type, double amount, DateTime date, Guid sourceId, RecordID sourceType, string description) { Post(type, amount, date, sourceId, sourceType, description); }
        public void RecordFinancialEvent(AccountType type, double amount, DateTime date, Guid sourceId, RecordID sourceType, string description) { Post(type, amount, date, sourceId, sourceType, description); }

        // The posting and payment events.
        public event LoanReleasedEvent TransactionRecorded { add => TransactionPosted += value; remove => TransactionPosted -= value; }
        public event LoanReleasedEvent CommitTransaction { add => TransactionPosted += value; remove => TransactionPosted -= value; }
        public event LoanReleasedEvent TransactionIssued { add => TransactionPosted += value; remove => TransactionPosted -= value; }
        public event LoanReleasedEvent BalanceComputed { add => TransactionPosted += value; remove => TransactionPosted -= value; }
        public event LoanReleasedEvent TransactionAdded { add => TransactionPosted += value; remove => TransactionPosted -= value; }
        public event LoanReleasedEvent LoanPaid { add => TransactionPosted += value; remove => TransactionPosted -= value; }
        public event PaymentEventHandler AddInterest { add => PaymentStarting += value; remove => PaymentStarting -= value; }

        // Accounts.
        public LoanAccount amountDue => GetAccount(AccountType.AmountDue);
        public LoanAccount AmountDueAccount => GetAccount(AccountType.AmountDue);
        public LoanAccount DueAmountAccount => GetAccount(AccountType.AmountDue);
        public LoanAccount DollarBalance => GetAccount(AccountType.AmountDue);
        public LoanAccount escrowDue => GetAccount(AccountType.EscrowDue);
        public LoanAccount EscrowDue => GetAccount(AccountType.EscrowDue);
        public LoanAccount EscrowDueAccount => GetAccount(AccountType.EscrowDue);
        public LoanAccount escrowBalance => GetAccount(AccountType.Escrow);
        public LoanAccount EscrowBalance => GetAccount(AccountType.Escrow);
        public LoanAccount feesDue => GetAccount(AccountType.Fees);
        public LoanAccount interestFeesDue => GetAccount(AccountType.InterestFees);
        public LoanAccount interestDue => GetAccount(AccountType.Interest);
        public LoanAccount InterestAccount => GetAccount(AccountType.Interest);
        public LoanAccount MaturedInterestAccount => GetAccount(AccountType.Interest);
        public LoanAccount PrincipalAccount => GetAccount(AccountType.Principal);
        public LoanAccount loanBalance => GetAccount(AccountType.Principal);
        public LoanAccount Account => GetAccount(AccountType.InterestBearing);
        public LoanAccount ledgerBalance => GetAccount(AccountType.Ledger);
        public LoanAccount extensionOneDue => GetAccount(AccountType.ExtensionAccount1);
        public LoanAccount extensionTwoDue => GetAccount(AccountType.ExtensionAccount2);
        public LoanAccount extensionThreeDue => GetAccount(AccountType.ExtensionAccount3);

        // Transactions of one account.
        public List<LoanTransaction> Transactions => AccountTransactions(AccountType.AmountDue);
        public List<LoanTransaction> ActiveTransactions => AccountTransactions(AccountType.AmountDue);
        public List<LoanTransaction> transactions => AccountTransactions(AccountType.AmountDue);
        public List<LoanTransaction> AllTransactions => AccountTransactions(AccountType.Ledger);
        public List<LoanTransaction> LedgerTransactions => AccountTransactions(AccountType.Ledger);
        public List<LoanTransaction> LedgerTransactionList => AccountTransactions(AccountType.Ledger);
        public List<LoanTransaction> InterestTransactions => AccountTransactions(AccountType.Interest);
        public List<LoanTransaction> InterestTransactionList => AccountTransactions(AccountType.Interest);
        public List<LoanTransaction> FundedTransactions => AccountTransactions(AccountType.InterestBearing);
        public List<LoanTransaction> AssetTransactions => AccountTransactions(AccountType.InterestBearing);
        public List<LoanTransaction> LoanTransactionList => AccountTransactions(AccountType.InterestBearing);
        public List<LoanTransaction> PrincipalTransactions => AccountTransactions(AccountType.Principal);
        public List<LoanTransaction> ChargesTransactions => AccountTransactions(AccountType.Fees);
    }
}
