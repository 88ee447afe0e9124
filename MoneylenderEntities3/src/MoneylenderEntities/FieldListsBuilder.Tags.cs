using System.Collections.Generic;
using MoneylenderEntities3;
using MoneylenderEntities3.Statements;

namespace MoneylenderEntities
{
    /// <summary>
    /// Registers the loan's tags (CreateLoanTags) in a document's tag list, each read from one of
    /// the value sources handed in: the loan's values, its escrow values, its recent payments and
    /// its custom fields.
    /// </summary>
    public partial class FieldListsBuilder
    {
        private readonly Dictionary<string, ITemplateTag> fields;
        private readonly Preferences settings;
        private readonly string DateFormat;
        private readonly TemplateTagDictionary.GetTagValue LoanValues;
        private readonly TemplateTagDictionary.GetTagValue EscrowValues;
        private readonly TemplateTagDictionary.GetTagValue Payments;
        private readonly TemplateTagDictionary.GetTagValue CustomValues;

        public FieldListsBuilder(Dictionary<string, ITemplateTag> fields, Preferences settings, string dateFormat,
            TemplateTagDictionary.GetTagValue loanValues, TemplateTagDictionary.GetTagValue escrowValues,
            TemplateTagDictionary.GetTagValue payments, TemplateTagDictionary.GetTagValue customValues)
        {
            this.fields = fields;
            this.settings = settings;
            DateFormat = dateFormat;
            LoanValues = loanValues;
            EscrowValues = escrowValues;
            Payments = payments;
            CustomValues = customValues;
            CreateLoanTags();
        }

        /// <summary>
        /// A tag whose value is read from the source when a template first uses it.
        /// </summary>
        private void Tag(string name, string description, TemplateTagDictionary.GetTagValue source, string format = null)
        {
            fields[name] = new TemplateTagDictionary { TagName = name, Description = description, GetValue = source, FormatString = format };
        }

        /// <summary>
        /// Ends the section of a record's tags with the record's custom fields, named "Custom",
        /// the record and the field (e.g. CustomLoanCollateralValue).
        /// </summary>
        private void SetTemporarySection(RecordID section)
        {
            List<Preferences.CustomField> custom;
            if (settings.CustomFields == null || !settings.CustomFields.TryGetValue(section, out custom))
                return;
            foreach (var field in custom)
                Tag("Custom" + section + field.FieldName, "The " + field.FieldName + " custom field of the " + section.ToString().ToLower() + ".", CustomValues);
        }
    }
}
