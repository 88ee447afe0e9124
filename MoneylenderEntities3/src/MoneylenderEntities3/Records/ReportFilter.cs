/*
 * Defines stored records for report filters and prime interest rates, and lets a filter test
 * in-memory objects. ReportFilter names a property of the item, or a "Parent:Child" pair, along
 * with an operator and a text value. On the first item it can resolve, FilterPasses finds that
 * property by reflection and caches it. It then hands the value to a type-specific comparer, which
 * parses Value and caches the result. These caches are never cleared, so later changes to
 * FieldName are ignored, and so are changes to Value once an enum, Boolean or date target has been
 * parsed.
 */
#region 
using MineDex;
using Evlatia.ValueConverters;
using System;
using System.Linq;
using System.Reflection;
#endregion

namespace MoneylenderEntities3.Records
{
    public class ReportFilter
    {
        public const short RecordType = 57;

        private Guid reportFilterID;
        private Guid reportTemplateID;
        private ReportFilterTypes filterType;
        private string fieldName;
        private string filterValue;
        /// <summary>
        /// Set once lookup has been tried, so a FieldName the item type lacks is looked up only
        /// once; every later item then passes without repeating reflection.
        /// </summary>
        private bool propertyResolved;
        /// <summary>
        /// For a colon-separated FieldName this holds the parent property, and subProperty holds
        /// the one read from the parent's value.
        /// </summary>
        private PropertyInfo property;
        private PropertyInfo subProperty;
        /// <summary>
        /// Type name of the value that is finally compared, which is the sub-property's type when
        /// one exists. It selects the branch in FilterPasses.
        /// </summary>
        private string propertyTypeName;
        /// <summary>
        /// Parsed form of Value, filled on first use by the matching comparer and kept for the life
        /// of the instance.
        /// </summary>
        private object enumValue;
        private bool? boolValue;
        private double? doubleValue;
        /// <summary>
        /// Target date fixed with the first call's baseDate; later calls with a different baseDate
        /// reuse it.
        /// </summary>
        private DateTime? dateValue;

        [Field(FieldTypes.PrimaryKey)]
        public Guid ReportFilterID
        {
            get { return reportFilterID; }
            set { reportFilterID = value; }
        }

        [Field(FieldTypes.Guid, IndexType = IndexTypes.Full)]
        public Guid ReportTemplateID
        {
            get { return reportTemplateID; }
            set { reportTemplateID = value; }
        }

        [Field(FieldTypes.Enum)]
        public ReportFilterTypes FilterType
        {
            get { return filterType; }
            set { filterType = value; }
        }

        [Field(FieldTypes.String, Length = 200)]
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        [Field(FieldTypes.String, Length = 200)]
        public string Value
        {
            get { return filterValue; }
            set { filterValue = value; }
        }

        /// <summary>
        /// Joins field name, converted operator text and value with single spaces.
        /// </summary>
        public override string ToString()
        {
            var converter = new EnumDescriptionTypeConverter(typeof(ReportFilterTypes));

            return FieldName + " " + converter.ConvertToString(FilterType) + " " + Value;
        }



        /// <summary>
        /// Returns true whenever it cannot evaluate the item, so only a completed comparison can
        /// exclude one. That covers a null item, a blank FieldName, a missing property, a null
        /// parent and an unhandled type. baseDate matters only for DateTime fields.
        /// </summary>
        public bool FilterPasses(object item, DateTime baseDate)
        {
            if (item == null)
                return true;

            if (string.IsNullOrEmpty(FieldName))
                return true;

            if (!propertyResolved && property == null)
            {
                propertyResolved = true;
                // For "Parent:Child", Child is read from the object held in Parent. Only the first
                // two segments produced by Split are used.
                if (FieldName.Contains(":"))
                {
                    var parts = FieldName.Split(':');
                    property = item.GetType().GetProperty(parts[0]);

                    if (property == null)
                        return true;

                    object parentValue = property.GetValue(item);

                    if (parentValue != null)
                    {
                        // A sub-property name that the parent's runtime type lacks leaves
                        // subProperty null, and the filter then passes every item.
                        subProperty = parentValue.GetType().GetProperty(parts[1]);
                        if (subProperty == null)
                        {
                            // Clearing property while propertyResolved stays true makes every
                            // later call return at the null check below.
                            property = null;
                            return true;
                        }
                        propertyTypeName = subProperty.PropertyType.Name;
                    }
                    else
                    {
                        // Resolution is retried on the next item; this item passes.
                        propertyResolved = false;
                        property = null;
                        return true;
                    }
                }
                else
                {
                    property = item.GetType().GetProperty(FieldName);
                    if (property == null)
                        return true;

                    propertyTypeName = property.PropertyType.Name;
                }
            }

            // Reached on later calls after a failed lookup.
            if (property == null)
                return true;

            object propertyValue = property.GetValue(item);
            Type propertyType = property.PropertyType;

            // A null parent has no sub-property value, so the item passes, as during resolution.
            if (subProperty != null)
            {
                if (propertyValue == null)
                    return true;
                propertyValue = subProperty.GetValue(propertyValue);
                propertyType = subProperty.PropertyType;
            }

            // Enums are detected by type rather than by name, because each enum has its own type
            // name.
            if (propertyType.IsEnum)
            {
                return Enum_FilterPasses(propertyValue, propertyType);
            }

            // The switch uses the type name captured at resolution time. Resolution waits for an
            // item whose parent value is not null, so this is the sub-property's type name.
            switch (propertyTypeName)
            {
                case "Boolean":
                    return Boolean_FilterPasses((bool)propertyValue);

                case "Double":
                    return Double_FilterPasses((double)propertyValue);

                case "String":
                    return String_FilterPasses((string)propertyValue);

                case "DateTime":
                    return DateTime_FilterPasses((DateTime)propertyValue, baseDate);

                default:
                    return true;
            }
        }

        /// <summary>
        /// Enum.Parse accepts a case-sensitive member name or a number. A failed parse returns true
        /// and leaves enumValue null, so parsing is retried on every item.
        /// </summary>
        private bool Enum_FilterPasses(object itemValue, Type enumType)
        {
            if (enumValue == null)
            {
                try
                {
                    enumValue = Enum.Parse(enumType, Value);
                }
                catch
                {
                    return true;
                }
            }

            // Equals on a boxed enum needs the same enum type and underlying value. Operators
            // other than Equals and NotEqual behave as Equals.
            if (FilterType == ReportFilterTypes.Equals)
            {
                return enumValue.Equals(itemValue);
            }

            else if (FilterType == ReportFilterTypes.NotEqual)
            {
                return (!enumValue.Equals(itemValue));
            }

            else
                return (enumValue.Equals(itemValue));
        }

        /// <summary>
        /// Text that bool.TryParse rejects, such as "yes", is cached as false. Example: with Value
        /// "True" and Equals, items holding true pass and items holding false are excluded.
        /// </summary>
        private bool Boolean_FilterPasses(bool itemValue)
        {
            if (!boolValue.HasValue)
            {
                bool parsed;
                if (bool.TryParse(Value, out parsed))
                    boolValue = parsed;
                else
                    boolValue = false;
            }



            if (FilterType == ReportFilterTypes.Equals)
            {
                return boolValue.Value == itemValue;
            }

            else if (FilterType == ReportFilterTypes.NotEqual)
            {
                return (boolValue.Value != itemValue);
            }

            else
                return (boolValue.Value != itemValue);
        }

        /// <summary>
        /// Value is parsed with Double.TryParse under the current culture, and text it rejects
        /// becomes 0. Example: with Value "100" and GreaterEqual, 100 passes and 99.5 is excluded.
        /// Operators not listed pass every item.
        /// </summary>
        private bool Double_FilterPasses(double itemValue)
        {
            double parsed;
            if (!boolValue.HasValue)
            {
                if (Double.TryParse(Value, out parsed))
                    doubleValue = parsed;
                else
                    doubleValue = 0;
            }

            switch (FilterType)
            {
                case ReportFilterTypes.Equals:
                    return doubleValue.Value == itemValue;

                case ReportFilterTypes.Greater:
                    return itemValue > doubleValue.Value;

                case ReportFilterTypes.GreaterEqual:
                    return (itemValue >= doubleValue.Value);

                case ReportFilterTypes.LessEqual:
                    return (itemValue <= doubleValue.Value);

                case ReportFilterTypes.Less:
                    return (itemValue < doubleValue.Value);

                case ReportFilterTypes.NotEqual:
                    return (itemValue != doubleValue.Value);

                default:
                    return true;
            }
        }

        /// <summary>
        /// A null item value passes. Equals and NotEqual compare ordinally through ==, while the
        /// ordering cases use CompareTo, which compares under the current culture. Here &gt; -1
        /// means &gt;= 0 and &lt; 1 means &lt;= 0.
        /// </summary>
        private bool String_FilterPasses(string itemValue)
        {
            if (itemValue == null)
                return true;

            try
            {
                switch (FilterType)
                {
                    case ReportFilterTypes.Equals:
                        return (Value == itemValue);

                    case ReportFilterTypes.Greater:
                        return (itemValue.CompareTo(Value) > 0);

                    case ReportFilterTypes.GreaterEqual:
                        return (itemValue.CompareTo(Value) > -1);

                    case ReportFilterTypes.LessEqual:
                        return (itemValue.CompareTo(Value) < 1);

                    case ReportFilterTypes.Less:
                        return (itemValue.CompareTo(Value) < 0);

                    case ReportFilterTypes.NotEqual:
                        return (itemValue != Value);

                    case ReportFilterTypes.StartsWith:
                        return (itemValue.StartsWith(Value));
                    case ReportFilterTypes.EndsWith:
                        return (itemValue.EndsWith(Value));
                    case ReportFilterTypes.Contains:
                        return (itemValue.Contains(Value));
                    // With a null Value, StartsWith, EndsWith and Contains throw. The empty catch
                    // turns that into a pass, as it does for any operator not listed.
                    case ReportFilterTypes.NotContain:
                        return (!itemValue.Contains(Value));
                    case ReportFilterTypes.NotEndWith:
                        return (!itemValue.EndsWith(Value));
                }
            }

            catch { }

            return true;
        }

        /// <summary>
        /// Value is first read as a date. Failing that, it is read as a whole number of days from
        /// baseDate, so "-30" gives thirty days before baseDate. Anything else means baseDate
        /// itself.
        /// </summary>
        private bool DateTime_FilterPasses(DateTime itemValue, DateTime baseDate)
        {
            if (!dateValue.HasValue)
            {
                DateTime parsed;
                if (DateTime.TryParse(Value, out parsed))
                {
                    dateValue = parsed;
                }
                else
                {
                    // A baseDate at or beyond a hundred years before DateTime.MaxValue skips the
                    // day offset and uses baseDate unchanged.
                    if (baseDate < DateTime.MaxValue.AddYears(-100) &&
                        int.TryParse(Value, out int days))
                    {
                        dateValue = baseDate.AddDays(days);
                    }
                    else
                    {
                        dateValue = baseDate;
                    }
                }
            }

            // Only the item's date part is compared. dateValue keeps whatever time of day it was
            // parsed with or took from baseDate.
            switch (FilterType)
            {
                case ReportFilterTypes.Equals:
                    return (itemValue.Date == dateValue);
                case ReportFilterTypes.Greater:
                    return (itemValue.Date > dateValue);
                case ReportFilterTypes.GreaterEqual:
                    return (itemValue.Date >= dateValue);
                case ReportFilterTypes.Less:
                    return (itemValue.Date < dateValue);
                case ReportFilterTypes.LessEqual:
                    return (itemValue.Date <= dateValue);
                case ReportFilterTypes.NotEqual:
                    return (itemValue.Date != dateValue);
                default:
                    return true;
            }
        }
    }

    /// <summary>
    /// A rate effective from a given date for the index named by PrimeIndexID.
    /// </summary>
    public class PrimeRate
    {
        private Guid primeRateID;
        private Guid primeIndexID;
        private DateTime effectiveDate;
        private double rate;


        [Field(MineDex.FieldTypes.PrimaryKey)]
        public Guid PrimeRateID
        {
            get { return primeRateID; }
            set { primeRateID = value; }
        }

        [Field(MineDex.FieldTypes.Guid, IndexType = MineDex.IndexTypes.Full)]
        public Guid PrimeIndexID
        {
            get { return primeIndexID; }
            set { primeIndexID = value; }
        }

        public DateTime EffectiveDate
        {
            get { return effectiveDate; }
            set { effectiveDate = value; }
        }

        public double Rate
        {
            get { return rate; }
            set { rate = value; }
        }

        /// <summary>
        /// Rate is rounded to six decimals and given a percent sign, so 7.12345678 shows as
        /// 7.123457%. The date uses the current culture's short format.
        /// </summary>
        public override string ToString()
        {
            return EffectiveDate.ToShortDateString() + " - " + Math.Round(Rate, 6) + "%";
        }
    }

    /// <summary>
    /// Named rate index that PrimeRate rows refer to through PrimeIndexID.
    /// </summary>
    public class PrimeIndex
    {
        private Guid primeIndexID;
        private string indexName;
        private string rateCode;

        [Field(FieldTypes.PrimaryKey)]
        public Guid PrimeIndexID
        {
            get { return primeIndexID; }
            set { primeIndexID = value; }
        }

        [Field(FieldTypes.String, Length = 100)]
        public string IndexName
        {
            get { return indexName; }
            set { indexName = value; }
        }

        [Field(FieldTypes.String, Length = 50)]
        public string RateCode
        {
            get { return rateCode; }
            set { rateCode = value; }
        }

    }

}
