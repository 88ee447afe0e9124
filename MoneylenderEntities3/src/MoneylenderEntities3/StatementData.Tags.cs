using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities;
using MoneylenderEntities3.Packeting;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Statements;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The tags of one printed document and their values. StatementData.cs registers the tag
    /// groups and takes the document's data; StatementProcessor.cs (the same class) fills the
    /// borrower, lender, date, payoff, check and payment values; the loan's own tags are registered
    /// by FieldListsBuilder and valued by LoanPacket (loan values) and LoanStatement (escrow,
    /// recent payments, custom fields, amortization).
    /// </summary>
    public partial class StatementData
    {
        /// <summary>
        /// The borrower slots a template can name: Borrower1 (the primary borrower) to Borrower4.
        /// </summary>
        public const int BorrowerSlots = 4;

        private readonly Dictionary<string, ITemplateTag> tagCollection = new Dictionary<string, ITemplateTag>();
        private readonly Preferences ParentStore;
        private readonly string safeDateFormat;
        private StatementPeriodData statementPeriodData;
        private readonly LoanPacket loanValues;
        private readonly LoanStatement loanStatement;

        /// <summary>
        /// The loan being printed, with its records; null until a loan's data is added.
        /// </summary>
        private CompleteLoanRecord Loan;
        private List<LoanBorrowerSetting> mLoanBorrowers;
        /// <summary>
        /// The date the loan's borrowers, lenders and balances are taken as of.
        /// </summary>
        private DateTime targetDate;

        private Dictionary<string, ITemplateTag> Strings => tagCollection;
        private Preferences TheConfig => ParentStore;

        /// <summary>
        /// Registers the tags a template of the given type can use: the date and page tags, the
        /// lender, four borrower slots and the loan's tags for every type, and the payoff, check,
        /// tax form, report or escrow analysis tags for those types.
        /// </summary>
        public StatementData(TemplateType type, Preferences settings)
        {
            ParentStore = settings ?? new Preferences();
            safeDateFormat = ParentStore.UseLongDates ? "{0:MMMM d, yyyy}" : "{0:d}";
            loanValues = new LoanPacket(tagCollection, ParentStore);
            loanStatement = new LoanStatement(tagCollection, ParentStore, safeDateFormat);

            populateGroupOther();
            populateGroupLender();
            for (int slot = 1; slot <= BorrowerSlots; slot++)
            {
                populateGroupBorrower(slot);
            }
            new FieldListsBuilder(tagCollection, ParentStore, safeDateFormat, loanValues.LoanValue, loanStatement.EscrowValue, loanStatement.RecentPaymentValue, loanStatement.CustomValue);

            switch (type)
            {
                case TemplateType.Statement:
                    loanStatement.RegisterAmortizationTags();
                    break;
                case TemplateType.PayoffQuote:
                    populateGroupPayoff();
                    break;
                case TemplateType.Check:
                    populateCheckGroup();
                    break;
                case TemplateType.Coupon:
                    setTagValue("PaymentNumber", "The number of the payment this coupon is for.");
                    setTagValue("PaymentAmount", "The amount of the payment this coupon is for.", ParentStore.CurrencyStringFormat);
                    setTagValue("PaymentDueDate", "The date the payment this coupon is for is due.", safeDateFormat);
                    break;
                case TemplateType.USAForm1098:
                    populateGroupUsaForm1098();
                    StandardCSharpTags();
                    break;
                case TemplateType.USAForm1096:
                    populateGroupUsaForm1096();
                    StandardCSharpTags();
                    break;
                case TemplateType.ReportHeaderLoan:
                case TemplateType.ReportHeaderLender:
                    setTagValue("ReportTitle", "The name of the report.");
                    setTagValue("ReportDescription", "The description of the report.");
                    setTagValue("ReportStartDate", "The first date the report covers.", safeDateFormat);
                    setTagValue("ReportEndDate", "The last date the report covers.", safeDateFormat);
                    break;
                case TemplateType.Escrow:
                    loanStatement.RegisterEscrowAnalysisTags();
                    break;
            }
        }

        /// <summary>
        /// Replaces every tag in the text by its value.
        /// </summary>
        public string Substitute(string text) => SubstBody(text);

        /// <summary>
        /// Sets the page tags for the page about to be drawn.
        /// </summary>
        public void SetPage(int page, int pages) => SetPageNoInformation(page, pages);

        /// <summary>
        /// The loan's data as of the escrow analysis' start, with the analysis for the escrow tags.
        /// </summary>
        public void AddLoanData(MoneylenderEntities.EscrowAnalysis analysis, Records.Loan loan, IPortfolioAccess portfolio)
        {
            populateGroupPayoffBlock(loan, portfolio, analysis.StartDate);
            loanStatement.EscrowPayment = analysis;
        }

        /// <summary>
        /// Registers a tag with no value yet, replacing one of the same name.
        /// </summary>
        private void setTagValue(string name, string description, string format = null)
        {
            tagCollection[name] = new TemplateTag { TagName = name, Description = description, FormatString = format };
        }

        /// <summary>
        /// Registers a tag whose value is read when a template first uses it.
        /// </summary>
        private void AddOverwriteTag(string name, string description, TemplateTagDictionary.GetTagValue getter, string format)
        {
            tagCollection[name] = new TemplateTagDictionary { TagName = name, Description = description, GetValue = getter, FormatString = format };
        }

        private void populateCustomBorrowerTags(int borrowerID)
        {
            foreach (var field in CustomFields(RecordID.Borrower))
            {
                AddOverwriteTag("CustomBorrower" + borrowerID + field.FieldName, "The " + field.FieldName + " custom field of borrower " + borrowerID + ".", loanStatement.CustomValue, null);
            }
        }

        private void populateCustomLenderTags(RecordID record)
        {
            foreach (var field in CustomFields(record))
            {
                AddOverwriteTag("CustomLender" + field.FieldName, "The " + field.FieldName + " custom field of the servicing lender.", loanStatement.CustomValue, null);
            }
        }

        private IEnumerable<Preferences.CustomField> CustomFields(RecordID record)
        {
            List<Preferences.CustomField> fields;
            if (ParentStore.CustomFields != null && ParentStore.CustomFields.TryGetValue(record, out fields))
                return fields;
            return Enumerable.Empty<Preferences.CustomField>();
        }

        /// <summary>
        /// Takes the loan's values as of the target date: its borrowers in their slots (primary
        /// first; an empty slot prints blank), its servicing lender, the date tags, and the loan's
        /// own tags.
        /// </summary>
        private void populateGroupPayoffBlock(Records.Loan loan, IPortfolioAccess portfolio, DateTime target)
        {
            Loan = new CompleteLoanRecord(portfolio, loan);
            mLoanBorrowers = null;
            targetDate = target;
            loanValues.Load(Loan, target);
            loanStatement.Load(Loan);

            for (int slot = 1; slot <= BorrowerSlots; slot++)
            {
                Borrower borrower = slot <= LoanBorrowers.Count ? portfolio.Read<Borrower>(LoanBorrowers[slot - 1].BorrowerID) : null;
                if (borrower == null)
                {
                    foreach (var tag in tagCollection.Values.Where(t => t.TagName.StartsWith("Borrower" + slot) && !(t is TemplateTagDictionary)))
                        tag.TagValue = null;
                    continue;
                }
                if (borrower.FormattedName == null)
                    borrower.FormatFormattedName(ParentStore);
                PopulateBorrowerTags(slot, borrower);
            }

            if (Loan.ServicingLender != null)
                PopulateLenderTags(Loan.ServicingLender);
            PopulateDateTags(target);
        }

        private void populateGroupLender(Lender lender) => PopulateLenderTags(lender);

        private void setGroupOtherForTarget(DateTime target) => PopulateDateTags(target);

        /// <summary>
        /// The payoff quote's values (the payoff overload of AddLoanData calls this).
        /// </summary>
        private void populateCheckGroup(PayoffQuote quote) => PopulatePayoffTags(quote);

        /// <summary>
        /// The check's values (the overload of AddLoanData for a check's data calls this).
        /// </summary>
        private void populateGroupAccountBalanceData(CheckData check) => PopulateCheckTags(check);

        /// <summary>
        /// The scheduled payment a coupon is printed for.
        /// </summary>
        private void populateGroupCustomNaaRequest(DueDateEntry payment) => PopulatePaymentTags(payment);

        // Borrowers on the loan on the target date (an unset end date, MinValue, has not come),
        // primary first, then by when they joined the loan.
        private bool IsBorrowerIncluded(LoanBorrowerSetting setting) => setting.DateBeginning <= targetDate && (setting.DateEnding >= targetDate || setting.DateEnding == DateTime.MinValue);
        private bool BorrowerSortFlag(LoanBorrowerSetting setting) => !setting.IsPrimary;
        private DateTime BorrowerSortDate(LoanBorrowerSetting setting) => setting.DateBeginning;
    }

    /// <summary>
    /// The period a statement covers, starting on its target date.
    /// </summary>
    public class StatementPeriodData
    {
        public DateTime StartDate { get; set; }
    }
}
