using System;
using System.ComponentModel;
using System.Globalization;

namespace Evlatia.ValueConverters
{
    /// <summary>
    /// Shows an enum value as the text of its [Description] attribute, or its name where it has none.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                var field = value.GetType().GetField(value.ToString());
                var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (attribute != null && !string.IsNullOrEmpty(attribute.Description))
                    return attribute.Description;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
