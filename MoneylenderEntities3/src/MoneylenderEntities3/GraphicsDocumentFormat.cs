using System;
using System.Collections.Generic;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The tags and values of one template being drawn for a loan (TemplatePrinter calls it
    /// TemplateSubstitutions). TemplateDocument hands it the document's data by template type,
    /// tells it the page being drawn, and its text items are filled from it.
    /// </summary>
    public class GraphicsDocumentFormat : StatementData
    {
        public GraphicsDocumentFormat(TemplateType type, Preferences settings) : base(type, settings)
        {
        }

        public void DrawPayoffquote(PayoffQuote quote, Loan loan, IPortfolioAccess portfolio) => AddLoanData(quote, loan, portfolio);

        public void DrawCheck(CheckData check, Loan loan, IPortfolioAccess portfolio) => AddLoanData(check, loan, portfolio);

        public void DrawUSAForm1098(InterestStatement form, Loan loan, IPortfolioAccess portfolio, DateTime target) => AddLoanData(form, loan, portfolio, target);

        public void DrawUSAForm1096(FormReportSummary form, Loan loan, IPortfolioAccess portfolio, DateTime target) => AddLoanData(form, loan, portfolio, target);

        public void DrawEscrowStatement(MoneylenderEntities.EscrowAnalysis analysis, Loan loan, IPortfolioAccess portfolio) => AddLoanData(analysis, loan, portfolio);

        /// <summary>
        /// A statement, letter or other template: the loan's values as of the target date.
        /// </summary>
        public void DrawLoanDefaultMessage(Loan loan, IPortfolioAccess portfolio, DateTime target) => AddLoanData(new StatementPeriodData { StartDate = target }, loan, portfolio);

        /// <summary>
        /// A coupon for one scheduled payment of the loan.
        /// </summary>
        public void DrawCoupon(DueDateEntry payment, Loan loan, IPortfolioAccess portfolio) => AddLoanData(payment, loan, portfolio);

        /// <summary>
        /// Values given by name; a name that is no tag yet becomes one.
        /// </summary>
        public void DrawDictionaryOfStrings(Dictionary<string, string> values) => AddLoanData(values);

        /// <summary>
        /// Sets the page tags for page (of pages) before its items are drawn.
        /// </summary>
        public void MapObjectToCell(int page, int pages) => SetPage(page, pages);

        /// <summary>
        /// The text with every tag replaced by its value (the e-mail subject and body).
        /// </summary>
        public string ReplaceStringsWith(string text) => string.IsNullOrEmpty(text) ? "" : Substitute(text);
    }
}
