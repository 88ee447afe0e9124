using System;
using System.Collections.Generic;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Statements;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The values of a document's escrow, escrow analysis, recent payment, custom field and
    /// amortization tags for one loan. The document registers the tags once and loads each loan
    /// it prints (Load); the values are read when a template first uses a tag.
    /// </summary>
    public partial class LoanStatement
    {
        private readonly Dictionary<string, ITemplateTag> Tags;
        private readonly Preferences Settings;
        private readonly string DateFormat;
        private CompleteLoanRecord Report;
        private IPortfolioAccess Access;
        private CompleteLoanRecord FullAmortizationSummary;
        private Payment LastPayment;
        private List<LoanBorrowerSetting> _loanBorrowers;

        /// <summary>
        /// The escrow analysis the escrow analysis tags show; none (blank tags) until set.
        /// </summary>
        public MoneylenderEntities.EscrowAnalysis EscrowPayment { get; set; }

        public LoanStatement(Dictionary<string, ITemplateTag> tags, Preferences settings, string dateFormat)
        {
            Tags = tags;
            Settings = settings;
            DateFormat = dateFormat;
        }

        /// <summary>
        /// The loan whose values the tags show from now on.
        /// </summary>
        public void Load(CompleteLoanRecord loan)
        {
            Report = loan;
            Access = loan.Access;
            FullAmortizationSummary = null;
            LastPayment = null;
            _loanBorrowers = null;
        }

        public object EscrowValue(string tagName) => Report == null ? null : LoanEscrowTags(tagName);

        public object RecentPaymentValue(string tagName) => Report == null ? null : LoanRecentPayment(tagName);

        /// <summary>
        /// A CustomLoan, CustomLender or CustomBorrower&lt;n&gt; tag's value.
        /// </summary>
        public object CustomValue(string tagName)
        {
            if (Report == null)
                return null;
            return tagName.StartsWith("CustomBorrower") ? GetBorrowerValue(tagName) : GetLoanValue(tagName);
        }

        public object AmortizationValue(string tagName) => Report == null ? null : GetGeneralValue(tagName);

        public void RegisterEscrowAnalysisTags() => LoadEscrowTags();

        /// <summary>
        /// The tags of the loan's projected amortization (a statement, letter or contract's
        /// disclosure figures).
        /// </summary>
        public void RegisterAmortizationTags()
        {
            AddTag("LoanAmortizedTotal", "Total amount to be paid according to the amortization schedule.", AmortizationValue, Settings.CurrencyStringFormat);
            AddTag("LoanAmortizedTotalPI", "Total principal and interest scheduled to be paid according to the amortization schedule.", AmortizationValue, Settings.CurrencyStringFormat);
            AddTag("LoanAmortizedInterest", "The amount of computed interest to be paid according to the amortization schedule.", AmortizationValue, Settings.CurrencyStringFormat);
            AddTag("LoanAmortizedFees", "The amount of fees scheduled to be paid on the loan according to the amortization schedule.", AmortizationValue, Settings.CurrencyStringFormat);
            AddTag("LoanAmortizedInterestAndFees", "The amount of computed interest and fees scheduled to be paid according to the amortization schedule.", AmortizationValue, Settings.CurrencyStringFormat);
            AddTag("LoanAmortizedAPR", "The calculated APR for the loan according to the amortization schedule.", AmortizationValue, Settings.InterestStringFormat);
            AddTag("LoanAmortizedPaymentSchedule", "A written description of the number and amounts of payments to be made on the loan based on the amortization of the loan.", AmortizationValue, null);
            AddTag("LoanAmortizedAmountFinanced", "The first principal disbursal minus the points paid on the loan.", AmortizationValue, Settings.CurrencyStringFormat);
            AddTag("LoanAmortizedFinanceCharge", "The cost of the loan (interest, fees, and points) for disclosure alongside the APR.", AmortizationValue, Settings.CurrencyStringFormat);
        }

        private void AddTag(string name, string description, TemplateTagDictionary.GetTagValue getter, string format)
        {
            Tags[name] = new TemplateTagDictionary { TagName = name, Description = description, GetValue = getter, FormatString = format };
        }

        private static double GetBorrowerBalance(CompleteLoanRecord loan, AccountType account, DateTime date) => StatementData.GetBalanceAtDate(loan, account, date);
    }
}
