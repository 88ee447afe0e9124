using System;
using System.Windows.Markup;

namespace MoneylenderInterface
{
    /// <summary>
    /// The values of an enum for a list in XAML: ItemsSource="{local:EnumValues {x:Type ...}}".
    /// </summary>
    public class EnumValues : MarkupExtension
    {
        public EnumValues(Type type)
        {
            Type = type;
        }

        public Type Type { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Enum.GetValues(Type);
        }
    }
}
