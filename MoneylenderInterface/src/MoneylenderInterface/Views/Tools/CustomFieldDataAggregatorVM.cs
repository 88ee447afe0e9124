using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Views.Tools
{
    /// <summary>
    /// The custom field values of one kind of record gathered into one table
    /// (CustomFieldDataAggregatorWindow): a row per record that holds any, a column per field, and a
    /// last row with the total of each field whose values are numbers.
    /// </summary>
    public class CustomFieldDataAggregatorVM : ViewModelBase
    {
        public const string RecordColumn = "Record";
        public const string TotalRow = "Total";

        private readonly IPortfolioAccess data;
        private RecordID selectedRecordType;
        private System.Data.DataTable values;

        public CustomFieldDataAggregatorVM(IPortfolioAccess data)
        {
            this.data = data;
            RecordTypes = data.PortfolioSettings.CustomFields.Keys.Union(data.Read<CustomValue>().Select(value => value.RecordType)).OrderBy(type => type).ToList();
            SelectedRecordType = RecordTypes.Contains(RecordID.Loan) || RecordTypes.Count == 0 ? RecordID.Loan : RecordTypes[0];
        }

        /// <summary>
        /// The kinds of record the portfolio defines custom fields for, or holds custom values of.
        /// </summary>
        public List<RecordID> RecordTypes { get; }

        public RecordID SelectedRecordType
        {
            get => selectedRecordType;
            set
            {
                SetProperty(() => SelectedRecordType, ref selectedRecordType, value);
                Values = Gather(value);
            }
        }

        public System.Data.DataTable Values { get => values; set => SetProperty(() => Values, ref values, value); }

        private System.Data.DataTable Gather(RecordID recordType)
        {
            var stored = data.Matches<CustomValue>(value => value.RecordType == recordType).GroupBy(value => value.ParentID).ToList();
            var defined = data.PortfolioSettings.CustomFields.TryGetValue(recordType, out var fields) ? fields.Select(field => field.FieldName) : new string[0];
            var names = defined.Union(stored.SelectMany(record => record.Select(value => value.Name))).ToList();

            var table = new System.Data.DataTable(recordType.ToString());
            table.Columns.Add(RecordColumn);
            foreach (string name in names)
                table.Columns.Add(name);
            var totals = new double?[names.Count];
            foreach (var record in stored.OrderBy(record => Describe(recordType, record.Key)))
            {
                var row = table.NewRow();
                row[RecordColumn] = Describe(recordType, record.Key);
                var recordValues = data.GetCustomValues(recordType, record.Key);
                for (int i = 0; i < names.Count; i++)
                {
                    if (!recordValues.TryGetValue(names[i], out string text))
                        continue;
                    row[names[i]] = text;
                    if (double.TryParse(text, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, CultureInfo.CurrentCulture, out double number))
                        totals[i] = (totals[i] ?? 0) + number;
                }
                table.Rows.Add(row);
            }
            var total = table.NewRow();
            total[RecordColumn] = TotalRow;
            for (int i = 0; i < names.Count; i++)
                if (totals[i].HasValue)
                    total[names[i]] = Math.Round(totals[i].Value, 2).ToString(CultureInfo.CurrentCulture);
            table.Rows.Add(total);
            return table;
        }

        /// <summary>
        /// How the record is named: a loan by its account number, a borrower or lender by name.
        /// </summary>
        private string Describe(RecordID recordType, Guid id)
        {
            switch (recordType)
            {
                case RecordID.Loan:
                    return data.Read<MoneylenderEntities3.Records.Loan>(id)?.AccountNumber ?? id.ToString();
                case RecordID.Borrower:
                    return data.Read<Borrower>(id)?.FullName() ?? id.ToString();
                case RecordID.Lender:
                    return data.Read<Lender>(id)?.Company ?? id.ToString();
                default:
                    return id.ToString();
            }
        }
    }
}
