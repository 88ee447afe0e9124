using System;
using Store = MineDex;

namespace MoneylenderEntities3.Records
{
    /// <summary>
    /// A lender record with separate physical and mailing addresses. Lenders sort by company name,
    /// then by payee name.
    /// </summary>
    public class Lender: IComparable, IDualAddress
    {
        public const short DGCFRVRSJBMCJZDPVCPC = 32;

        Guid lenderID;
        /// <summary>
        /// Field types and maximum lengths are declared through attributes on each stored property.
        /// Values longer than a declared length do not fit the stored column.
        /// </summary>
        [StoredField(MineDex.FieldTypes.Guid)]
        public Guid LenderID { get { return lenderID; } set { lenderID = value; } }

        /// <summary>
        /// Secondary sort key, and the display fallback when Company is null or empty.
        /// </summary>
        string payableTo;
        /// <summary>
        /// The exact name that checks must be made payable to or for
        /// disbursement.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 150)]
        public string PayableTo { get { return payableTo; } set { payableTo = value; } }

        /// <summary>
        /// Primary sort key and the preferred display name; when it is empty, PayableTo is shown
        /// instead.
        /// </summary>
        string company;
        /// <summary>
        /// The corporate name of this lender.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 150)]
        public string Company { get { return company; } set { company = value; } }

        string servicePhone;
        /// <summary>
        /// Telephone number listed as general customer service support.
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 50)]
        public string ServicePhone { get { return servicePhone; } set { servicePhone = value; } }

        string otherPhone;
        [StoredField(MineDex.FieldTypes.Char, Length = 50)]
        public string OtherPhone { get { return otherPhone; } set { otherPhone = value; } }

        string fax;
        [StoredField(MineDex.FieldTypes.Char, Length = 50)]
        public string Fax { get { return fax; } set { fax = value; } }

        string emailAddress;
        [StoredField(MineDex.FieldTypes.Char, Length = 50)]
        public string EmailAddress { get { return emailAddress; } set { emailAddress = value; } }

        string physicalAddress;
        /// <summary>
        /// This lender's physical address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 80)]
        public string PhysicalAddress { get { return physicalAddress; } set { physicalAddress = value; } }

        string physicalAddress2;
        /// <summary>
        /// Second line for physical address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 50)]
        public string PhysicalAddress2 { get { return physicalAddress2; } set { physicalAddress2 = value; } }

        string physicalCity;
        /// <summary>
        /// City for the physical address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 80)]
        public string PhysicalCity { get { return physicalCity; } set { physicalCity = value; } }

        string physicalState;
        /// <summary>
        /// State for the physical address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 50)]
        public string PhysicalState { get { return physicalState; } set { physicalState = value; } }

        string physicalCountry;
        /// <summary>
        /// Country for the physical address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 50)]
        public string PhysicalCountry { get { return physicalCountry; } set { physicalCountry = value; } }

        string physicalPostalCode;
        /// <summary>
        /// Postal code for the physical address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 30)]
        public string PhysicalPostalCode { get { return physicalPostalCode; } set { physicalPostalCode = value; } }

        string mailingAddress;
        /// <summary>
        /// This lender's mailing address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 80)]
        public string MailingAddress { get { return mailingAddress; } set { mailingAddress = value; } }

        string mailingAddress2;
        /// <summary>
        /// Second line for mailing address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 50)]
        public string MailingAddress2 { get { return mailingAddress2; } set { mailingAddress2 = value; } }

        string mailingCity;
        /// <summary>
        /// City for the mailing address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 80)]
        public string MailingCity { get { return mailingCity; } set { mailingCity = value; } }

        string mailingState;
        /// <summary>
        /// State for the mailing address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 50)]
        public string MailingState { get { return mailingState; } set { mailingState = value; } }

        string mailingCountry;
        /// <summary>
        /// Country for the mailing address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.VarChar, Length = 50)]
        public string MailingCountry { get { return mailingCountry; } set { mailingCountry = value; } }

        string mailingPostalCode;
        /// <summary>
        /// Postal code for the mailing address.
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 30)]
        public string MailingPostalCode { get { return mailingPostalCode; } set { mailingPostalCode = value; } }

        /// <summary>
        /// Text of up to 20 characters; the previous value is kept separately in M2OldIDNumber.
        /// </summary>
        string m2IDNumber;
        [StoredField(MineDex.FieldTypes.Char, Length = 20)]
        public string M2IDNumber { get { return m2IDNumber; } set { m2IDNumber = value; } }

        string m2OldIDNumber;
        [StoredField(MineDex.FieldTypes.Char, Length = 20)]
        public string M2OldIDNumber { get { return m2OldIDNumber; } set { m2OldIDNumber = value; } }

        /// <summary>
        /// The cycle code is limited to 2 characters.
        /// </summary>
        string m2CycleCode;
        [StoredField(MineDex.FieldTypes.Char, Length = 2)]
        public string M2CycleCode { get { return m2CycleCode; } set { m2CycleCode = value; } }

        /// <summary>
        /// Unlike the text fields, this date carries no storage attribute. It starts at
        /// DateTime.MinValue until an activity date is assigned.
        /// </summary>
        DateTime m2ActivityDate;
        /// <summary>
        /// Date of last credit activity for this lender.
        /// </summary>
        public DateTime M2ActivityDate { get { return m2ActivityDate; } set { m2ActivityDate = value; } }

        /// <summary>
        /// DateTime.MinValue is also the default for a DateTime field. It is kept as the value
        /// meaning no report has been submitted yet, so code testing for that should compare
        /// against MinValue.
        /// </summary>
        DateTime m2LastReportingPeriod = DateTime.MinValue;
        /// <summary>
        /// Date of last submitted report.
        /// </summary>
        public DateTime M2LastReportingPeriod { get { return m2LastReportingPeriod; } set { m2LastReportingPeriod = value; } }

        string innovisID;
        /// <summary>
        /// Innovis Credit Code
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 10)]
        public string InnovisID { get { return innovisID; } set { innovisID = value; } }

        string equifaxID;
        /// <summary>
        /// Equifax Credit Code
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 10)]
        public string EquifaxID { get { return equifaxID; } set { equifaxID = value; } }

        /// <summary>
        /// The Experian code allows 5 characters, while the other bureau codes allow 10.
        /// </summary>
        string experianID;
        /// <summary>
        /// Experian Credit Code
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 5)]
        public string ExperianID { get { return experianID; } set { experianID = value; } }

        string transUnionID;
        /// <summary>
        /// TransUnion Credit Code
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 10)]
        public string TransUnionID { get { return transUnionID; } set { transUnionID = value; } }

        string notes;
        /// <summary>
        /// Any free text notes for this lender.
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 500)]
        public string Notes { get { return notes; } set { notes = value; } }

        string taxID;
        /// <summary>
        /// The lender's corporate tax ID (Federal Employee Identification Number).
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 50)]
        public string TaxID { get { return taxID; } set { taxID = value; } }

        /// <summary>
        /// Defaults to false, so the bank settings stored on this lender apply only once this flag
        /// is enabled.
        /// </summary>
        bool overrideBank;
        /// <summary>
        /// Enable to override the bank settings for this lender.
        /// </summary>
        public bool OverrideBank { get { return overrideBank; } set { overrideBank = value; } }

        /// <summary>
        /// Stored as text rather than a number, so leading zeros in routing numbers are kept.
        /// </summary>
        string bankRoutingNumber;
        /// <summary>
        /// The routing number for a personal or business bank account for this
        /// lender is needed to disburse loan funds electronically when performing
        /// transfers.
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 50)]
        public string BankRoutingNumber { get { return bankRoutingNumber; } set { bankRoutingNumber = value; } }

        /// <summary>
        /// Held as text for the same reason as the routing number. Leading zeros and long account
        /// numbers survive unchanged.
        /// </summary>
        string bankAccountNumber;
        /// <summary>
        /// The account number for a personal or business bank account for this
        /// lender is needed to disburse loan funds electronically when performing
        /// transfers.
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 50)]
        public string BankAccountNumber { get { return bankAccountNumber; } set { bankAccountNumber = value; } }

        /// <summary>
        /// Enable if this lender's bank account is a checking account.
        /// </summary>
        bool bankIsChecking = true;
        /// <summary>
        /// New lenders default to a checking account. A savings account must be set explicitly by
        /// clearing this flag.
        /// </summary>
        public bool BankIsChecking { get { return bankIsChecking; } set { bankIsChecking = value; } }

        bool bankIsBusiness;
        /// <summary>Enable if this lender's bank account is a business account.
        /// </summary>
        public bool BankIsBusiness { get { return bankIsBusiness; } set { bankIsBusiness = value; } }

        /// <summary>
        /// Limited to 80 characters, unlike PayableTo and Company, which allow 150.
        /// </summary>
        string accountHolderName;
        /// <summary>
        /// The exact name of this lender's bank account, as known to their
        /// banker with any punctuation.
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 80)]
        public string AccountHolderName { get { return accountHolderName; } set { accountHolderName = value; } }

        bool needsSync;
        /// <summary>
        /// A plain flag with no storage attribute; it defaults to false on a new lender.
        /// </summary>
        public bool NeedsSync { get { return needsSync; } set { needsSync = value; } }

        /// <summary>
        /// The description of bulk payments the bank will use for ACH.
        /// </summary>
        string achBatchDescription = "Loan Funds";
        /// <summary>
        /// The default "Loan Funds" is exactly 10 characters, which fills the declared field
        /// length. A longer description would exceed that length.
        /// </summary>
        [StoredField(MineDex.FieldTypes.Char, Length = 10)]
        public string AchBatchDescription { get { return achBatchDescription; } set { achBatchDescription = value; } }

        string bankReferenceID;
        [StoredField(MineDex.FieldTypes.Char, Length = 20)]
        public string BankReferenceID { get { return bankReferenceID; } set { bankReferenceID = value; } }

        /// <summary>
        /// The fee is a double and has no storage attribute, unlike the text fields around it.
        /// </summary>
        double resellerLenderAccountFee;
        public double ResellerLenderAccountFee { get { return resellerLenderAccountFee; } set { resellerLenderAccountFee = value; } }

        /// <summary>Return a concise name for the lender.</summary>
        public override string ToString()
        {
            // A null or empty company falls back to the payee name, matching the display order
            // used by CompareTo. If both are unset, the result is whatever PayableTo holds, which
            // may be null.
            if (!string.IsNullOrEmpty(Company)) return Company;
            return PayableTo;
        }

        public int CompareTo(object value)
        {
            // Only Lender instances are expected as the comparison target; the sort keys are read
            // from the right-hand lender's Company and PayableTo.
            Lender right = value as Lender;
            // string.Compare here is culture-sensitive and case-sensitive, and a null Company
            // sorts ahead of any non-null name. Lenders with equal company names, including two
            // with none, fall through to the payee comparison below.
            int c = string.Compare(Company, right.Company);
            // Ties on company are broken by payee name, so lenders sharing a corporate name still
            // get a stable display order.
            if (c == 0) c = string.Compare(PayableTo, right.PayableTo);
            return c;
        }
    }

}
