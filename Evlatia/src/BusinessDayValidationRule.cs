/*
 * Checks whether a date entered through WPF binding is a US federal business day, and converts
 * between an int sentinel and a bool. Validate turns the value into a DateTime, rejects weekends,
 * then tests each holiday in a fixed order and returns the first match's message. Floating
 * holidays are found by weekday plus a 7-day window of days. Fixed holidays are matched on their
 * own day, and also on the following Monday.
 */
using System;
using System.Windows;
using System.Windows.Data;

/// <summary>
/// A WPF validation rule that holds no state, so one instance can serve any number of bindings.
/// </summary>
public class BusinessDayValidationRule : System.Windows.Controls.ValidationRule {
    /// <summary>
    /// Gets a DateTime either by unboxing it or by parsing the value's text with DateTime.Parse,
    /// then runs the checks below.
    /// </summary>
    public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo) {
        DateTime validatedDate;

        if (value is DateTime) {
            validatedDate = (DateTime)value;
        } else {
            try {
                validatedDate = DateTime.Parse(value.ToString());
            } catch (FormatException) {
                // Text that cannot be parsed as a date fails validation instead of raising the
                // FormatException to the binding.
                return new System.Windows.Controls.ValidationResult(false, "Value is not a valid date.");
            }
        }

        if (validatedDate.DayOfWeek == DayOfWeek.Saturday || validatedDate.DayOfWeek == DayOfWeek.Sunday) {
            // The weekend test runs before the holiday tests, so a fixed holiday on a Saturday or
            // Sunday gets this message instead of the holiday's name.
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (weekend).");
        }
        else if (validatedDate.Month == 1 && validatedDate.DayOfWeek == DayOfWeek.Monday && validatedDate.Day >= 15 && validatedDate.Day <= 21) {
            // Any seven consecutive days contain exactly one Monday, so days 15–21 hold the third
            // Monday: if the 1st is a Monday it is the 15th, and if the 1st is a Tuesday it is the
            // 21st.
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (MLK Jr Birthday).");
        }
        else if (validatedDate.Month == 2 && validatedDate.DayOfWeek == DayOfWeek.Monday && validatedDate.Day >= 15 && validatedDate.Day <= 21) {
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (President's Day).");
        }
        else if (validatedDate.Month == 5 && validatedDate.DayOfWeek == DayOfWeek.Monday && validatedDate.Day >= 25 && validatedDate.Day <= 31) {
            // May has 31 days, so days 25–31 hold its last Monday.
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Memorial Day).");
        }
        else if (validatedDate.Month == 9 && validatedDate.DayOfWeek == DayOfWeek.Monday && validatedDate.Day >= 1 && validatedDate.Day <= 7) {
            // Days 1–7 hold the first Monday, and days 8–14 below hold the second.
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Labor Day).");
        }
        else if (validatedDate.Month == 10 && validatedDate.DayOfWeek == DayOfWeek.Monday && validatedDate.Day >= 8 && validatedDate.Day <= 14) {
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Columbus Day).");
        }
        else if (validatedDate.Month == 11 && validatedDate.DayOfWeek == DayOfWeek.Thursday && validatedDate.Day >= 22 && validatedDate.Day <= 28) {
            // Days 22–28 hold the fourth Thursday of November.
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Thanksgiving).");
        }
        else if (validatedDate.Month == 1 && validatedDate.Day == 1) {
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (New Year's Day).");
        }
        else if (validatedDate.Month == 1 && validatedDate.Day == 2 && validatedDate.DayOfWeek == DayOfWeek.Monday) {
            // A fixed holiday that falls on a Sunday is already rejected by the weekend check, so
            // this Monday rule catches the day after it; the same pattern repeats for each fixed
            // holiday below.
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (New Year's Day).");
        }
        else if (validatedDate.Month == 7 && validatedDate.Day == 4) {
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Independence Day).");
        }
        else if (validatedDate.Month == 7 && validatedDate.Day == 5 && validatedDate.DayOfWeek == DayOfWeek.Monday) {
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Independence Day).");
        }
        else if (validatedDate.Month == 11 && validatedDate.Day == 11) {
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Veteran's Day).");
        }
        else if (validatedDate.Month == 11 && validatedDate.Day == 12 && validatedDate.DayOfWeek == DayOfWeek.Monday) {
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Veteran's Day).");
        }
        else if (validatedDate.Month == 12 && validatedDate.Day == 25) {
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Christmas).");
        }
        else if (validatedDate.Month == 12 && validatedDate.Day == 26 && validatedDate.DayOfWeek == DayOfWeek.Monday) {
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Christmas).");
        }
        else if (validatedDate.Year >= 2021 && validatedDate.Month == 6 && validatedDate.Day == 19) {
            // This holiday is only checked for years from 2021 on, so the same day in earlier
            // years passes.
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Juneteenth).");
        }
        else if (validatedDate.Year >= 2021 && validatedDate.Month == 6 && validatedDate.Day == 20 && validatedDate.DayOfWeek == DayOfWeek.Monday) {
            return new System.Windows.Controls.ValidationResult(false, "Value is not a business day (Juneteenth).");
        }

        // Only dates that pass every check above reach this line.
        return System.Windows.Controls.ValidationResult.ValidResult;
    }
}

/// <summary>
/// Maps the int sentinel int.MinValue to true and every other value to false.
/// </summary>
[ValueConversion(typeof(int), typeof(bool))]
public class MinValueBooleanConverter : System.Windows.Data.IValueConverter {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        // The value must be a boxed int equal to int.MinValue; a long or string holding the same
        // number gives false.
        if (Equals(int.MinValue, value)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A true value becomes int.MinValue, and anything else becomes 0, so an int such as 5 comes
    /// back as 0 after a round trip.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        if (Equals(value, true)) {
            return int.MinValue;
        }
        return 0;
    }
}
