/*
 * Defines the template tags a statement can use and fills their values from loan, payoff, check,
 * tax-form and report data. The private populateGroup methods call setTagValue to register tags by
 * name, with descriptive text and, for dates and money, a format taken from safeDateFormat or the
 * ParentStore currency formats. The populate...Data methods and the AddLoanData and AddReportInfo
 * overloads then write values into the shared tagCollection through each tag's TagValue. Most
 * overloads first run populateGroupPayoffBlock for the loan at a date taken from their argument,
 * then add the data for that kind of document. ReportTags and copyTags read tagCollection back out
 * for listing or copying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Statements;

namespace MoneylenderEntities3
{
    public partial class StatementData
    {
        #region Supporting Methods

        /// <summary>
        /// Registers the tag set for one borrower slot. Every tag name is the key plus a field
        /// suffix. For example, borrowerID 2 gives the key "Borrower2" and tags such as
        /// Borrower2FirstName and Borrower2SafeSSN. The ordinal prefix only changes the wording of
        /// the descriptions, not the tag names.
        /// </summary>
        private void populateGroupBorrower(Int32 borrowerID)
        {
            string key = "Borrower" + borrowerID.ToString();

            string borrowerPrefix = "";
            // Only IDs 1 to 4 get an ordinal word. Any other value, such as 0 or 5, gets "other"
            // in the descriptions, while the tag names still carry the actual number, e.g.
            // Borrower5Email.
            switch (borrowerID)
            {
                case 1:
                    borrowerPrefix = "primary";
                    break;
                case 2:
                    borrowerPrefix = "second";
                    break;
                case 3:
                    borrowerPrefix = "third";
                    break;
                case 4:
                    borrowerPrefix = "fourth";
                    break;
                default:
                    borrowerPrefix = "other";
                    break;
            }


            setTagValue(key + "FirstName", "The " + borrowerPrefix + " borrower's first name.");
            setTagValue(key + "MiddleName", "The " + borrowerPrefix + " borrower's middle name.");
            setTagValue(key + "LastName", "The " + borrowerPrefix + " borrower's last name.");
            setTagValue(key + "FormattedName", "The formatted 'Name' of the " + borrowerPrefix + " borrower, using an optimized combination of First Name, Last Name, and Company.");
            setTagValue(key + "MailingAddress", "The " + borrowerPrefix + " borrower's mailing address, line 1.");
            setTagValue(key + "MailingAddress2", "The " + borrowerPrefix + " borrower's mailing address, line 2.");
            setTagValue(key + "MailingCity", "The " + borrowerPrefix + " borrower's mailing city.");
            setTagValue(key + "MailingState", "The " + borrowerPrefix + " borrower's mailing state.");
            setTagValue(key + "MailingCountry", "The " + borrowerPrefix + " borrower's mailing country.");
            setTagValue(key + "MailingPostalCode", "The " + borrowerPrefix + " borrower's mailing postal code.");
            setTagValue(key + "PhysicalAddress", "The " + borrowerPrefix + " borrower's physical address, line 1.");
            setTagValue(key + "PhysicalAddress2", "The " + borrowerPrefix + " borrower's physical address, line 2.");
            setTagValue(key + "PhysicalCity", "The " + borrowerPrefix + " borrower's physical city.");
            setTagValue(key + "PhysicalState", "The " + borrowerPrefix + " borrower's physical state.");
            setTagValue(key + "PhysicalCountry", "The " + borrowerPrefix + " borrower's physical country.");
            setTagValue(key + "PhysicalPostalCode", "The " + borrowerPrefix + " borrower's physical postal code.");
            setTagValue(key + "SSN", "The " + borrowerPrefix + " borrower's social security number / tax id.");
            setTagValue(key + "SafeSSN", "The last four digits of the " + borrowerPrefix + " borrower's social security number / tax id.");
            setTagValue(key + "Company", "The " + borrowerPrefix + " borrower's company.");
            // Birthday is the only borrower tag registered with a format (safeDateFormat). Every
            // other borrower tag is passed without a format argument.
            setTagValue(key + "Birthday", "The " + borrowerPrefix + " borrower's birthday.", this.safeDateFormat);
            setTagValue(key + "Notes", "The contents of the Notes field for the " + borrowerPrefix + " borrower.");
            setTagValue(key + "DayPhone", "The " + borrowerPrefix + " borrower's daytime phone number.");
            setTagValue(key + "EveningPhone", "The " + borrowerPrefix + " borrower's evening phone number.");
            setTagValue(key + "OtherPhone", "An alternate phone number for the " + borrowerPrefix + " borrower.");
            setTagValue(key + "Fax", "The " + borrowerPrefix + " borrower's fax number.");
            setTagValue(key + "Email", "The " + borrowerPrefix + " borrower's email address.");
            setTagValue(key + "CreditScore", "The " + borrowerPrefix + " borrower's credit score.");
            setTagValue(key + "Employer", "The " + borrowerPrefix + " borrower's employer name.");
            setTagValue(key + "PdfPassword", "The " + borrowerPrefix + " borrower's password to unlock attached PDFs.  Do not use in emails that contain attachments!!");
            setTagValue(key + "Ampersand", "Will be ' & ' if the " + borrowerPrefix + " borrower is present, otherwise blank.");
            setTagValue(key + "BankAccountFullNumber", "The entire bank account number entered for this borrower.");
            setTagValue(key + "BankAccountSafeNumber", "The last four digits of this borrower's bank account number with leading *s, like ****1234");
            setTagValue(key + "BankBusinessPersonal", "Is 'Business' or 'Personal' depending on the borrower's bank account type.");
            setTagValue(key + "BankCheckingSavings", "Is 'Checking' or 'Savings' depending on the borrower's bank account type.");
            setTagValue(key + "BankRoutingNumber", "The routing number for the borrower's bank.");
            setTagValue(key + "BankAccountHolderName", "The account holder name for this borrower's bank account.");

            // Passes the same borrowerID, so the custom borrower tags for this slot are set up
            // right after its fixed fields.
            populateCustomBorrowerTags(borrowerID);

        }
        /// <summary>
        /// Registers the fixed lender tags under a single unnumbered Lender prefix, then the custom
        /// lender tags for RecordID.Lender. None of the fixed lender tags take a format argument.
        /// </summary>
        private void populateGroupLender()
        {
            setTagValue("LenderCompany", "Company name for the servicing lender on the loan.");
            setTagValue("LenderMailingAddress", "Mailing Street Address for the servicing lender.");
            setTagValue("LenderMailingAddress2", "Mailing Apartment, Suite, etc. for the servicing lender.");
            setTagValue("LenderMailingCity", "Mailing Address City name for the servicing lender.");
            setTagValue("LenderMailingState", "State or province for the mailing address of the servicing lender.");
            setTagValue("LenderMailingPostalCode", "Zip or Postal Code for the mailing address for the servicing lender.");
            setTagValue("LenderMailingCountry", "The country where the servicing lender receives mail.");
            setTagValue("LenderPhysicalAddress", "The lender's physical street address.");
            setTagValue("LenderPhysicalAddress2", "The lenders physical suite/apt number, or second line of address.");
            setTagValue("LenderPhysicalCity", "The city where the lender is located.");
            setTagValue("LenderPhysicalState", "The state/province where the lender is located.");
            setTagValue("LenderPhysicalPostalCode", "The lender's postal code.");
            setTagValue("LenderPhysicalCountry", "The country where the lender is located.");
            setTagValue("LenderServicePhone", "The lender's phone number.");
            setTagValue("LenderPayableTo", "The name that borrowers should write on checks in the 'pay to the order of' line.");
            setTagValue("LenderOtherPhone", "An additional phone number for the lender.");
            setTagValue("LenderFax", "The lender's fax number.");
            setTagValue("LenderEmail", "The lender's email address.");
            setTagValue("LenderNotes", "Any notes related to the primary lender.");
            setTagValue("LenderTaxID", "The primary lender's tax ID.");

            populateCustomLenderTags(RecordID.Lender);
        }
        /// <summary>
        /// Registers tags not tied to a borrower, lender or loan: the portfolio grace period,
        /// paging, parts of the print date, and the editing markers tab, del and ldel. Only Today
        /// and TargetDate take safeDateFormat; the year, month and day parts are passed without a
        /// format.
        /// </summary>
        private void populateGroupOther()
        {
            setTagValue("GracePeriod", "The portfolio default grace period in days.  This is different from the <LoanGracePeriod> which is the grace period on specific loans.");

            setTagValue("PageNumber", "The current page number."); //This is a number with no format that will be used for the current printing target.
            setTagValue("TotalPages", "The total number of pages in the template.");
            setTagValue("Today", "Statement / Printing Date", this.safeDateFormat);
            setTagValue("TargetDate", "Date used for determining the current borrowers, lenders, and other values on the statement.", this.safeDateFormat);
            setTagValue("ThisYear", "The Current Year, determined from the target for printing statements.");
            setTagValue("LastYear", "The Previous Year.  One less than the value for <ThisYear>.");
            setTagValue("LastYearShort", "Last two digits of the previous year.");
            setTagValue("MonthNumber", "The number of the current month at the time the template is printed, always two digits.");
            setTagValue("MonthNumberShort", "The number of the current month at the time the template is printed, can be one digit.");
            setTagValue("MonthName", "The name of the current month at the time the template is printed.");
            setTagValue("YearNumber", "The number of the current year at the time the template is printed, always four digits.");
            setTagValue("YearNumberShort", "The last two digits of the current year at the time the template is printed");
            setTagValue("DayNumber", "The number of the current day at the time the template is printed, always two digits.");
            setTagValue("DayNumberShort", "The number of the current day at the time the template is printed, can be one digit.");
            setTagValue("tab", "Inster a tab character.  This tag is replaced by the actual tab character when printing the template");
            setTagValue("del", "Deletes the next character.  This tag will remove the immediately succeeding character from the text in the text box.");
            setTagValue("ldel", "Deletes the previous character.  This tag will remove the immediately preceding character from the text in the text box.");
        }
        /// <summary>
        /// Registers the payoff quote tags. Every money tag takes ParentStore.CurrencyStringFormat
        /// and the two date tags take safeDateFormat. The description and itemized-fee tags are
        /// passed without a format because they hold text.
        /// </summary>
        private void populateGroupPayoff()
        {
            setTagValue("PayoffBalanceAmount", "The overall balance used to generate the payoff quote.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffBalanceDate", "The date for the overall balance used to generate the payoff quote.", this.safeDateFormat);
            setTagValue("PayoffPerDiemInterest", "The amount of interest that accrues daily as of the payoff date.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffDailyInterestAmount", "The amount of the per-diem in terest that is added to the balance for the payoff quote.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffDailyInterestDescription", "A detailed description of the per-diem interest added to the balance for this payoff quote.");
            setTagValue("PayoffPenaltyAmount", "Any payoff or overpayment penlaty that would apply as a result of this payoff.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffPenaltyDescription", "A description of the penalty that applies and triggers the amount added to the payoff quote.");
            setTagValue("PayoffNegativeEscrowAmount", "Any negative escrow balance that will need to be collected to close the escrow account.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffAmount", "The amount needed to pay the account in full by the specified date.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffDate", "The date the payoff payment must be received by to pay off the loan in full.", this.safeDateFormat);
            setTagValue("PayoffSuspendedPayments", "The amount of all payment that were applied after the balance date on the loan, and have been subtracted from the total payoff amount.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffAmountMinusEscrow", "The full payoff amount minus the current escrow balance.", this.ParentStore.CurrencyStringFormat);
            //Principal Balance
            setTagValue("PayoffPrincipalBalance", "The principal balance on the loan for the payoff.", this.ParentStore.CurrencyStringFormat);
            //Interest Payoff Values
            setTagValue("PayoffInterestBalance", "The unpaid interest accrued on the account, not including the per-diem interest on the payoff.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffInterestTotal", "The interest balance plus the per-diem interest.", this.ParentStore.CurrencyStringFormat);
            //Fee Payoff Values
            //Payoff Fee, Close Fees, Balance, Total
            setTagValue("PayoffPayoffFee", "The tentative payoff fee to be charged when the loan is paid and closed.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffFeeBalance", "The outstanding fees on the loan.", this.ParentStore.CurrencyStringFormat);
            // These tags are only registered here; no totals or differences are computed in this
            // method.
            setTagValue("PayoffFeeTotal", "The outstanding fee balance plus tentative payoff fees and fees marked as due at closing.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffClosingFees", "The fees marked to be paid when the loan is closed.", this.ParentStore.CurrencyStringFormat);
            setTagValue("PayoffItemizedClosingFees", "A list of the amounts and descriptions of the fees marked to be paid when the loan is closed.");

            //Extension Payoff Values
            setTagValue("Extension1Fees", "The balance of the Extension1 account on the target payoff date.", this.ParentStore.CurrencyStringFormat);
            setTagValue("Extension2Fees", "The balance of the Extension2 account on the target payoff date.", this.ParentStore.CurrencyStringFormat);
            setTagValue("Extension3Fees", "The balance of the Extension3 account on the target payoff date.", this.ParentStore.CurrencyStringFormat);
            setTagValue("ExtensionFeesTotal", "The sum of the balances of the Extension accounts on the target payoff date.", this.ParentStore.CurrencyStringFormat);
        }
        /// <summary>
        /// Registers the check-printing tags. CheckAmount and CheckAmountNoCurrency describe the
        /// same amount with two formats, CurrencyStringFormat and GenericCurrencyFormat. The
        /// written-out, whole and fraction parts are passed without a format.
        /// </summary>
        private void populateCheckGroup()
        {
            setTagValue("CheckAmount", "The amount of the check as a number with the currency symbol.", this.ParentStore.CurrencyStringFormat);
            setTagValue("CheckAmountNoCurrency", "The amount of the check as a number without the currency symbol.", this.ParentStore.GenericCurrencyFormat);
            setTagValue("CheckAmountWrittenWhole", "The whole currency amount of the check, written out in words.");
            setTagValue("CheckAmountWrittenFraction", "The fractional amount of the check, written out in words.");
            setTagValue("CheckAmountWhole", "The whole currency amount of the check as a number.");
            setTagValue("CheckAmountFraction", "The fractional amount of the check as a number.");
            //Date
            setTagValue("CheckDate", "Date of the check as set in the underlying record.  To always use the current date use the <Today> tag.", this.safeDateFormat);
            //Recipient - pay to the order of
            setTagValue("CheckPayToTheOrderOf", "Payee name - recipient of funds.");
            //Check Number
            setTagValue("CheckNumber", "The number of the check being printed.");
            //Memo - Notes
            setTagValue("CheckNote", "Information to be written on the Notes line of the check.");
            setTagValue("CheckOtherFunds", "The principal balance on the loan minus the amount of this check.  Useful with refinance contracts.", this.ParentStore.CurrencyStringFormat);
        }
        /// <summary>
        /// Registers the Form 1098 tags. The three amount tags use CurrencyStringTaxFormat rather
        /// than CurrencyStringFormat. PropertyTaxes, SameAddress and AltAddress take no format
        /// because their values are assigned as ready-made text.
        /// </summary>
        private void populateGroupUsaForm1098()
        {
            setTagValue("UsaForm1098Interest", "The amount to report in Box 1 (interest plus late fees paid) of Form 1098.", this.ParentStore.CurrencyStringTaxFormat);
            setTagValue("UsaForm1098Points", "The amount to report in Box 6 of Form 1098.", this.ParentStore.CurrencyStringTaxFormat);
            setTagValue("UsaForm1098MIP", "The amount to report in Box 5 of Form 1098.", this.ParentStore.CurrencyStringTaxFormat);
            setTagValue("UsaForm1098PropertyTaxes", "Will say 'Property Taxes: $amt' for Box 10 of the 1098 form.  Blank if no taxes are being reported.");
            setTagValue("UsaForm1098SameAddress", "Will be an 'X' if the property address is the borrower's mailing address, otherwise blank, for box 7 of the 1098 form.");
            setTagValue("UsaForm1098AltAddress", "the address to put in Box 8 of the 1098 form if not using the borrower's mailing address.");
        }
        /// <summary>
        /// Copies one form's figures into the tags registered by populateGroupUsaForm1098, which
        /// must already be in tagCollection because each line indexes it directly. Amounts of zero
        /// or below are stored as null instead of a number. For example, InterestAmount 0 gives a
        /// null TagValue, while 812.40 is stored as the boxed double.
        /// </summary>
        private void populateUsaForm1098Data(UsaForm1098Data form)
        {
            // The cast to Object gives both branches of the conditional a common type, so the
            // double can sit beside null.
            this.tagCollection["UsaForm1098Interest"].TagValue =
                (form.InterestAmount > 0d) ? (Object)form.InterestAmount : null;

            this.tagCollection["UsaForm1098Points"].TagValue =
                (form.Points > 0d) ? (Object)form.Points : null;

            this.tagCollection["UsaForm1098MIP"].TagValue =
                (form.MortgageInsurance > 0d) ? (Object)form.MortgageInsurance : null;

            // Property taxes are stored as finished text: the label, a CR-LF line break, then the
            // amount formatted by ParentStore.FormatNumberWithCurrency. This matches the tag being
            // registered without a format.
            this.tagCollection["UsaForm1098PropertyTaxes"].TagValue =
                (form.PropertyTaxes > 0d) ? "Property Taxes:\r\n" + this.ParentStore.FormatNumberWithCurrency(form.PropertyTaxes) : null;

            this.tagCollection["UsaForm1098SameAddress"].TagValue =
                form.SameAddress ? "X" : ""; //Can't be null or it will blank the data.

            // AltAddress is copied as is, so a null AltAddress leaves this tag null, unlike
            // SameAddress.
            this.tagCollection["UsaForm1098AltAddress"].TagValue =
                form.AltAddress;
        }
        /// <summary>
        /// Registers the two 1096 cover-sheet tags. The total uses CurrencyStringFormat, not the
        /// tax format used for the 1098 amounts.
        /// </summary>
        private void populateGroupUsaForm1096()
        {
            setTagValue("UsaForm1096FormCount", "Number of forms included with this 1096 cover letter.");
            setTagValue("UsaForm1096TotalAmount", "Sum of the amounts on the included forms to show on this cover letter.", this.ParentStore.CurrencyStringFormat);
        }
        /// <summary>
        /// Writes the count and total unchanged, without the zero-to-null mapping used for Form
        /// 1098, so a FormCount of 0 is stored as 0.
        /// </summary>
        private void populateUsaForm1096Data(UsaForm1096Data form)
        {
            this.tagCollection["UsaForm1096FormCount"].TagValue = form.FormCount;
            this.tagCollection["UsaForm1096TotalAmount"].TagValue = form.AmountReported;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Fills the loan-level tags as of the quote's PayoffTargetDate, then the check tags from
        /// the same quote.
        /// </summary>
        public void AddLoanData(PayoffQuote data, Records.Loan loan, IPortfolioAccess portfolio)
        {
            populateGroupPayoffBlock(loan, portfolio, data.PayoffTargetDate);
            populateCheckGroup(data);
        }
        /// <summary>
        /// For this request the loan tags are built as of its DueDate before the request-specific
        /// custom tags are added.
        /// </summary>
        public void AddLoanData(NaaRequest data, Records.Loan loan, IPortfolioAccess portfolio)
        {
            populateGroupPayoffBlock(loan, portfolio, data.DueDate);
            populateGroupCustomNaaRequest(data);
        }
        /// <summary>
        /// Merges free-form name/value pairs into the tag set. A key with no tag yet is first
        /// registered with empty descriptive text, so the indexer below has an entry to assign.
        /// Existing tags, including built-in ones such as Today, are overwritten with the string
        /// value. A null dictionary throws when data.Keys is read.
        /// </summary>
        public void AddLoanData(System.Collections.Generic.Dictionary<string, string> data)
        {
            foreach (string key in data.Keys)
            {
                if (!this.tagCollection.ContainsKey(key))
                {
                    setTagValue(key, "");
                }

                this.tagCollection[key].TagValue = data[key];
            }
        }
        /// <summary>
        /// Balance documents use the balance Date as the target for the loan-level tags.
        /// </summary>
        public void AddLoanData(AccountBalanceData data, Records.Loan loan, IPortfolioAccess portfolio)
        {
            populateGroupPayoffBlock(loan, portfolio, data.Date);
            populateGroupAccountBalanceData(data);
        }
        /// <summary>
        /// The loan tags are built as of the period's StartDate. The period object is kept in the
        /// statementPeriodData field rather than being written to tags here.
        /// </summary>
        public void AddLoanData(StatementPeriodData data, Records.Loan loan, IPortfolioAccess portfolio)
        {
            populateGroupPayoffBlock(loan, portfolio, data.StartDate);
            this.statementPeriodData = data;
        }
        /// <summary>
        /// The tax-form overloads take the target date as a separate argument for the loan tags,
        /// then fill the form-specific tags.
        /// </summary>
        public void AddLoanData(UsaForm1098Data data, Records.Loan loan, IPortfolioAccess portfolio, System.DateTime target)
        {
            populateGroupPayoffBlock(loan, portfolio, target);
            populateUsaForm1098Data(data);
        }
        /// <summary>
        /// Same sequence for the 1096 cover sheet: loan tags at the target date, then the form
        /// count and total.
        /// </summary>
        public void AddLoanData(UsaForm1096Data data, Records.Loan loan, IPortfolioAccess portfolio, System.DateTime target)
        {
            populateGroupPayoffBlock(loan, portfolio, target);

            populateUsaForm1096Data(data);
        }
        /// <summary>
        /// ReportTarget is used both as the date for the loan tags and as the ReportStartDate
        /// value. The four Report tags are indexed directly, so they must already be present in
        /// tagCollection.
        /// </summary>
        public void AddReportInfo(ReportData data, Records.Loan loan, IPortfolioAccess portfolio)
        {
            populateGroupPayoffBlock(loan, portfolio, data.ReportTarget);

            tagCollection["ReportTitle"].TagValue = data.ReportTitle;
            tagCollection["ReportDescription"].TagValue = data.ReportDescription;
            tagCollection["ReportStartDate"].TagValue = data.ReportTarget;
            tagCollection["ReportEndDate"].TagValue = data.ReportEnd;
        }
        /// <summary>
        /// With a lender instead of a loan, only the lender tags and report fields are filled. The
        /// date-dependent tags are then set for DateTime.Today, since there is no loan target date.
        /// </summary>
        public void AddReportInfo(ReportData data, Records.Lender lender, IPortfolioAccess portfolio)
        {
            populateGroupLender(lender);

            tagCollection["ReportTitle"].TagValue = data.ReportTitle;
            tagCollection["ReportDescription"].TagValue = data.ReportDescription;
            tagCollection["ReportStartDate"].TagValue = data.ReportTarget;
            tagCollection["ReportEndDate"].TagValue = data.ReportEnd;

            setGroupOtherForTarget(DateTime.Today);
        }

        #endregion

        #region Reporting Methods

        /// <summary>
        /// Builds a listing of every tag, one line per tag, sorted by TagName rather than by
        /// dictionary key.
        /// </summary>
        public string ReportTags()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            foreach (KeyValuePair<string, ITemplateTag> tag in this.tagCollection.OrderBy<KeyValuePair<string,ITemplateTag>, string>(p => p.Value.TagName))
            {
                // The text comes from the tag's own Substitute applied to its placeholder, so it
                // is what the tag produces for <Name>, not a raw ToString of TagValue.
                string value = tag.Value.Substitute("<" + tag.Value.TagName + ">");

                // A null TagValue is reported as the literal -null- in place of whatever
                // Substitute returned. This tells unset tags apart from tags holding an empty
                // string.
                if (tag.Value.TagValue == null)
                {
                    value = "-null-";
                }

                // Each line has the form "<Today>: rendered value <- Statement / Printing Date".
                builder.AppendLine("<" + tag.Value.TagName + ">: " + value + " <- " + tag.Value.Description);
            }

            return builder.ToString();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Returns a new list on each read, or an empty one when tagCollection is null. Adding or
        /// removing list items does not affect the collection. The elements, however, are the same
        /// ITemplateTag objects, so changing a TagValue through the list changes the tag held here.
        /// </summary>
        public System.Collections.Generic.List<ITemplateTag> copyTags
        {
            get
            {
                if (this.tagCollection == null)
                {
                    return new System.Collections.Generic.List<ITemplateTag>();
                }
                else
                {
                    System.Collections.Generic.List<ITemplateTag> list = new System.Collections.Generic.List<ITemplateTag>();

                    // The list follows the collection's key enumeration order, not the TagName
                    // ordering used by ReportTags.
                    foreach (string key in this.tagCollection.Keys)
                    {
                        list.Add(this.tagCollection[key]);
                    }

                    return list;
                }
            }
        }
        #endregion

    }
}
