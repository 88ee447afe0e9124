/*
 * Builds the label/value list of custom fields for one record at one date, merging the fields
 * configured for that record in the current settings with the values stored through the portfolio
 * access, and writes the list back on save. The constructor puts configured fields first, in
 * settings order and with their display heights. It then appends every stored label that no
 * configured field covers. Save sends each entry through the same access object under the date it
 * is given.
 */
using MoneylenderEntities3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderInterface.Controls
{
    public class CustomValuesVM : ViewModel
    {

        private IPortfolioAccess access;
        private RecordID recordID;
        private Guid getDate;

        public CustomValuesVM()
            :base()
        {
        }

        public CustomValuesVM(IPortfolioAccess access, RecordID ID, Guid date)
        {
            this.access = access;
            this.recordID = ID;
            this.getDate = date;

            // A record counts as having settings when the current settings hold a custom field
            // list under its record ID.
            bool hasSettings = Common.currentSettings.CustomFields.ContainsKey(ID);
            Dictionary<string, string> source = access.GetCustomValues(ID, date);
            // Example: no configured fields and two stored values still gives true, so stored
            // values show even without settings.
            this.AnyCustoms = hasSettings || source.Count > 0;

            // Returning here leaves Values null, which Save treats as nothing to write.
            if (!this.AnyCustoms)
                return;

            List<CustomDisplayValue> cdvList = new List<CustomDisplayValue>();
            if (hasSettings)
            {
                foreach (Preferences.CustomField ocf in Common.currentSettings.CustomFields[ID])
                {
                    CustomDisplayValue cdv = new CustomDisplayValue { Label = ocf.FieldName, RowCount = ocf.DisplayHeight };
                    // A configured field with no stored value keeps Value at its default and is
                    // still listed, so it can be filled in.
                    if (source.ContainsKey(ocf.FieldName))
                        cdv.Value = source[ocf.FieldName];
                    cdvList.Add(cdv);
                }
            }

            foreach (var label in source.Keys)
            {
                // A stored label that a configured field already covers is skipped, so each label
                // appears once; stored-only labels get one display row.
                if (!cdvList.Any(x => x.Label == label))
                {
                    cdvList.Add(new CustomDisplayValue { Label = label, RowCount = 1, Value = source[label] });
                }
            }

            Values = cdvList;
        }

        /// <summary>
        /// Each entry is written, including unchanged or empty ones, under effectiveDate, which
        /// need not match the date the values were loaded for.
        /// </summary>
        public void Save(Guid effectiveDate)
        {
            if (this.Values != null)
            {
                foreach (var value in this.Values)
                {
                    access.SetCustomValue(this.recordID, effectiveDate, value.Label, value.Value);
                }
            }
        }

        public bool AnyCustoms
        {
            get
            {
                return anyCustoms;
            }
            set
            {
                this.SetProperty<bool>(() => AnyCustoms, ref anyCustoms, value);
            }
        }
        public List<CustomDisplayValue> Values
        {
            get
            {
                return values;
            }
            set
            {
                this.SetProperty<List<CustomDisplayValue>>(() => Values, ref values, value);
            }
        }

        bool anyCustoms;
        List<CustomDisplayValue> values;
    }
}
