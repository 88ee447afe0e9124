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
    }
}
