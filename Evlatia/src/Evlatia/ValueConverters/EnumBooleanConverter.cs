/*
 * Value converters that map between a bound value and a bool, by matching it against a value named
 * in the converter parameter or by negating it. For the matching converters, ConvertBack gives
 * back the parameter's value when the value is true and Binding.DoNothing otherwise, so a false
 * value never writes to the source.
 */
namespace Evlatia.ValueConverters {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class EnumBooleanConverter : IValueConverter {
        #region IValueConverter Members

        /// <summary>
        /// Gives UnsetValue when the parameter is not a string or the value is not a defined member
        /// of its enum; otherwise it parses the parameter as a member name of the value's own enum
        /// type and compares the two.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            string parameterString = parameter as string;
            if (parameterString == null) {
                return DependencyProperty.UnsetValue;
            }

            if (Enum.IsDefined(value.GetType(), value) == false) {
                return DependencyProperty.UnsetValue;
            }

            return Enum.Parse(value.GetType(), parameterString).Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Returns the parameter as it was given, still a string, when the value is true.
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
        #endregion
    }

    public class IntegerBooleanTypeConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The parameter is parsed on every call, so it must be text for a valid int; "3"
            // matches only a boxed int 3.
            return int.Parse(parameter.ToString()).Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            int parameterInt = int.Parse(parameter.ToString());
            return value.Equals(true) ? parameterInt : Binding.DoNothing;
        }
    }

    [ValueConversion(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            bool? booleanValue = value as bool?;
            if (!booleanValue.HasValue) {
                // Null and non-bool values throw here.
                throw new InvalidOperationException("The target must be a boolean");
            }
            return !(booleanValue.Value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            bool? booleanValue = value as bool?;
            if (booleanValue.HasValue) {
                return (!booleanValue.Value);
            }
            // Null or non-bool input becomes true.
            return true;
        }
    }
}
