using System.Windows;
using System.Windows.Data;

namespace MoneylenderBusiness.Generic
{
    /// <summary>
    /// Sets up the binding a dialog's XAML gives one property of an element, the way the program
    /// shows and takes numbers.
    /// </summary>
    public static class BindingExtensions
    {
        /// <summary>
        /// A display binding only shows its value; an input binding writes back when the element
        /// loses focus and marks text that does not convert as invalid. Numbers show with two
        /// decimals. An element whose property has no binding is left as it is.
        /// </summary>
        public static void CreateBinding(this DependencyObject target, DependencyProperty property, bool display)
        {
            Binding given = BindingOperations.GetBinding(target, property);
            if (given == null)
                return;
            var binding = new Binding
            {
                Path = given.Path,
                Mode = display ? BindingMode.OneWay : BindingMode.TwoWay,
                StringFormat = given.StringFormat ?? "N2",
            };
            if (!display)
            {
                binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
                binding.ValidatesOnExceptions = true;
            }
            BindingOperations.SetBinding(target, property, binding);
        }
    }
}
