/*
 * Builds and holds the set of merge tags that a document template of a given type can use. The
 * constructor fixes the date format, then SetupTags fills a fresh dictionary. It first adds the
 * tag group for the requested TemplateType and then the base tags. Each group is built from shared
 * field-setup helpers and the two SetupTag overloads. One overload makes a tag with no value of
 * its own, and the other makes a tag that reads its text through a getter delegate. Tags are keyed
 * by name, so each name may be registered only once per instance.
 */
using System;
using System.Text;
using System.Windows;
using System.Printing;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Collections.Generic;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Statements;
using MoneylenderEntities3.Templates;
using NyxBase.MultiPageTemplating;

#pragma warning disable 1591 // Suppress warning complaining about missing comments
public partial class MergeTemplate2018
{

    /// <summary>
    /// Lookup from tag name to tag, rebuilt by SetupTags; Dictionary.Add rejects a second tag with
    /// a name already present.
    /// </summary>
    Dictionary<string, ITemplateTag> _MergeTags;
    TemplateLoader _templateLoader;

    IPortfolioAccess _portfolioAccess { get; set; }

    /// <summary>
    /// Used to tag the cutoff date for transactions associated with a loan.
    /// </summary>
    DateTime _cutOffDate;

    /// <summary>
    /// January 1 of the year before the current one, computed once when the instance is created.
    /// </summary>
    DateTime _defaultStartDate = new DateTime(DateTime.Now.Year - 1, 1, 1);

    Payment _cachedPayment { get; set; }
    Loan _cachedLoan { get; set; }

    TemplateLoader _alternateTemplateLoader;

    private List<LoanBorrowerSetting> _borrowerSettings = null;

	/// <summary>
	/// Standard constructor
	/// </summary>
	/// <param name="templateType">Template tagset type to create. By default, create all possible tags.</param>
	public MergeTemplate2018(TemplateType templateType)
	{
        // Must run before SetupTags, because coupon and report date tags copy dateTagFormat as
        // their format string when they are created.
        dateTagFormat = (Common.Settings.UseLongDates ? "{0:MMMM d, yyyy}" : "{0:d}");
        SetupTags(templateType);
	}

    /// <summary>
    /// Prepare the dictionary of tags based on the template type requested.
    /// </summary>
    /// <param name="templateType"></param>
    private void SetupTags(TemplateType templateType)
    {
        // A new dictionary on each call, so tags from an earlier setup never carry over.
        _MergeTags = new Dictionary<string, ITemplateTag>();
        switch (templateType)
        {
            case TemplateType.Statement:
                LoadLoanTags();
                break;
            case TemplateType.Coupon:
                LoadCouponTags();
                break;
            case TemplateType.ReportHeaderLoan:
                LoadReportLoanTags();
                break;
            case TemplateType.ReportHeaderLender:
                 LoadReportLenderTags();
                break;
            case TemplateType.PayoffQuote:
                LoadPayoffQuoteTags();
                break;
            case TemplateType.Check:
                LoadChequeTags();
                break;
            case TemplateType.Escrow:
                LoadEscrowTags();
                break;
            case TemplateType.USAForm1098:
                LoadUSAForm1098Tags();
                break;
            case TemplateType.USAForm1096:
                LoadUSAForm1096Tags();
                break;
        }
        // Runs after every case, including a TemplateType with no case, which then gets only the
        // base tags.
        BaseTags();

	}
    /// <summary>
    /// Load tags for the main statements.
    /// </summary>
    private void LoadLoanTags()
    {
        
        SetupLoanFields();

        // Standard tags.
        SetupLenderFields(1);
        // Lender field sets 1 through 4 are registered one after another.
        SetupLenderFields(2);
        SetupLenderFields(3);
        SetupLenderFields(4);
        SetupPortfolioFields();
        SetupLoanPaymentFields();

        // All the amortization tags below share the GetAmortizedLoanTotal getter and differ only
        // in tag name and format string. The APR uses the interest format, and the payment
        // schedule uses no format.
        SetupTag("LoanAmortizedTotal", "Total amount to be paid according to the amortization schedule.", new MergeTag2018.GetString(GetAmortizedLoanTotal), Common.CurrencyStringFormat);
        SetupTag("LoanAmortizedTotalPI", "Total principal and interest scheduled to be paid according to the amortization schedule.", new MergeTag2018.GetString(GetAmortizedLoanTotal), Common.CurrencyStringFormat);
        SetupTag("LoanAmortizedInterest", "The amount of computed interest to be paid according to the amortization schedule.", new MergeTag2018.GetString(GetAmortizedLoanTotal), Common.CurrencyStringFormat);
        SetupTag("LoanAmortizedFees", "The amount of fees scheduled to be paid on the loan according to the amortization schedule.", new MergeTag2018.GetString(GetAmortizedLoanTotal), Common.CurrencyStringFormat);
        SetupTag("LoanAmortizedInterestAndFees", "The amount of computed interest and fees scheduled to be paid according to the amortization schedule.", new MergeTag2018.GetString(GetAmortizedLoanTotal), Common.CurrencyStringFormat);
        SetupTag("LoanAmortizedAPR", "The calculated APR for the loan according to the amortization schedule.", new MergeTag2018.GetString(GetAmortizedLoanTotal), Common.Settings.InterestStringFormat);
        SetupTag("LoanAmortizedPaymentSchedule", "A written description of the number and amounts of payments to be made on the loan based on the amortization of the loan.", new MergeTag2018.GetString(GetAmortizedLoanTotal), null);

        SetupTag("LoanAmortizedAmountFinanced", "The first principal disbursal minus the points paid on the loan.", new MergeTag2018.GetString(GetAmortizedLoanTotal), Common.CurrencyStringFormat);
        SetupTag("LoanAmortizedFinanceCharge", "The cost of the loan (interest, fees, and points) for disclosure alongside the APR.", new MergeTag2018.GetString(GetAmortizedLoanTotal), Common.CurrencyStringFormat);

        // Uses the overload without a getter, so this tag is created with a null value.
        SetupTag("BorrowerAllFormattedName", "A formatted list of all names for every borrower associated with a loan.", null);
    }

    /// <summary>
    /// Set up tags for voucher templates.
    /// </summary>
    private void LoadCouponTags()
    {
        // Coupons get the same loan, lender and portfolio fields as statements, but no loan
        // payment or amortization tags.
        SetupLoanFields();

        // Standard tags.
        SetupLenderFields(1);
        SetupLenderFields(2);
        SetupLenderFields(3);
        SetupLenderFields(4);
        SetupPortfolioFields();

        // Coupon tags
        SetupTag("PaymentNumber", "The number for this voucher payment out of the total payments due on the loan.", null);
        // PaymentNumber has no format string, while the amount and due date are formatted as
        // currency and date.
        SetupTag("PaymentAmount", "The amount due for a voucher payment.", Common.CurrencyStringFormat);
        SetupTag("PaymentDueDate", "The date the voucher payment is due.", dateTagFormat);
    }

    /// <summary>
    /// Load tags for loan report templates.
    /// </summary>
    private void LoadReportLoanTags()
    {
        // Loan report headers add loan and lender fields to the report tags; the lender variant
        // below has only portfolio fields.
        SetupLoanFields();

        // Standard tags.
        SetupLenderFields(1);
        SetupLenderFields(2);
        SetupLenderFields(3);
        SetupLenderFields(4);
        SetupPortfolioFields();

        SetupTag("ReportTitle", "The title of the current report.", null);
        SetupTag("ReportDescription", "Description of the report being run.", null);
        SetupTag("ReportStartDate", "Beginning date of the reporting period.", dateTagFormat);
        SetupTag("ReportEndDate", "Ending date of the reporting period.", dateTagFormat);
    }
    /// <summary>
    /// Lender report headers register portfolio fields and the four report tags, with no loan or
    /// lender fields.
    /// </summary>
    private void LoadReportLenderTags()
    {
        // Standard tags.
        SetupPortfolioFields();

        SetupTag("ReportTitle", "The title of the current report.", null);
        SetupTag("ReportDescription", "Description of the report being run.", null);
        SetupTag("ReportStartDate", "Beginning date of the reporting period.", dateTagFormat);
        SetupTag("ReportEndDate", "Ending date of the reporting period.", dateTagFormat);
    }

    /// <summary>
    /// Set up payoff quote template tags.
    /// </summary>
    private void LoadPayoffQuoteTags()
    {
        // Payoff quotes, cheques, escrow and the 1098 and 1096 forms all start from the full
        // statement tag set and then add their own fields. Any name those extra fields share with
        // a statement tag would fail on Dictionary.Add.
        LoadLoanTags();
        SetupPayoffQuoteFields();
    }

    /// <summary>
    /// Set up cheque template tags.
    /// </summary>
    private void LoadChequeTags()
    {
        LoadLoanTags();
        SetupChequeFields();
    }

    private void LoadEscrowTags()
    {
        LoadLoanTags();
        SetupEscrowFields();
    }

    private void LoadUSAForm1098Tags()
    {
        LoadLoanTags();
        SetupUSAForm1098Fields();
    }

    private void LoadUSAForm1096Tags()
    {
        LoadLoanTags();
        SetupUSAForm1096Fields();
    }

    private void SetupCustomFields(RecordID target)
    {
        // With no custom fields configured for this record type, nothing is added.
        if (!Common.Settings.CustomFields.ContainsKey(target))
            return;

        // The tag name joins "Custom", the enum name and the field name. For RecordID.LoanBorrower
        // and a field "Notes", the name is "CustomLoanBorrowerNotes". All such tags share the
        // GetCustomFieldValue getter.
        foreach (var customField in Common.Settings.CustomFields[target])
                SetupTag("Custom" + target.ToString() + customField.FieldName, "The contents of the " + target.ToString() + " custom " + customField.FieldName + " field.", new MergeTag2018.GetString(GetCustomFieldValue), null);
    }

    private void SetupCustomBorrowerFields(int borrowerIndex)
    {
        // Returns without adding anything when no borrower custom fields are configured.
        if (!Common.Settings.CustomFields.ContainsKey(RecordID.LoanBorrower))
            return;

        // The borrower index goes into the name, so index 2 and field "Phone" give
        // "CustomBorrower2Phone". This lets the same field appear once for each borrower slot.
        foreach (var customField in Common.Settings.CustomFields[RecordID.LoanBorrower])
            SetupTag("CustomBorrower" + borrowerIndex.ToString() + customField.FieldName, "The contents of the borrower's custom " + customField.FieldName + " field for borrower " + borrowerIndex.ToString() + ".", new MergeTag2018.GetString(GetCustomBorrowerFieldValue), null);
    }

    /// <summary>
    /// Set the values in a template. Used for tags that don't have subfields or anything, just normal text fields to fill.
    /// </summary>
    /// <param name="tagName"></param>
    /// <param name="description"></param>
    /// <param name="formatString"></param>
    private void SetupTag(string tagName, string description, string formatString = null)
    {
        // The tag starts with a null TagValue and has no getter, so its text has to be assigned to
        // TagValue before it can show anything.
        SimpleMergeTag2018 tempTag = new SimpleMergeTag2018()
        {
            TagName = tagName,
            TagValue = null,
            FormatString = formatString,
            Description = description,
        };
        // Add throws if tagName is already registered, so a repeated name stops the whole setup.
        _MergeTags.Add(tagName, tempTag);
    }

    /// <summary>
    /// Create a merge tag that uses a delegate that only ueses one getter.
    /// </summary>
    /// <param name="tagName"></param>
    /// <param name="description"></param>
    /// <param name="getValue"></param>
    /// <param name="formatString"></param>
    private void SetupTag(string tagName, string description, MergeTag2018.GetString getValue, string formatString = null)
    {
        // The tag has no stored value; its text comes from calling getValue, and FormatString is
        // applied to the result.
        MergeTag2018 tempTag = new MergeTag2018()
        {
            TagName = tagName,
            FormatString = formatString,
            Description = description,
            GetValue = getValue,
        };
        // Add throws on a duplicate name, just as the other overload does.
        _MergeTags.Add(tagName, tempTag);
    }
}
