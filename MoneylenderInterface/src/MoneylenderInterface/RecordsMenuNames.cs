using System;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface
{
    /// <summary>
    /// The names the Records menu's windows and the portfolio's own windows call the records'
    /// properties by, as methods: a getter form and, with a value, a setter form.
    /// </summary>
    internal static class RecordsMenuNames
    {
        public static Guid GetId(this NetworkUser user) => user.UserID;
        public static UserPermissions GetPermissions(this NetworkUser user) => user.Permissions;
        public static void SetPermissions(this NetworkUser user, UserPermissions permissions) => user.Permissions = permissions;
        public static void SetPasswordHash(this NetworkUser user, byte[] hash) => user.PassHash = hash;
        public static void SetPasswordData(this NetworkUser user, byte[] key) => user.UnlockHash = key;

        public static Guid GetId(this PrimeIndex index) => index.PrimeIndexID;
        public static Guid GetId(this PrimeRate rate) => rate.PrimeRateID;
        public static Guid GetIndexId(this PrimeRate rate) => rate.PrimeIndexID;
        public static void SetIndexId(this PrimeRate rate, Guid indexID) => rate.PrimeIndexID = indexID;
        public static DateTime GetDate(this PrimeRate rate) => rate.EffectiveDate;
        public static void SetDate(this PrimeRate rate, DateTime date) => rate.EffectiveDate = date;

        public static string GetLoanNumber(this Loan loan) => loan.AccountNumber;
        public static string GetPhysicalTag(this Loan loan) => loan.Collateral;
        public static string GetLastName(this Borrower borrower) => borrower.LastName;
        public static string GetFirstName(this Borrower borrower) => borrower.FirstName;
        public static string GetHomePhoneNumber(this Borrower borrower) => borrower.DayPhone;
        public static string GetMobilePhoneNumber(this Borrower borrower) => borrower.OtherPhone;

        /// <summary>
        /// The loan's primary borrower (the loan picker's LoanViewModel is the loan's record set).
        /// </summary>
        public static Borrower GetBorrower(this LoanData loan) => loan.ServicingBorrower;
    }
}
