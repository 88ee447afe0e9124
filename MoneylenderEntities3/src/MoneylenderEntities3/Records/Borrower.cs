/*
 * Holds one borrower record: name, contact, physical and mailing address, card, employment,
 * identity and bank fields, most tagged with FieldAttribute types and lengths, plus a few
 * NotPersisted values that live only in memory. Three methods act on the data.
 * UpdateConsumerTransactionCode steps the one-character M2ConsumerTransactionType code from its
 * current value and a status letter. CompareTo orders borrowers by last, first and middle name,
 * then company. FormatFormattedName fills the unpersisted FormattedName from the name parts or the
 * company.
 */
using MineDex;
using System;

namespace MoneylenderEntities3.Records
{
    /// <summary>
    /// Because Borrower implements IComparable through CompareTo, a default sort of a borrower list
    /// orders by name without a separate comparer.
    /// </summary>
    public class Borrower : IComparable, IDualAddress
    {
        public const short TblIdentity = 34;

        #region "Fields"

        [FieldAttribute(FieldTypes.Key)]
        public Guid BorrowerID { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string FirstName { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string MiddleName { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string LastName { get; set; }

        /// <summary>
        /// Excluded and NotPersisted, so it holds a value only after FormatFormattedName or other
        /// code sets it.
        /// </summary>
        [FieldAttribute(FieldTypes.String, Exclude = true)]
        [NotPersisted]
        public string FormattedName { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 150)]
        public string Company { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 15)]
        public string SSN { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 80)]
        public string EmailAddress { get; set; }

        [FieldAttribute(FieldTypes.Boolean)]
        public bool EmailPreferred { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string DayPhone { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string EveningPhone { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string OtherPhone { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string Fax { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 80)]
        public string PhysicalAddress { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string PhysicalAddress2 { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 80)]
        public string PhysicalCity { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string PhysicalState { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string PhysicalCountry { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 30)]
        public string PhysicalPostalCode { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string PhysicalCounty { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 80)]
        public string MailingAddress { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string MailingAddress2 { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 80)]
        public string MailingCity { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string MailingState { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string MailingCountry { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 30)]
        public string MailingPostalCode { get; set; }

        [FieldAttribute(FieldTypes.Int32)]
        public int CreditScore { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 16)]
        public string CCNumber { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 6)]
        public string CCExpiration { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 4)]
        public string CCSecurity { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string CCName { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 500)]
        public string Notes { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 1)]
        public string M2ConsumerTransactionType { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 2)]
        public string M2CountryCode { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 2)]
        public string M2StateCode { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 1)]
        public string M2ReportedAddressIndicator { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 1)]
        public string M2AddressIndicator { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 1)]
        public string M2ResidenceCode { get; set; }

        /// <summary>
        /// Typed as Metro2ConsumerChanges but tagged FieldTypes.Int32.
        /// </summary>
        [FieldAttribute(FieldTypes.Int32)]
        public Metro2ConsumerChanges M2ConsumerCurrentValues { get; set; }

        /// <summary>
        /// Pending values start as Metro2ConsumerChanges.New on each new instance, while current
        /// values start at the type's default.
        /// </summary>
        [FieldAttribute(FieldTypes.Int32)]
        public Metro2ConsumerChanges M2ConsumerPendingValues { get; set; } = Metro2ConsumerChanges.New;

        /// <summary>
        /// Carries no FieldAttribute, unlike the fields around it.
        /// </summary>
        public DateTime Metro2ReportingDate { get; set; }

        #region "Employment"

        [FieldAttribute(FieldTypes.String, Length = 30)]
        public string EmployerName { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 80)]
        public string EmployerAddress { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string EmployerAddress2 { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 80)]
        public string EmployerCity { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string EmployerState { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 2)]
        public string EmployerStateCode { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 30)]
        public string EmployerPostalCode { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string EmployerCountry { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 2)]
        public string EmployerCountryCode { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 18)]
        public string Occupation { get; set; }

        #endregion

        #region "Identity"

        [FieldAttribute(FieldTypes.Boolean)]
        public bool IsSSN { get; set; }

        [FieldAttribute(FieldTypes.DateTime)]
        public DateTime DOB { get; set; }

        #endregion

        #region "Banking"

        /// <summary>
        /// The flags and BankAccountType in this region carry no FieldAttribute. BankIsChecking
        /// starts true, so a new borrower counts as checking unless it is set otherwise.
        /// </summary>
        public bool OverrideBank { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string BankRoutingNumber { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string BankAccountNumber { get; set; }

        public byte BankAccountType { get; set; }

        public bool BankIsChecking { get; set; } = true;

        public bool BankIsBusiness { get; set; }

        [FieldAttribute(FieldTypes.String, Length = 80)]
        public string AccountHolderName { get; set; }

        #endregion

        /// <summary>
        /// Both flags are NotPersisted and start false on each instance.
        /// </summary>
        [NotPersisted]
        public bool NeedsSync { get; set; }

        [NotPersisted]
        public bool AutoPayActive { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so string methods on a new instance do not
        /// hit null.
        /// </summary>
        [FieldAttribute(FieldTypes.String, Length = 50)]
        public string EmailPdfPassword { get; set; } = "";

        #endregion

        /// <summary>
        /// "1" is the one listed code that UpdateConsumerTransactionCode never moves. IsSSN also
        /// starts true.
        /// </summary>
        public Borrower()
        {
            M2ConsumerTransactionType = "1";
            IsSSN = true;
        }

        /// <summary>
        /// Moves M2ConsumerTransactionType to a new code based on its current code and NAS. Only
        /// "N", "A" and "S" cause a change, and the match is case-sensitive, so "n" or any other
        /// value leaves the code as it is. Trace: from "2", NAS "A" gives "6", then "S" gives "A",
        /// and a later "N" falls to the default branch and gives "2".
        /// </summary>
        public void UpdateConsumerTransactionCode(string NAS)
        {
            switch (M2ConsumerTransactionType)
            {
                // A code of "1" stays "1" whatever NAS is, and "1" is the value the constructor
                // sets.
                case "1": break; // Noop

                case "2":
                    if (NAS == "A") M2ConsumerTransactionType = "6";
                    else if (NAS == "S") M2ConsumerTransactionType = "8";
                    break;
                case "3":
                    if (NAS == "N") M2ConsumerTransactionType = "6";
                    else if (NAS == "S") M2ConsumerTransactionType = "9";
                    break;
                case "5":
                    if (NAS == "N") M2ConsumerTransactionType = "8";
                    else if (NAS == "A") M2ConsumerTransactionType = "9";
                    break;
                case "6":
                    // A code of "6" moves only on "S"; "N" or "A" keep it at "6".
                    if (NAS == "S") M2ConsumerTransactionType = "A";
                    break;
                case "8":
                    if (NAS == "N") M2ConsumerTransactionType = "A";
                    break;
                case "9":
                    if (NAS == "A") M2ConsumerTransactionType = "A";
                    break;

                // Any code not listed, including null, empty, "4" and "A", is overwritten with
                // "2", "3" or "5" by status, so a combined "A" code can start over.
                default:
                    if (NAS == "N") M2ConsumerTransactionType = "2";
                    else if (NAS == "A") M2ConsumerTransactionType = "3";
                    else if (NAS == "S") M2ConsumerTransactionType = "5";
                    break;
            }
        }

        /// <summary>
        /// obj must be a Borrower. For null or any other type, the as-cast yields null and reading
        /// Borrower.LastName throws NullReferenceException. string.Compare uses the current culture
        /// and places null before any string, so a borrower with no last name sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            Borrower Borrower = obj as Borrower;

            // Each later key is read only on a tie. For example, Lee Ann against Lee Bob is
            // decided by first name, and only identical full names reach Company.
            int result = string.Compare(LastName, Borrower.LastName);

            if (result == 0)
                result = string.Compare(FirstName, Borrower.FirstName);

            if (result == 0)
                result = string.Compare(MiddleName, Borrower.MiddleName);

            if (result == 0)
                result = string.Compare(Company, Borrower.Company);

            return result;
        }

        /// <summary>
        /// Uses Company when a header is given and its PreferCompany is set. Otherwise it uses the
        /// joined name if any name part is non-empty, then Company, then "". A null header only
        /// means there is no company preference.
        /// </summary>
        public void FormatFormattedName(ReportHeaderFooter header)
        {
            var hasCompany = !string.IsNullOrEmpty(Company);
            var hasName = !string.IsNullOrEmpty(FirstName) || 
                !string.IsNullOrEmpty(MiddleName) || 
                !string.IsNullOrEmpty(LastName);

            if (hasCompany && header != null && header.PreferCompany)
            {
                FormattedName = Company;
                return;
            }

            if (hasName)
            {
                // The inner Trim drops the gap when the middle name is missing, and the outer Trim
                // does the same when the first or last name is. First "Ann", Middle null, Last
                // "Lee" gives "Ann", then "Ann Lee"; only Last "Lee" gives " Lee", then "Lee".
                // Whitespace-only parts count as present in hasName, so a FirstName of "  " alone
                // yields "" even when Company is set.
                FormattedName = ((FirstName + " " + MiddleName).Trim() + " " + LastName).Trim();
                return;
            }

            if (hasCompany)
            {
                FormattedName = Company;
                return;
            }

            // Reached only when Company and all three name parts are null or empty.
            FormattedName = "";
        }
    }
}
