using System;

namespace MoneylenderEntities3.Records
{
    // Marker attributes on record properties. They carry no data and are not read by MineDex:
    // only MineDex.FieldAttribute decides what is stored and how.

    /// <summary>
    /// A money amount. Portfolio columns built from such a property are shown in the currency
    /// format (Preferences reads it as CurrencyAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MoneyFieldAttribute : Attribute { }

    /// <summary>
    /// An interest rate. Portfolio columns built from such a property are shown in the interest
    /// format (Preferences reads it as RateAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RateFieldAttribute : Attribute { }

    /// <summary>
    /// A value the loan calculation writes; callers do not set it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CalculatedFieldAttribute : Attribute { }

    /// <summary>
    /// A date that keeps its time of day.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DateFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class HasPdfBoxFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class IsRecurringScheduleSettingAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class SupplementalFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class AccumulatableFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class DoNotSerializeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class NotPersistedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class RuntimeDataAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class KeepUndeclaredAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class NotZeroAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class NotBlankAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class NotBrowsableAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class ComparableAttribute : Attribute { }
}
