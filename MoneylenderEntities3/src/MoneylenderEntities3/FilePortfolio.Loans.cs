using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3
{
    /// <summary>
    /// Copying and deleting whole loans of a file portfolio.
    /// </summary>
    public partial class FilePortfolio
    {
        public Guid copyLoan(Guid loanID) => copyLoan(loanID, this, false);

        /// <summary>
        /// Moves a copy of the loan, as a PortableLoan package, into the destination: the loan
        /// with its settings, payments, notes, attachments and expenses, their binary data and
        /// the loan's custom values. Borrowers and lenders the destination lacks are copied
        /// too. Without keepIDs every record of the loan gets a new ID. Returns the copy's ID.
        /// </summary>
        public Guid copyLoan(Guid loanID, IPortfolioAccess destination, bool keepIDs = false)
        {
            var source = new PortableLoan();
            source.LoadFromPortfolio(this, loanID);
            var package = new PortableLoan();
            package.Unpack(source.Pack(GetSource()), GetSource().Templates);
            return CopyPackage(this, package, loanID, destination, keepIDs);
        }

        /// <summary>
        /// The rest of a copy, from the loan's package out of the source portfolio: this file, or
        /// the host of a network portfolio.
        /// </summary>
        internal static Guid CopyPackage(IPortfolioAccess source, PortableLoan package, Guid loanID, IPortfolioAccess destination, bool keepIDs)
        {
            var records = PackageRecords(package).ToList();
            var newIDs = new Dictionary<Guid, Guid>();
            foreach (var record in records)
            {
                Guid id = RecordKey(source, record);
                newIDs[id] = keepIDs ? id : Guid.NewGuid();
            }
            foreach (var record in records)
            {
                foreach (var property in record.GetType().GetProperties().Where(p => p.PropertyType == typeof(Guid) && p.CanWrite))
                {
                    if (newIDs.TryGetValue((Guid)property.GetValue(record, null), out Guid newID))
                        property.SetValue(record, newID, null);
                }
            }

            foreach (var setting in package.Borrowers)
                CopyMissing<Borrower>(source, setting.BorrowerID, destination, RecordID.Borrower);
            foreach (var setting in package.Lenders)
                CopyMissing<Lender>(source, setting.LenderID, destination, RecordID.Lender);
            foreach (var record in records)
                destination.Write(record);

            foreach (var pair in newIDs)
                CopyBinaries(source, pair.Key, pair.Value, destination);
            foreach (var value in source.GetCustomValues(RecordID.Loan, loanID))
                destination.SetCustomValue(RecordID.Loan, newIDs[loanID], value.Key, value.Value);

            destination.NoteNewLoan(newIDs[loanID]);
            return newIDs[loanID];
        }

        /// <summary>
        /// Removes the loan with every record that belongs to it (by LoanID), the transactions
        /// of its accounts, and their binary data and custom values.
        /// </summary>
        public void deleteLoan(Guid loanID)
        {
            foreach (var type in RecordTypes.Where(t => t.GetProperty("LoanID")?.PropertyType == typeof(Guid)))
            {
                foreach (var record in RecordsWhere(type, "LoanID", loanID))
                {
                    if (record is LoanAccount account)
                        foreach (var transaction in GetTransactions(account.AccountID))
                            Delete(transaction);
                    Guid id = RecordKey(this, record);
                    foreach (var block in store.Matches<BinaryBlock>(b => b.SourceRecordID == id))
                        Delete(block);
                    foreach (var value in store.Matches<CustomValue>(v => v.ParentID == id))
                        Delete(value);
                    Delete(record);
                }
            }
            LoanDeleted?.Invoke(loanID);
        }

        private static IEnumerable<object> PackageRecords(PortableLoan package)
        {
            yield return package.Loan;
            foreach (var array in new Array[] { package.Payments, package.InterestRateSettings, package.PrincipalSettings,
                package.Adjustments, package.LateFeeSettings, package.RegularPaymentSettings, package.OtherFeeSettings,
                package.SpecialSettings, package.ExtensionSettings, package.Expenses, package.Notes, package.Attachments,
                package.Folders, package.Borrowers, package.Lenders })
            {
                foreach (var record in array)
                    yield return record;
            }
        }

        private static Guid RecordKey(IPortfolioAccess source, object record)
        {
            var template = source.GetTemplate(record.GetType().Name);
            return (Guid)record.GetType().GetProperty(template.GetFieldName(template.KeyField)).GetValue(record, null);
        }

        /// <summary>
        /// The records of the type whose Guid property has the value, found through the store's
        /// indexes.
        /// </summary>
        private object[] RecordsWhere(Type type, string propertyName, Guid value)
        {
            var record = Expression.Parameter(type, "record");
            var filter = Expression.Lambda(Expression.Equal(Expression.Property(record, propertyName), Expression.Constant(value)), record);
            var matches = typeof(FilePortfolio).GetMethod(nameof(Matches)).MakeGenericMethod(type);
            return ((Array)matches.Invoke(this, new object[] { filter })).Cast<object>().ToArray();
        }

        private static void CopyMissing<T>(IPortfolioAccess source, Guid id, IPortfolioAccess destination, RecordID recordType)
        {
            if (destination == source || destination.Read<T>(id) != null)
                return;
            T record = source.Read<T>(id);
            if (record == null)
                return;
            destination.Write(record);
            CopyBinaries(source, id, id, destination);
            foreach (var value in source.GetCustomValues(recordType, id))
                destination.SetCustomValue(recordType, id, value.Key, value.Value);
        }

        private static void CopyBinaries(IPortfolioAccess source, Guid fromID, Guid toID, IPortfolioAccess destination)
        {
            foreach (var named in source.Matches<BinaryBlock>(b => b.SourceRecordID == fromID).GroupBy(b => new { b.SourceType, b.Title }).ToList())
                destination.saveBinary(toID, named.Key.SourceType, named.Key.Title, source.readBinary(fromID, named.Key.SourceType, named.Key.Title));
        }
    }
}
