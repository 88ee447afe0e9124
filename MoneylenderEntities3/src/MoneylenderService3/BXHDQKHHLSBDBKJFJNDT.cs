/*
 * Builds the collection of named template tags that statement templates draw their values from.
 * UseBorrowerTags, UseLenderTags and the other Use methods without record arguments register tag
 * names, each with a description and an optional display format. Set1098Tags, Set1096Tags and the
 * generateTagDictionary overloads then fill in values. Each generateTagDictionary overload first
 * calls UseLoanTags or UseLenderTags with a date suited to the document, then sets the values
 * specific to a payoff, payment, check, tax form, report or plain string map. Values are written
 * through the LCHDQBWJQJZMRSDRTHHF indexer, so a tag must be registered before its value is set;
 * LogTagDictionary and copyTags read the finished collection back out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MoneylenderEntities3.Records;
using MoneylenderEntities3;
using MoneylenderEntities3.Statements;

namespace MoneylenderService3
{
    /* A class for representing the data values associated with a particular statement.   This class generates a dictionary which provides a 
     * mapping from template strings used in the template file, into values generally useful as part of statements like account statements,
     * check statements, payoff quotes, and so forth.
     * To change the template tags this class uses, look at the functions like UseBorrowerTags() and UseLenderTags().  Each of those has it's
     * own set of templates that can be used.   Some run conditionally, so if the print function is supposed to print a payment quote, it uses
     * the payment tags function. 
     */

    public partial class BXHDQKHHLSBDBKJFJNDT
    {
        /// <summary>
        /// Registers the full set of per-borrower tags for one borrower slot. The index becomes
        /// part of every tag name, so slots never collide; for example, index 2 yields
        /// "Borrower2FirstName" with the description "The second borrower's first name."
        /// </summary>
        private void UseBorrowerTags(int borrowerIndex)
        {
            // The prefix uses the raw index, so any value is accepted here, including 0, negatives
            // or values above 4.
            String borrowerKeyName = "Borrower" + borrowerIndex;
            String borrowerType = "";
            // Only indexes 1 to 4 get an ordinal word. Any other index, such as 5, still registers
            // "Borrower5..." tags, but their descriptions say "other borrower", so descriptions
            // repeat across slots while the names stay distinct.
            switch(borrowerIndex)
            {
                case 1: borrowerType = "primary"; break;
                case 2: borrowerType = "second"; break;
                case 3: borrowerType = "third"; break;
                case 4: borrowerType = "fourth"; break;
                default: borrowerType = "other"; break;
            }
            // Only Birthday below is registered with dateTagFormat. Every other borrower tag
            // passes a null format, so its value is used as given.
            this.AddTemplateTag(borrowerKeyName + "FirstName", "The " + borrowerType + " borrower's first name.", null);
            this.AddTemplateTag(borrowerKeyName + "MiddleName", "The " + borrowerType + " borrower's middle name.", null);
            this.AddTemplateTag(borrowerKeyName + "LastName", "The " + borrowerType + " borrower's last name.", null);
            this.AddTemplateTag(borrowerKeyName + "FormattedName", "The formatted 'Name' of the " + borrowerType + " borrower, using an optimized combination of First Name, Last Name, and Company.", null);
            this.AddTemplateTag(borrowerKeyName + "MailingAddress", "The " + borrowerType + " borrower's mailing address, line 1.", null);
            this.AddTemplateTag(borrowerKeyName + "MailingAddress2", "The " + borrowerType + " borrower's mailing address, line 2.", null);
            this.AddTemplateTag(borrowerKeyName + "MailingCity", "The " + borrowerType + " borrower's mailing city.", null);
            this.AddTemplateTag(borrowerKeyName + "MailingState", "The " + borrowerType + " borrower's mailing state.", null);
            this.AddTemplateTag(borrowerKeyName + "MailingCountry", "The " + borrowerType + " borrower's mailing country.", null);
            this.AddTemplateTag(borrowerKeyName + "MailingPostalCode", "The " + borrowerType + " borrower's mailing postal code.", null);
            this.AddTemplateTag(borrowerKeyName + "PhysicalAddress", "The " + borrowerType + " borrower's physical address, line 1.", null);
            this.AddTemplateTag(borrowerKeyName + "PhysicalAddress2", "The " + borrowerType + " borrower's physical address, line 2.", null);
            this.AddTemplateTag(borrowerKeyName + "PhysicalCity", "The " + borrowerType + " borrower's physical city.", null);
            this.AddTemplateTag(borrowerKeyName + "PhysicalState", "The " + borrowerType + " borrower's physical state.", null);
            this.AddTemplateTag(borrowerKeyName + "PhysicalCountry", "The " + borrowerType + " borrower's physical country.", null);
            this.AddTemplateTag(borrowerKeyName + "PhysicalPostalCode", "The " + borrowerType + " borrower's physical postal code.", null);
            this.AddTemplateTag(borrowerKeyName + "SSN", "The " + borrowerType + " borrower's social security number / tax id.", null);
            this.AddTemplateTag(borrowerKeyName + "SafeSSN", "The last four digits of the " + borrowerType + " borrower's social security number / tax id.", null);
            this.AddTemplateTag(borrowerKeyName + "Company", "The " + borrowerType + " borrower's company.", null);
            this.AddTemplateTag(borrowerKeyName + "Birthday", "The " + borrowerType + " borrower's birthday.", dateTagFormat);
            this.AddTemplateTag(borrowerKeyName + "Notes", "The contents of the Notes field for the " + borrowerType + " borrower.", null);
            this.AddTemplateTag(borrowerKeyName + "DayPhone", "The " + borrowerType + " borrower's daytime phone number.", null);
            this.AddTemplateTag(borrowerKeyName + "EveningPhone", "The " + borrowerType + " borrower's evening phone number.", null);
            this.AddTemplateTag(borrowerKeyName + "OtherPhone", "An alternate phone number for the " + borrowerType + " borrower.", null);
            this.AddTemplateTag(borrowerKeyName + "Fax", "The " + borrowerType + " borrower's fax number.", null);
            this.AddTemplateTag(borrowerKeyName + "Email", "The " + borrowerType + " borrower's email address.", null);
            this.AddTemplateTag(borrowerKeyName + "CreditScore", "The " + borrowerType + " borrower's credit score.", null);
            this.AddTemplateTag(borrowerKeyName + "Employer", "The " + borrowerType + " borrower's employer name.", null);
            // The description warns against mixing this tag with attachments, because the password
            // would travel in the same email as the locked PDF it opens.
            this.AddTemplateTag(borrowerKeyName + "PdfPassword", "The " + borrowerType + " borrower's password to unlock attached PDFs.  Do not use in emails that contain attachments!!", null);
            // Lets a template join borrower names, such as
            // "<Borrower1FormattedName><Borrower2Ampersand><Borrower2FormattedName>", with no
            // stray " & " when the second slot is empty.
            this.AddTemplateTag(borrowerKeyName + "Ampersand", "Will be ' & ' if the " + borrowerType + " borrower is present, otherwise blank.", null);
            this.AddTemplateTag(borrowerKeyName + "BankAccountFullNumber", "The entire bank account number entered for this borrower.", null);
            this.AddTemplateTag(borrowerKeyName + "BankAccountSafeNumber", "The last four digist of this borrower's bank account number with leading *s, like ****1234", null);
            this.AddTemplateTag(borrowerKeyName + "BankBusinessPersonal", "Is 'Business' or 'Personal' depending on the borrower's bank account type.", null);
            this.AddTemplateTag(borrowerKeyName + "BankCheckingSavings", "Is 'Checking' or 'Savings' depending on the borrower's bank account type.", null);
            this.AddTemplateTag(borrowerKeyName + "BankRoutingNumber", "The routing number for the borrower's bank.", null);
            this.AddTemplateTag(borrowerKeyName + "BankAccountHolderName", "The account holder name for this borrower's bank account.", null);
            // Activity tags are registered with the same index, so they share the "Borrower" +
            // index naming of this slot.
            this.UseLoanBorrowerActivityTags(borrowerIndex);
        }

        /// <summary>
        /// Registers the 20 fixed-name tags for the servicing lender. Unlike the borrower tags,
        /// these carry no index, so only one lender's values can be held under these names at a
        /// time. This parameterless overload is distinct from the UseLenderTags(lender) call made
        /// by the report overload of generateTagDictionary.
        /// </summary>
        private void UseLenderTags() //primary lender information
        {
            this.AddTemplateTag("LenderCompany", "Company name for the servicing lender on the loan.", null);
            this.AddTemplateTag("LenderMailingAddress", "Mailing Street Address for the servicing lender.", null);
            this.AddTemplateTag("LenderMailingAddress2", "Mailing Apartment, Suite, etc. for the servicing lender.", null);
            this.AddTemplateTag("LenderMailingCity", "Mailing Address City name for the servicing lender.", null);
            this.AddTemplateTag("LenderMailingState", "State or province for the mailing address of the servicing lender.", null);
            this.AddTemplateTag("LenderMailingPostalCode", "Zip or Postal Code for the mailing address for the servicing lender.", null);
            this.AddTemplateTag("LenderMailingCountry", "The country where the servicing lender receives mail.", null);
            this.AddTemplateTag("LenderPhysicalAddress", "The lender's physical street address.", null);
            this.AddTemplateTag("LenderPhysicalAddress2", "The lenders physical suite/apt number, or second line of address.", null);
            this.AddTemplateTag("LenderPhysicalCity", "The city where the lender is located.", null);
            this.AddTemplateTag("LenderPhysicalState", "The state/proivince where the lender is located.", null);
            this.AddTemplateTag("LenderPhysicalPostalCode", "The lender's postal code.", null);
            this.AddTemplateTag("LenderPhysicalCountry", "The country where the lender is located.", null);
            this.AddTemplateTag("LenderServicePhone", "The lender's phone number.", null);
            this.AddTemplateTag("LenderPayableTo", "The name that borrowers should write on checks in the 'pay to the order of' line.", null);
            this.AddTemplateTag("LenderOtherPhone", "An additional phone number for the lender.", null);
            this.AddTemplateTag("LenderFax", "The lender's fax number.", null);
            this.AddTemplateTag("LenderEmail", "The lender's email address.", null);
            this.AddTemplateTag("LenderNotes", "Any notes related to the primary lender.", null);
            this.AddTemplateTag("LenderTaxID", "The primary lender's tax ID.", null);

            // The lender tags that are shared with other lender records are added by passing
            // RecordID.Lender, after the primary-lender-only tags above.
            this.UseGenericLenderTags(RecordID.Lender);
        }

        /// <summary>
        /// Registers tags that depend on the printing context rather than on a loan record. Only
        /// Today and TargetDate carry dateTagFormat. The year, month and day pieces are registered
        /// with no format, so their one-digit or two-digit form has to come from the values
        /// assigned to them.
        /// </summary>
        private void UseMiscellaneousTags()
        {
            this.AddTemplateTag("GracePeriod", "The portfolio default grace period in days.  This is different from the <LoanGracePeriod> which is the grace period on specific loans.", null);
            this.AddTemplateTag("PageNumber", "The current page number.", null);
            this.AddTemplateTag("TotalPages", "The total number of pages in the template.", null);
            this.AddTemplateTag("Today", "Statement / Printing Date", dateTagFormat);
            this.AddTemplateTag("TargetDate", "Date used for determining the current borrowers, lenders, and other values on the statement.", dateTagFormat);
            this.AddTemplateTag("ThisYear", "The Current Year, determined from the target for printing statements.", null);
            this.AddTemplateTag("LastYear", "The Previous Year.  One less than the value for <ThisYear>.", null);
            this.AddTemplateTag("LastYearShort", "Last two digits of the previous year.", null);
            this.AddTemplateTag("MonthNumber", "The number of the current month at the time the template is printed, always two digits.", null);
            this.AddTemplateTag("MonthNumberShort", "The number of the current month at the time the template is printed, can be one digit.", null);
            this.AddTemplateTag("MonthName", "The name of the current month at the time the template is printed.", null);
            this.AddTemplateTag("YearNumber", "The number of the current year at the time the template is printed, always four digits.", null);
            this.AddTemplateTag("YearNumberShort", "The last two digits of the current year at the time the template is printed", null);
            this.AddTemplateTag("DayNumber", "The number of the current day at the time the template is printed, always two digits.", null);
            this.AddTemplateTag("DayNumberShort", "The number of the current day at the time the template is printed, can be one digit.", null);
            // The descriptions of tab, del and ldel say that these tags act on the surrounding
            // text when the template is printed, rather than inserting a record value.
            this.AddTemplateTag("tab", "Inster a tab character.  This tag is replaced by the actual tab character when printing the template", null);
            this.AddTemplateTag("del", "Deletes the next character.  This tag will remove the immediately succeeding character from the text in the text box.", null);
            this.AddTemplateTag("ldel", "Deletes the previous character.  This tag will remove the immediately preceeding character from the text in the text box.", null);
        }

        /// <summary>
        /// Registers the payoff-quote tags. Money tags use Common.CurrencyStringFormat, the two
        /// dates use dateTagFormat, and the description and itemized-list tags have no format
        /// because they hold ready-made text. The overload that takes the payoff values is the one
        /// that fills them.
        /// </summary>
        private void UsePayoffTags()
        {
            this.AddTemplateTag("PayoffBalanceAmount", "The overall balance used to generate the payoff quote.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffBalanceDate", "The date for the overall balance used to generate the payoff quote.", dateTagFormat);
            this.AddTemplateTag("PayoffPerDiemInterest", "The amount of interest that accrues daily as of the payoff date.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffDailyInterestAmount", "The amount of the per-diem in terest that is added to the balance for the payoff quote.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffDailyInterestDescription", "A detailed description of the per-diem interest added to the balance for this payoff quote.", null);
            this.AddTemplateTag("PayoffPenaltyAmount", "Any payoff or overpayment penlaty that would apply as a result of this payoff.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffPenaltyDescription", "A description of the penalty that applies and triggers the amount added to the payoff quote.", null);
            this.AddTemplateTag("PayoffNegativeEscrowAmount", "Any negative escrow balance that will need to be collected to close the escrow account.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffAmount", "The amount needed to pay the account in full by the specified date.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffDate", "The date the payoff payment must be received by to pay off the loan in full.", dateTagFormat);
            // Per its description, this amount has already been subtracted from PayoffAmount, so a
            // template that shows both should not subtract it again.
            this.AddTemplateTag("PayoffSuspendedPayments", "The amount of all payment that were applied after the balance date on the loan, and have been subtracted from the total payoff amount.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffAmountMinusEscrow", "The full payoff amount minus the current escrow balance.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffPrincipalBalance", "The principal balance on the loan for the payoff.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffInterestBalance", "The unpaid interest accrued on the account, not including the per-diem interest on the payoff.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffInterestTotal", "The interest balance plus the per-diem interest.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffPayoffFee", "The tentative payoff fee to be charged when the loan is paid and closed.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffFeeBalance", "The outstanding fees on the loan.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffFeeTotal", "The outstanding fee balance plus tentative payoff fees and fees marked as due at closing.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffClosingFees", "The fees marked to be paid when the loan is closed.", Common.CurrencyStringFormat);
            this.AddTemplateTag("PayoffItemizedClosingFees", "A list of the amounts and descriptions of the fees marked to be paid when the loan is closed.", null);
            // The three extension accounts each get their own tag, and ExtensionFeesTotal is
            // registered separately as their sum on the payoff date.
            this.AddTemplateTag("Extension1Fees", "The balance of the Extension1 account on the target payoff date.", Common.CurrencyStringFormat);
            this.AddTemplateTag("Extension2Fees", "The balance of the Extension2 account on the target payoff date.", Common.CurrencyStringFormat);
            this.AddTemplateTag("Extension3Fees", "The balance of the Extension3 account on the target payoff date.", Common.CurrencyStringFormat);
            this.AddTemplateTag("ExtensionFeesTotal", "The sum of the balances of the Extension accounts on the target payoff date.", Common.CurrencyStringFormat);
        }

        /// <summary>
        /// Registers the tags for printing a check. CheckAmount and CheckAmountNoCurrency differ
        /// only in their format, one with the currency symbol and one with
        /// Common.GenericCurrencyFormat. The whole and fraction tags, in words or in digits, get no
        /// format, so their values are used as given.
        /// </summary>
        private void UseCheckTags()
        {
            this.AddTemplateTag("CheckAmount", "The amount of the check as a number with the currency symbol.", Common.CurrencyStringFormat);
            this.AddTemplateTag("CheckAmountNoCurrency", "The amount of the check as a number without the currency symbol.", Common.GenericCurrencyFormat);
            this.AddTemplateTag("CheckAmountWrittenWhole", "The whole currency amount of the check, written out in words.", null);
            this.AddTemplateTag("CheckAmountWrittenFraction", "The fractional amount of the check, written out in words.", null);
            this.AddTemplateTag("CheckAmountWhole", "The whole currency amount of the check as a number.", null);
            this.AddTemplateTag("CheckAmountFraction", "The fractional amount of the check as a number.", null);
            // CheckDate is the date stored on the record. It can differ from Today, which is why
            // the description points to the <Today> tag for the current date.
            this.AddTemplateTag("CheckDate", "Date of the check as set in the underlying record.  To always use the current date use the <Today> tag.", dateTagFormat);
            this.AddTemplateTag("CheckPayToTheOrderOf", "Payee name - recipient of funds.", null);
            this.AddTemplateTag("CheckNumber", "The number of the check being printed.", null);
            this.AddTemplateTag("CheckNote", "Information to be written on the Notes line of the check.", null);
            this.AddTemplateTag("CheckOtherFunds", "The principal balance on the loan minus the amount of this check.  Useful with refinance contracts.", Common.CurrencyStringFormat);
        }

        /// <summary>
        /// Registers the Form 1098 tags. The three amount boxes use Common.CurrencyStringTaxFormat.
        /// PropertyTaxes and the address tags have no format because Set1098Tags assigns finished
        /// strings to them.
        /// </summary>
        private void Use1098Tags()
        {
            this.AddTemplateTag("UsaForm1098Interest", "The amount to report in Box 1 (interest plus late fees paid) of Form 1098.", Common.CurrencyStringTaxFormat);
            this.AddTemplateTag("UsaForm1098Points", "The amount to report in Box 6 of Form 1098.", Common.CurrencyStringTaxFormat);
            this.AddTemplateTag("UsaForm1098MIP", "The amount to report in Box 5 of Form 1098.", Common.CurrencyStringTaxFormat);
            this.AddTemplateTag("UsaForm1098PropertyTaxes", "Will say 'Property Taxes: $amt' for Box 10 of the 1098 form.  Blank if no taxes are being reported.", null);
            this.AddTemplateTag("UsaForm1098SameAddress", "Will be an 'X' if the property address is the borrower's mailing address, otherwise blank, for box 7 of the 1098 form.", null);
            this.AddTemplateTag("UsaForm1098AltAddress", "the address to put in Box 8 of the 1098 form if not using the borrower's mailing address.", null);
        }

        /// <summary>
        /// Copies one TaxForm1098 into the registered 1098 tags. These entries are read through the
        /// indexer, so Use1098Tags or an equivalent registration must already have added them.
        /// </summary>
        private void Set1098Tags(TaxForm1098 form) 
        {
            // Zero or negative amounts become null instead of 0, so the box stays blank. For
            // example, InterestAmount 0 gives null, while 1234.5 is stored as the double 1234.5
            // and formatted by the tag's tax currency format.
            this.LCHDQBWJQJZMRSDRTHHF["UsaForm1098Interest"].TagValue = (form.InterestAmount <= 0) ? null : (double?)form.InterestAmount;
            this.LCHDQBWJQJZMRSDRTHHF["UsaForm1098Points"].TagValue = (form.Points <= 0) ? null : (double?)form.Points;
            this.LCHDQBWJQJZMRSDRTHHF["UsaForm1098MIP"].TagValue = (form.MortgageInsurance <= 0) ? null : (double?)form.MortgageInsurance;
            // This value is built as a complete two-line string: the label, a CRLF, then the
            // amount from Common.FormatGenericCurrency. A value of 0 or below gives null, which
            // leaves the box empty.
            this.LCHDQBWJQJZMRSDRTHHF["UsaForm1098PropertyTaxes"].TagValue = form.PropertyTaxes <= 0 ? null : "Property Taxes:\r\n" + Common.FormatGenericCurrency(form.PropertyTaxes);
            // An empty string, rather than null, is used for "not the same address";
            // LogTagDictionary prints it as blank, not as "-null-".
            this.LCHDQBWJQJZMRSDRTHHF["UsaForm1098SameAddress"].TagValue = form.SameAddress ? "X" : "";
            this.LCHDQBWJQJZMRSDRTHHF["UsaForm1098AltAddress"].TagValue = form.AltAddress;
        }

        private void Use1096Tags()
        {
            this.AddTemplateTag("UsaForm1096FormCount", "Number of forms included with this 1096 cover letter.", null);
            this.AddTemplateTag("UsaForm1096TotalAmount", "Sum of the amounts on the included forms to show on this cover letter.", Common.CurrencyStringFormat);
        }

        /// <summary>
        /// The 1096 values are copied with no filtering, so a form count of 0 or a total of 0 is
        /// shown as printed numbers rather than left blank, unlike the 1098 amounts.
        /// </summary>
        private void Set1096Tags(TaxForm1096 form)
        {
            this.LCHDQBWJQJZMRSDRTHHF["UsaForm1096FormCount"].TagValue = form.FormCount;
            this.LCHDQBWJQJZMRSDRTHHF["UsaForm1096TotalAmount"].TagValue = form.AmountReported;
        }

        //figure out what tags to use based on the type of statement we are printing
        public void generateTagDictionary(PayoffInfo theInfo, Loan currentLoan, IPortfolioAccess portfolio)
        {
            // The loan tags are resolved against the payoff target date, so the borrowers, lenders
            // and balances reflect that day before the payoff values are added.
            UseLoanTags(currentLoan, portfolio, theInfo.PayoffTargetDate);
            UsePayoffTags(theInfo);
        }

        public void generateTagDictionary(PaymentInfo theInfo, Loan currentLoan, IPortfolioAccess portfolio)
        {
            // A payment notice resolves the loan tags at the payment's due date.
            UseLoanTags(currentLoan, portfolio, theInfo.DueDate);
            UsePaymentTags(theInfo);
        }

        /// <summary>
        /// Merges a plain name-to-value map into the collection. A key that is not yet present is
        /// first registered with an empty description and no format, so the indexer write below
        /// finds an entry. A key that already exists keeps its description and format, and only its
        /// value is replaced.
        /// </summary>
        public void generateTagDictionary(Dictionary<string, string> tags)
        {
            foreach (var key in tags.Keys)
            {
                if (!LCHDQBWJQJZMRSDRTHHF.ContainsKey(key))
                {
                    AddTemplateTag(key, "", null);
                }
                // A new key such as "Foo" with value "bar" ends up as an unformatted "bar". An
                // existing key, such as "LenderCompany", is overwritten with the string even if
                // earlier code had set a typed value.
                LCHDQBWJQJZMRSDRTHHF[key].TagValue = tags[key];
            }
        }

        public void generateTagDictionary(CheckData checkData, Loan currentLoan, IPortfolioAccess portfolio)
        {
            // The check's own date selects the loan state used for the check tags.
            UseLoanTags(currentLoan, portfolio, checkData.Date);
            UseCheckTags(checkData);
        }

        public void generateTagDictionary(ReportDateTimePeriod checkData, Loan currentLoan, IPortfolioAccess portfolio)
        {
            // Only the loan tags are set here. The whole period is stored in LVFGJNKMSSXVBKLRBHSG
            // instead of being turned into tags, and its start date is the date passed to the loan
            // lookup.
            UseLoanTags(currentLoan, portfolio, checkData.StartDate);
            this.LVFGJNKMSSXVBKLRBHSG = checkData;
        }

        public void generateTagDictionary(TaxForm1098 checkData, Loan currentLoan, IPortfolioAccess portfolio, DateTime printDate)
        {
            // Tax forms take the loan state at the print date passed in by the caller, not a date
            // stored on the form.
            UseLoanTags(currentLoan, portfolio, printDate);
            Set1098Tags(checkData);
        }

        public void generateTagDictionary(TaxForm1096 checkData, Loan currentLoan, IPortfolioAccess portfolio, DateTime printDate)
        {
            UseLoanTags(currentLoan, portfolio, printDate);
            Set1096Tags(checkData);
        }

        public void generateTagDictionary(ReportConfiguration reportConfig, Loan currentLoan, IPortfolioAccess portfolio)
        {
            UseLoanTags(currentLoan, portfolio, reportConfig.ReportTarget);
            // The four Report entries are written through the indexer, so they must already exist
            // in the collection when UseLoanTags returns. ReportStartDate takes the same
            // ReportTarget date that was passed to UseLoanTags.
            this.LCHDQBWJQJZMRSDRTHHF["ReportTitle"].TagValue = reportConfig.ReportTitle;
            this.LCHDQBWJQJZMRSDRTHHF["ReportDescription"].TagValue = reportConfig.ReportDescription;
            this.LCHDQBWJQJZMRSDRTHHF["ReportStartDate"].TagValue = reportConfig.ReportTarget;
            this.LCHDQBWJQJZMRSDRTHHF["ReportEndDate"].TagValue = reportConfig.ReportEnd;
        }

        public void generateTagDictionary(ReportConfiguration reportConfig, Lender lender, IPortfolioAccess portfolio)
        {
            // This variant has no loan, so the lender record supplies the base tags, and the date
            // tags are set separately below.
            UseLenderTags(lender);
            this.LCHDQBWJQJZMRSDRTHHF["ReportTitle"].TagValue = reportConfig.ReportTitle;
            this.LCHDQBWJQJZMRSDRTHHF["ReportDescription"].TagValue = reportConfig.ReportDescription;
            this.LCHDQBWJQJZMRSDRTHHF["ReportStartDate"].TagValue = reportConfig.ReportTarget;
            this.LCHDQBWJQJZMRSDRTHHF["ReportEndDate"].TagValue = reportConfig.ReportEnd;
            // Today's date is used because a lender-only report has no loan target date to take
            // the date tags from.
            UseDateTimeTags(DateTime.Today);
        }

        /// <summary>
        /// Produces a readable dump of every tag, one line per tag sorted by tag name, in the form
        /// "Name: value &lt;- description".
        /// </summary>
        public string LogTagDictionary()
        {
            StringBuilder result = new StringBuilder();

            foreach (var entry in this.LCHDQBWJQJZMRSDRTHHF.OrderBy(i => i.Value.TagName))
            {
                // The literal "<Name>" text is passed through the tag's own Substitute, so the
                // dump shows what the tag produces rather than its raw stored value.
                var substituted = entry.Value.Substitute("<" + entry.Value.TagName + ">");
                // A null value overrides that result with "-null-", which tells an unset tag apart
                // from one set to an empty string. For example, an unset tag logs as "Foo: -null-
                // <- description".
                if (entry.Value.TagValue == null)
                    substituted = "-null-";
                result.AppendLine(entry.Value.TagName + ": " + substituted + " <- " + entry.Value.Description);
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns a new list of the tag entries on each call, in key enumeration order. Adding to
        /// or removing from the returned list does not change the collection itself.
        /// </summary>
        public List<ITemplateTag> copyTags
        {
            get
            {
                // If the collection has not been created, an empty list is returned instead of
                // failing on the loop below.
                if (LCHDQBWJQJZMRSDRTHHF == null)
                    return new List<ITemplateTag>();

                List<ITemplateTag> tags = new List<ITemplateTag>();
                foreach (var key in LCHDQBWJQJZMRSDRTHHF.Keys)
                {
                    tags.Add(LCHDQBWJQJZMRSDRTHHF[key]);
                }
                return tags;
            }
        }

    }
}
