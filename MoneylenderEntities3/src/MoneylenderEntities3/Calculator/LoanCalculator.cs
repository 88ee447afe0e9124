using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
    /// <summary>
    /// The ledger of one loan while it is calculated. It keeps one account per AccountType with its
    /// transactions, walks the dates its engine's modules ask for (every module acts on each date,
    /// in the engine's order), lets them post transactions and tells the others through its events.
    /// A recalculation keeps what was stored before its start date and writes the rest back; a
    /// projected schedule (Amortization set) and a payoff quote write nothing.
    /// </summary>
    public partial class LoanCalculator
    {
        /// <summary>
        /// Raised for every posting, before the amount reaches its account, so a listener sees the
        /// balances as they stood before it.
        /// </summary>
        public delegate void LoanReleasedEvent(LoanCalculator calculator, AccountType account, double amount, DateTime date, RecordID sourceType, Guid sourceId);

        /// <summary>
        /// Raised for a payment before it is split (PaymentStarting) and after (PaymentApplied).
        /// </summary>
        public delegate void PaymentEventHandler(LoanCalculator calculator, double amount, DateTime date, PaymentTypes paymentType, Payment payment);

        public event LoanReleasedEvent TransactionPosted;
        public event PaymentEventHandler PaymentStarting;
        public event PaymentEventHandler PaymentApplied;

        private readonly Dictionary<AccountType, LoanAccount> accounts = new Dictionary<AccountType, LoanAccount>();
        private readonly Dictionary<AccountType, List<LoanTransaction>> accountTransactions = new Dictionary<AccountType, List<LoanTransaction>>();
        private readonly List<LoanTransaction> posted = new List<LoanTransaction>();
        private readonly List<LoanTransaction> replaced = new List<LoanTransaction>();
        private long sortableNumber;
        private LoanData data;
        private ILoanModule running;

        public LoanCalculator(IPortfolioAccess portfolio, Loan loan)
        {
            Portfolio = portfolio;
            LoanRecord = loan;
        }

        public IPortfolioAccess Portfolio { get; }

        /// <summary>
        /// The loan being calculated; a recalculation sets its balances and dates.
        /// </summary>
        public Loan LoanRecord { get; }

        public ILoanEngine Engine { get; set; }

        /// <summary>
        /// Set for a projected schedule: the records come from it (its payments are the projected
        /// ones) and nothing is written back.
        /// </summary>
        public LoanData Amortization { get; set; }

        /// <summary>
        /// The loan's records the modules load their settings from.
        /// </summary>
        public LoanData Data
        {
            get
            {
                if (Amortization != null)
                    return Amortization;
                if (data == null)
                    data = new LoanData(Portfolio, LoanRecord);
                return data;
            }
        }

        /// <summary>
        /// The quote being made, or null outside GetPayoffQuote; modules leave out side effects while
        /// it is set.
        /// </summary>
        public PayoffQuote ActiveQuote { get; private set; }

        /// <summary>
        /// The last date the latest run reached.
        /// </summary>
        public DateTime CalculatedThrough { get; private set; }

        /// <summary>
        /// Problems the modules reported in the latest run, e.g. an interest setting of a kind a
        /// module cannot calculate.
        /// </summary>
        public List<string> Warnings { get; } = new List<string>();

        public LoanAccount GetAccount(AccountType type)
        {
            LoanAccount account;
            if (!accounts.TryGetValue(type, out account))
            {
                account = new LoanAccount() { AccountID = Guid.NewGuid(), LoanID = LoanRecord.LoanID, AccountType = type };
                accounts.Add(type, account);
                accountTransactions.Add(type, new List<LoanTransaction>());
            }
            return account;
        }

        /// <summary>
        /// The transactions of one account in posting order, each with the balance after it.
        /// </summary>
        public List<LoanTransaction> AccountTransactions(AccountType type)
        {
            GetAccount(type);
            return accountTransactions[type];
        }

        /// <summary>
        /// Adds amount to an account and records the transaction. Balances are kept free of binary
        /// noise (e.g. 0.1 + 0.2 stays 0.3), so a paid account reads exactly zero.
        /// </summary>
        public void Post(AccountType type, double amount, DateTime date, Guid sourceId, RecordID sourceType, string description)
        {
            TransactionPosted?.Invoke(this, type, amount, date, sourceType, sourceId);
            LoanAccount account = GetAccount(type);
            account.Balance = Math.Round(account.Balance + amount, 8);
            var transaction = new LoanTransaction()
            {
                TransactionID = Guid.NewGuid(),
                AccountID = account.AccountID,
                Amount = amount,
                AccountBalance = account.Balance,
                Description = description,
                SourceRecordID = sourceId,
                SourceRecordType = sourceType,
                TransactionDate = date,
                TransactionSortableNumber = ++sortableNumber
            };
            accountTransactions[type].Add(transaction);
            posted.Add(transaction);
        }

        /// <summary>
        /// Tells the modules a payment is about to be split (applied false) or has been (true).
        /// </summary>
        public void ApplyingPayment(bool applied, double amount, DateTime date, PaymentTypes paymentType, Payment payment)
        {
            if (applied)
                PaymentApplied?.Invoke(this, amount, date, paymentType, payment);
            else
                PaymentStarting?.Invoke(this, amount, date, paymentType, payment);
        }

        public void Warn(Guid sourceId, RecordID sourceType, string message)
        {
            Warnings.Add(sourceType + " " + sourceId + ": " + message);
        }

        /// <summary>
        /// Recalculates from a date through the calculation horizon (today plus the portfolio's days
        /// until the horizon).
        /// </summary>
        public void Recalculate(DateTime from)
        {
            Recalculate(from, DateTime.Today.AddDays(Math.Max(0, Portfolio.PortfolioSettings.DaysUntilCalculationHorizon)));
        }

        /// <summary>
        /// Recalculates the loan from a date through another: what was stored before from stays, the
        /// rest is calculated again and, unless projecting or quoting, written back with the loan's
        /// balances and dates.
        /// </summary>
        public void Recalculate(DateTime from, DateTime to)
        {
            Start(from, to);
            Run(from, to);
            Finish();
            if (Amortization == null && ActiveQuote == null)
                Save();
        }

        /// <summary>
        /// Recalculates the whole loan and saves it.
        /// </summary>
        public void RecalculateAndSave(IPortfolioAccess portfolio)
        {
            Recalculate(DateTime.MinValue);
        }

        /// <summary>
        /// What it takes to pay the loan off on a date: the loan is run to that date without saving,
        /// its balances fill the quote, and each module adds its part (accrued interest, closing fees,
        /// suspended payments, a negative escrow balance, ...).
        /// </summary>
        public PayoffQuote GetPayoffQuote(DateTime payoffDate, bool interestOnDayOfClosing, bool skipFutureLateFees)
        {
            var quote = new PayoffQuote()
            {
                InterestOnDayOfClosing = interestOnDayOfClosing,
                SkipFutureLateFees = skipFutureLateFees,
                PayoffTargetDate = payoffDate,
                OverallBalanceDate = payoffDate
            };
            ActiveQuote = quote;
            try
            {
                Start(DateTime.MinValue, payoffDate);
                Run(DateTime.MinValue, payoffDate);
                Preferences settings = Portfolio.PortfolioSettings;
                quote.Principal = settings.RoundCurrency(GetAccount(AccountType.Principal).Balance);
                quote.Interest = settings.RoundCurrency(GetAccount(AccountType.Interest).Balance);
                quote.Fees = settings.RoundCurrency(GetAccount(AccountType.Fees).Balance);
                quote.ExtensionAmount1 = settings.RoundCurrency(GetAccount(AccountType.ExtensionAccount1).Balance);
                quote.ExtensionAmount2 = settings.RoundCurrency(GetAccount(AccountType.ExtensionAccount2).Balance);
                quote.ExtensionAmount3 = settings.RoundCurrency(GetAccount(AccountType.ExtensionAccount3).Balance);
                quote.OverallBalance = settings.RoundCurrency(quote.Principal + quote.Interest + quote.Fees);
                quote.OverallBalanceDescription = settings.FormatCurrency(quote.OverallBalance);
                foreach (ILoanModule module in Engine.Modules)
                    module.QuotePayoff(this, payoffDate, payoffDate, quote);
                Finish();
            }
            finally
            {
                ActiveQuote = null;
            }
            return quote;
        }

        /// <summary>
        /// Lets every module but the one asking catch up on the dates before date, so balances read
        /// on date include them.
        /// </summary>
        public void ProcessThrough(DateTime date)
        {
            ILoanModule caller = running;
            DateTime last = DateTime.MinValue;
            while (true)
            {
                DateTime next = Engine.Modules.Where(m => m != caller).Select(m => m.NextDate).Where(d => d > last && d < date).DefaultIfEmpty(DateTime.MaxValue).Min();
                if (next == DateTime.MaxValue)
                    break;
                foreach (ILoanModule module in Engine.Modules.Where(m => m != caller))
                {
                    running = module;
                    module.PerformTansaction(this, next);
                }
                last = next;
            }
            running = caller;
        }

        private void Start(DateTime from, DateTime to)
        {
            Warnings.Clear();
            LoadAccounts(from);
            foreach (ILoanModule module in Engine.Modules)
                module.PreInitialize(this, Portfolio, LoanRecord);
            foreach (ILoanModule module in Engine.Modules)
                module.Initialize(this, Portfolio, LoanRecord);
            foreach (ILoanModule module in Engine.Modules)
                module.setStartingDate(this, from, to);
        }

        /// <summary>
        /// Each step takes the earliest date a module asks for (from on, not before the last step)
        /// and gives it to every module in order; it ends when none is left up to to. A date is
        /// given again while a module still asks for it (a payment held to that same due date), at
        /// most once per module.
        /// </summary>
        private void Run(DateTime from, DateTime to)
        {
            DateTime last = DateTime.MinValue;
            bool started = false;
            int repeats = 0;
            CalculatedThrough = from;
            while (true)
            {
                DateTime next = Engine.Modules.Select(m => m.NextDate).Where(d => d >= from && (!started || d > last || (d == last && repeats < Engine.Modules.Count))).DefaultIfEmpty(DateTime.MaxValue).Min();
                if (next == DateTime.MaxValue || next > to)
                    break;
                repeats = started && next == last ? repeats + 1 : 0;
                foreach (ILoanModule module in Engine.Modules)
                {
                    running = module;
                    module.PerformTansaction(this, next);
                }
                running = null;
                last = next;
                started = true;
            }
            CalculatedThrough = to;
        }

        private void Finish()
        {
            foreach (ILoanModule module in Engine.Modules)
                module.Unload(this, Portfolio);
        }

        /// <summary>
        /// Takes the stored accounts and the transactions dated before from (a projection or quote
        /// starts empty); the later ones are replaced by this run.
        /// </summary>
        private void LoadAccounts(DateTime from)
        {
            accounts.Clear();
            accountTransactions.Clear();
            posted.Clear();
            replaced.Clear();
            sortableNumber = 0;
            bool stored = Amortization == null && ActiveQuote == null;
            foreach (LoanAccount account in stored ? Data.Accounts : new List<LoanAccount>())
            {
                if (accounts.ContainsKey(account.AccountType))
                    continue;
                List<LoanTransaction> list = Portfolio.GetTransactions(account.AccountID).OrderBy(t => t.TransactionSortableNumber).ToList();
                replaced.AddRange(list.Where(t => t.TransactionDate >= from));
                list = list.Where(t => t.TransactionDate < from).ToList();
                account.Balance = list.Count > 0 ? list.Last().AccountBalance : 0.0;
                sortableNumber = Math.Max(sortableNumber, list.Count > 0 ? list.Max(t => t.TransactionSortableNumber) : 0);
                accounts.Add(account.AccountType, account);
                accountTransactions.Add(account.AccountType, list);
            }
            foreach (AccountType type in Enum.GetValues(typeof(AccountType)))
                GetAccount(type);
        }

        /// <summary>
        /// Writes the accounts, replaces the transactions from the start date on, and sets and writes
        /// the loan's balances and dates as of today.
        /// </summary>
        private void Save()
        {
            foreach (LoanTransaction transaction in replaced)
                Portfolio.Delete(transaction);
            foreach (LoanAccount account in accounts.Values)
                Portfolio.Write(account);
            foreach (LoanTransaction transaction in posted)
                Portfolio.Write(transaction);
            UpdateLoan(DateTime.Today);
            Portfolio.Write(LoanRecord);
        }

        /// <summary>
        /// The loan's stored balances as of a day (the amount due includes what falls due within the
        /// portfolio's future days for the amount due), and its due dates: the oldest one not paid
        /// (the first after the amount due last stood at zero or below), the one before it, and the
        /// latest one reached.
        /// </summary>
        public void UpdateLoan(DateTime today)
        {
            DateTime dueBy = today.AddDays(Portfolio.PortfolioSettings.FutureDaysforAmountDue);
            LoanRecord.AmountDue = BalanceOn(AccountType.AmountDue, dueBy);
            LoanRecord.PrincipalBalance = BalanceOn(AccountType.Principal, today);
            LoanRecord.InterestBalance = BalanceOn(AccountType.Interest, today);
            LoanRecord.FeeBalance = BalanceOn(AccountType.Fees, today);
            LoanRecord.EscrowBalance = BalanceOn(AccountType.Escrow, today);
            LoanRecord.OverallBalance = BalanceOn(AccountType.Ledger, today);
            LoanRecord.CalculatedThrough = CalculatedThrough;
            LoanRecord.CalculationDate = today;
            List<DateTime> dueDates = Engine.HasDueDates ? Engine.DueDates : new List<DateTime>();
            DateTime settled = DateTime.MinValue;
            foreach (LoanTransaction transaction in AccountTransactions(AccountType.AmountDue).Where(t => t.TransactionDate <= dueBy))
            {
                if (Math.Round(transaction.AccountBalance, 2) <= 0)
                    settled = transaction.TransactionDate;
            }
            LoanRecord.NextPaymentDue = dueDates.Where(d => d > settled).DefaultIfEmpty(DateTime.MaxValue).First();
            LoanRecord.PaidThrough = dueDates.Where(d => d < LoanRecord.NextPaymentDue).DefaultIfEmpty(DateTime.MinValue).Last();
            LoanRecord.CurrentDueDate = dueDates.Where(d => d <= today).DefaultIfEmpty(DateTime.MinValue).Last();
        }

        /// <summary>
        /// Sets and writes the loan's balances and due dates as of today from its stored
        /// transactions, without calculating anything.
        /// </summary>
        public void RefreshAmountDue()
        {
            LoadAccounts(DateTime.MaxValue);
            Engine.rpMod?.PreInitialize(this, Portfolio, LoanRecord);
            CalculatedThrough = LoanRecord.CalculatedThrough;
            UpdateLoan(DateTime.Today);
            Portfolio.Write(LoanRecord);
        }

        private double BalanceOn(AccountType type, DateTime date)
        {
            LoanTransaction last = AccountTransactions(type).LastOrDefault(t => t.TransactionDate <= date);
            return last == null ? 0.0 : last.AccountBalance;
        }
    }
}
