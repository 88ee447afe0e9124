using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Statements;

namespace MoneylenderEntities3.Packeting
{
    /// <summary>
    /// The values of a document's loan tags (LoanAccountNumber, LoanOverallBalance,
    /// LoanNextPaymentDate, ...) for the loan it prints, as of its target date. Some tags are
    /// worked out from other tags of the same document.
    /// </summary>
    public partial class LoanPacket
    {
        private readonly Dictionary<string, ITemplateTag> AllTemplateTags;
        private readonly Preferences Settings;
        private CompleteLoanRecord CurrentLoan;
        private Payment BalloonPayment;
        private bool balloonLoaded;

        /// <summary>
        /// The date the year-to-date and last-year totals count from.
        /// </summary>
        private DateTime TodaysDate;

        private IPortfolioAccess RateSettings => CurrentLoan.Access;

        public LoanPacket(Dictionary<string, ITemplateTag> allTemplateTags, Preferences settings)
        {
            AllTemplateTags = allTemplateTags;
            Settings = settings;
        }

        /// <summary>
        /// The loan whose values the tags show from now on, as of the target date.
        /// </summary>
        public void Load(CompleteLoanRecord loan, DateTime target)
        {
            CurrentLoan = loan;
            TodaysDate = target;
            BalloonPayment = null;
            balloonLoaded = false;
        }

        public object LoanValue(string tagName) => GetLoanTagValue(tagName);

        private double PostPaymentBalanceForDate(AccountType account, DateTime date) => StatementData.GetBalanceAtDate(CurrentLoan, account, date);

        /// <summary>
        /// The last payment of the loan's projected amortization schedule, worked out once.
        /// </summary>
        private void GetBalloonPayment()
        {
            if (balloonLoaded)
                return;
            balloonLoaded = true;
            var schedule = CalculatorManager.BuildAmortizationSchedule(CurrentLoan.Access, CurrentLoan.Loan);
            BalloonPayment = schedule?.Payments?.LastOrDefault();
        }

        private DateTime? PreviousDueDate => DueDateBefore(CurrentLoan.DueDates);

        private DateTime? ExtendedPreviousDueDate => DueDateBefore(CurrentLoan.ExtendedDueDates);

        /// <summary>
        /// The due date before the loan's current due date in the list; none when the current one
        /// is first or not in the list.
        /// </summary>
        private DateTime? DueDateBefore(List<DateTime> dueDates)
        {
            int i = dueDates.IndexOf(CurrentLoan.Loan.CurrentDueDate);
            return i < 1 ? (DateTime?)null : dueDates[i - 1];
        }

        /// <summary>
        /// The loan's own grace period, or the portfolio's when the loan has none (int.MinValue).
        /// </summary>
        private int GraceDays => CurrentLoan.Loan.GracePeriod != int.MinValue ? CurrentLoan.Loan.GracePeriod : Settings.GracePeriod;
    }
}
