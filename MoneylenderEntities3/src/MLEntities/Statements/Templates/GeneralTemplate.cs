/*
 * Builds the table of named tags that a statement, coupon, report header, payoff quote, check,
 * escrow or tax-form template can use, keyed by tag name. The constructor stores the company
 * settings, picks a date format from them, then LoadTags fills the dictionary for one template
 * type. Most types start from the statement set and add their own group. A tag is either a plain
 * entry with a null value or a computed entry that holds a method for getting its value. Each
 * entry may carry a format string taken from the company settings or the chosen date format.
 */
using System;
using System.Collections.Generic;

using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Statements;

using MLEntities.Statements.Templates.Statement;
using MLEntities.Statements.Templates;

using CompanySettings = MineDex.CompanyStore;
using LenderAccessor = MoneylenderEntities3.LenderAccess;
using CheckDocument = MLEntities.Statements.Templates.Check.Check;

using TemplateTagRE = System.Text.RegularExpressions.Regex;

namespace MLEntities.Statements.Templates
{
    /// <summary>
    /// Provides for the loading, storage, and runtime modification of document templates
    /// for printing statements, coupons, letters, notices, etc. for loans.
    /// </summary>
    public partial class GeneralTemplate
    {
        /// <summary>
        /// Builds the template tags available for the given type of template.
        /// </summary>
        /// <param name="templateType">The type of template whose tags are loaded.</param>
        /// <param name="companySettings">Company settings to be used to format tags.</param>
        public GeneralTemplate(TemplateType templateType, CompanySettings companySettings)
        {
            // Both assignments must come before LoadTags, because the tag-adding methods read
            // company for currency, interest and custom-field settings and pass dateFormat to date
            // tags.
            company = companySettings;
            // These are composite format strings: the long form writes the full month name, the
            // day without a leading zero and a four-digit year; "{0:d}" writes the current
            // culture's short date.
            dateFormat = companySettings.UseLongDates ? "{0:MMMM d, yyyy}" : "{0:d}";
            LoadTags(templateType);
        }

        //--------------------------------------------------------------------
        // internals

        private string
            dateFormat;
        /// <summary>
        /// Maps each tag name to its tag; Dictionary.Add throws on a repeated key, so every name
        /// loaded for one template type must be unique.
        /// </summary>
        private Dictionary<string, ITemplateTag>
            tags;
        private CompanySettings
            company;
        private LenderAccessor
            lender;
        private IPortfolioAccess
            portfolio;
        private DateTime
            currentDate;
        private Payment
            payment;
        private CheckDocument
            check;
        private LenderAccessor
            alternateLender;
        private List<LoanBorrowerSetting>
            borrowerSettings;

        /// <summary>
        /// The first day of the previous calendar year.
        /// </summary>
        private DateTime yearStartDate =
            new DateTime( DateTime.Now.Year - 1, 1, 1);

        /// <summary>
        /// Replaces any earlier dictionary, so each call starts from an empty tag set.
        /// </summary>
        private void LoadTags(TemplateType templateType)
        {
            tags = new Dictionary<string, ITemplateTag>();

            switch (templateType)
            {
                case TemplateType.Statement: AddStatementTags(); break;
                case TemplateType.Coupon: AddCouponTags(); break;
                case TemplateType.ReportHeaderLoan: AddLoanReportHeaderTags(); break;
                case TemplateType.ReportHeaderLender: AddLenderReportHeaderTags(); break;
                case TemplateType.PayoffQuote: AddPayoffQuoteTags(); break;
                case TemplateType.Check: AddCheckTags(); break;
                case TemplateType.Escrow: AddEscrowTags(); break;
                case TemplateType.USAForm1098: AddForm1098Tags(); break;
                case TemplateType.USAForm1096: AddForm1096Tags(); break;
                // An unlisted template type adds no type-specific tags, but still reaches the call
                // after the switch.
                default: break;
            }

            // Runs for every template type, including the default case, after the type-specific
            // tags are in place.
            BBBVMTZBGFXNXNFWNBHX();
        }

        //--------------------------------------------------------------------
        // Statement template

        private void AddStatementTags()
        {
            BQJPLLHZVMLDDTLFTBGF();
            // Invoked once for each of the numbers 1 to 4; because the dictionary rejects repeated
            // keys, any names it registers must differ from one number to the next.
            PSLLJVSSRJNQJSMDLDDW(1);
            PSLLJVSSRJNQJSMDLDDW(2);
            PSLLJVSSRJNQJSMDLDDW(3);
            PSLLJVSSRJNQJSMDLDDW(4);
            SPJMZTTKJJSQXKTSGGSH();
            NZPFGVPMXVKRWTPJVFSQ();

            // Every amortization tag from here through LoanAmortizedFinanceCharge is registered
            // with the same value method, VKTCVTLGWXHRVNWLFHXN; only the name, description and
            // format string differ.
            AddComputedTag("LoanAmortizedTotal",
                "Total amount to be paid according to the amortization schedule.",
                new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( VKTCVTLGWXHRVNWLFHXN),
                company.CurrencyStringFormat);

            AddComputedTag("LoanAmortizedTotalPI",
                "Total principal and interest scheduled to be paid according to the amortization schedule.",
                new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( VKTCVTLGWXHRVNWLFHXN),
                company.CurrencyStringFormat);

            AddComputedTag("LoanAmortizedInterest",
                "The amount of computed interest to be paid according to the amortization schedule.",
                new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( VKTCVTLGWXHRVNWLFHXN),
                company.CurrencyStringFormat);

            AddComputedTag("LoanAmortizedFees",
                "The amount of fees scheduled to be paid on the loan according to the amortization schedule.",
                new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( VKTCVTLGWXHRVNWLFHXN),
                company.CurrencyStringFormat);

            AddComputedTag("LoanAmortizedInterestAndFees",
                "The amount of computed interest and fees scheduled to be paid according to the amortization schedule.",
                new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( VKTCVTLGWXHRVNWLFHXN),
                company.CurrencyStringFormat);

            // The APR is formatted with the company's interest format rather than the currency
            // format used by the amounts around it.
            AddComputedTag("LoanAmortizedAPR",
                "The calculated APR for the loan according to the amortization schedule.",
                new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( VKTCVTLGWXHRVNWLFHXN),
                company.InterestStringFormat);

            // No format string is given because this tag yields text rather than a number.
            AddComputedTag("LoanAmortizedPaymentSchedule",
                "A written description of the number and amounts of payments to be made on the loan based on the amortization of the loan.",
                new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( VKTCVTLGWXHRVNWLFHXN),
                null);

            AddComputedTag("LoanAmortizedAmountFinanced",
                "The first principal disbursal minus the points paid on the loan.",
                new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( VKTCVTLGWXHRVNWLFHXN),
                company.CurrencyStringFormat);

            AddComputedTag("LoanAmortizedFinanceCharge",
                "The cost of the loan (interest, fees, and points) for disclosure alongside the APR.",
                new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( VKTCVTLGWXHRVNWLFHXN),
                company.CurrencyStringFormat);

            // A plain tag whose value starts as null and has no format string.
            AddTag("BorrowerAllFormattedName",
                "A formatted list of all names for every borrower associated with a loan.");
        }

        //--------------------------------------------------------------------
        // Coupon

        private void AddCouponTags()
        {
            BQJPLLHZVMLDDTLFTBGF();
            PSLLJVSSRJNQJSMDLDDW(1);
            PSLLJVSSRJNQJSMDLDDW(2);
            PSLLJVSSRJNQJSMDLDDW(3);
            PSLLJVSSRJNQJSMDLDDW(4);
            SPJMZTTKJJSQXKTSGGSH();

            // Coupons reuse the first block of statement calls but not the amortization tags, and
            // add three payment fields.
            AddTag("PaymentNumber",
                "The number for this voucher payment out of the total payments due on the loan.");

            AddTag("PaymentAmount",
                "The amount due for a voucher payment.",
                company.CurrencyStringFormat);

            AddTag("PaymentDueDate",
                "The date the voucher payment is due.",
                dateFormat);
        }

        //--------------------------------------------------------------------
        // Report Header

        private void AddLoanReportHeaderTags()
        {
            BQJPLLHZVMLDDTLFTBGF();
            PSLLJVSSRJNQJSMDLDDW(1);
            PSLLJVSSRJNQJSMDLDDW(2);
            PSLLJVSSRJNQJSMDLDDW(3);
            PSLLJVSSRJNQJSMDLDDW(4);
            SPJMZTTKJJSQXKTSGGSH();

            AddTag("ReportTitle",
                "The title of the current report.");

            AddTag("ReportDescription",
                "Description of the report being run.");

            AddTag("ReportStartDate",
                "Beginning date of the reporting period.",
                dateFormat);

            AddTag("ReportEndDate",
                "Ending date of the reporting period.",
                dateFormat);
        }

        //--------------------------------------------------------------------
        // Report Header

        private void AddLenderReportHeaderTags()
        {
            // The lender header calls only SPJMZTTKJJSQXKTSGGSH before the report fields. It skips
            // the other setup calls and the numbered calls made for the loan header.
            SPJMZTTKJJSQXKTSGGSH();

            AddTag("ReportTitle",
                "The title of the current report.");

            AddTag("ReportDescription",
                "Description of the report being run.");

            AddTag("ReportStartDate",
                "Beginning date of the reporting period.",
                dateFormat);

            AddTag("ReportEndDate",
                "Ending date of the reporting period.",
                dateFormat);
        }

        //--------------------------------------------------------------------
        // PayoffQuote template

        private void AddPayoffQuoteTags()
        {
            // A payoff quote gets the whole statement set first, so HLLLDFWHPTCXFZPSNNZF must not
            // reuse any statement tag name.
            AddStatementTags();
            HLLLDFWHPTCXFZPSNNZF();
        }

        //--------------------------------------------------------------------
        // Check template

        private void AddCheckTags()
        {
            // Same pattern as the payoff quote: the full statement set, then the check-specific
            // group.
            AddStatementTags();
            VTDFKFSKGWFFZTZPPQRH();
        }

        //--------------------------------------------------------------------
        // Escrow template

        private void AddEscrowTags()
        {
            // Escrow templates extend the statement set in the same way.
            AddStatementTags();
            HNWZKMBSDWJVQFRFFHMZ();
        }

        //--------------------------------------------------------------------
        // USAForm1098 template

        private void AddForm1098Tags()
        {
            // The 1098 form adds its group on top of the full statement set.
            AddStatementTags();
            WSMMCBKZZMKBBCDMHHBX();
        }

        //--------------------------------------------------------------------
        // Form 1096

        private void AddForm1096Tags()
        {
            // The 1096 form follows the same statement-plus-group pattern.
            AddStatementTags();
            BZZZJLFJSBFQFRDSDJFL();
        }

        //--------------------------------------------------------------------

        private void AddCustomFieldTags( RecordID recordId)
        {
            // Adds nothing when the company defines no custom fields for this record type.
            if (!company.CustomFields.ContainsKey(recordId))
                return;

            foreach (CompanySettings.FieldProperties h in
                company.CustomFields[recordId])
            {
                // The name joins the enum member name and the field name; for example,
                // RecordID.Borrower with a field named "Employer" gives "CustomBorrowerEmployer".
                // All of these tags share the getter SPNFCVXJSJCDBGSNJQGP.
                AddComputedTag("Custom" + recordId.ToString() + h.FieldName,
                    "The contents of the " + recordId.ToString() + " custom " +
                    h.FieldName + " field.",
                    new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( SPNFCVXJSJCDBGSNJQGP));
            }
        }

        /// <summary>
        /// Like AddCustomFieldTags for borrowers, but puts the borrower number into each name so
        /// that several borrowers can be loaded without key clashes.
        /// </summary>
        private void AddBorrowerCustomFieldTags(int borrowerNumber)
        {
            if (!company.CustomFields.ContainsKey(RecordID.Borrower))
                return;

            foreach (CompanySettings.FieldProperties h in
                company.CustomFields[RecordID.Borrower])
            {
                // With borrowerNumber 2 and a field named "Employer" the name is
                // "CustomBorrower2Employer"; every such tag uses the getter VPBZZCZXSWFMGDTQKLMH.
                AddComputedTag("CustomBorrower" + borrowerNumber.ToString() + h.FieldName,
                    "The contents of the borrower's custom " +
                    h.FieldName + " field for borrower " + borrowerNumber.ToString() + ".",
                    new QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV( VPBZZCZXSWFMGDTQKLMH));
            }
        }

        private void AddTag(string tagName,
            string description, string formatString = null)
        {
            // TagValue starts as null, so this tag has no value until one is assigned after
            // loading.
            QBQKWTBTNTSXSBQSDMNG g = new QBQKWTBTNTSXSBQSDMNG
            {
                TagName = tagName,
                TagValue = null,
                FormatString = formatString,
                Description = description
            };

            // Throws ArgumentException if tagName was already added for this template type.
            tags.Add(tagName, g);
        }

        private void AddComputedTag(string tagName,
            string description,
            QCRQXPGXJJDNPDPBMMJK.JCMCFMMKKFCTFJXFDWDV getValue,
            string formatString = null)
        {
            // TagValue is not set here; the tag obtains its value through the GetValue method
            // instead.
            QCRQXPGXJJDNPDPBMMJK g = new QCRQXPGXJJDNPDPBMMJK
            {
                TagName = tagName,
                FormatString = formatString,
                Description = description,
                GetValue = getValue
            };

            // Shares the dictionary with AddTag, so a computed tag and a plain tag cannot have the
            // same name.
            tags.Add(tagName, g);
        }
    }
}
