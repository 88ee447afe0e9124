/*
 * Application-wide constants and shared mutable settings, plus small helpers: version values,
 * conversion between enum member names and display text with spaces in place of underscores, the
 * date step for each payment schedule, a test for template object types, and picking the earlier
 * or later of two dates. A static constructor checks once whether a date in VB literal form
 * converts and records the outcome in DateLiteralsSupported.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;

public static class Globals
{
    public const int HoursPerDay = 24;
    public const long MaxRecordCount = 100000L;
    public const string TrailsWebName = "MLP2_TrailsWeb";
    public const string TrailsWebKey = "YOUR_SERVICE_KEY";
    public const int MinPasswordLength = 8;
    public const int MaxPasswordLength = 13;
    public const int MaxNoteLength = 8000;
    public const bool UseRecordLocking = true;
    public const string LenderLockedMessage = "This lender is locked by another user.";
    public const string BorrowerLockedMessage = "This borrower is locked by another user.";
    public const string LoanLockedMessage = "This loan is locked by another user.";
    public const string ThirdPartyLockedMessage = "This third party is locked by another user.";
    /// <summary>
    /// Becomes the revision part of AssemblyVersion, which gives 2.0.1.26.
    /// </summary>
    private const int BuildNumber = 26;

    private static bool IsInitialized = false;
    /// <summary>
    /// Stays true unless the static constructor's test conversion fails.
    /// </summary>
    public static bool DateLiteralsSupported = true;
    public static bool IsActivated;
    public static double DefaultInterestRate;
    public static int DefaultGracePeriod;
    public static int DefaultPaymentDay;
    public static char DecimalSeparator;
    public static bool IsNetworkMode;
    public static long CurrentUserID;
    public static string CurrentUserName;
    public static int CurrentLenderIndex;
    public static int CurrentBorrowerIndex;

    public static Version AssemblyVersion
    {
        get
        {
            var Returning = new Version(2, 0, 1, BuildNumber);

            return Returning;
        }
    }
    /// <summary>
    /// Always the decimal 2, independent of AssemblyVersion.
    /// </summary>
    public static decimal ActivationVersion
    {
        get
        {
            var Returning = new decimal(2L);
            return Returning;
        }
    }

    static Globals()
    {
        try
        {
            // Runs once, before Globals is first used; if this conversion throws, the flag is
            // cleared and VB's error state is reset rather than letting the exception escape.
            Conversions.ToDate("#12/31/2013 12:59:50#");
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            DateLiteralsSupported = false;
            ProjectData.ClearProjectError();
        }
    }


    /// <summary>
    /// A null enumValue throws on GetType(); a member named A_B gives "A B".
    /// </summary>
    public static string GetEnumName(object enumValue)
    {
    // Returns the name of the supplied enumerated member, replacing underscore
    // characters with spaces

        string Returning = Strings.Replace(Enum.GetName(enumValue.GetType(), RuntimeHelpers.GetObjectValue(enumValue)), "_", " ", 1, -1, CompareMethod.Binary);

        return Returning;
    }

    /// <summary>
    /// The reverse of GetEnumName: "A B" becomes A_B before Enum.Parse, which is case-sensitive
    /// here and throws ArgumentException for a name that is not a member.
    /// </summary>
    public static object ParseEnumName(string name, Type enumType)
    {
    // Returns the enumerated member corresponding to the supplied string,
    // replacing spaces with underscore characters

        object Returning = RuntimeHelpers.GetObjectValue(Enum.Parse(enumType, Strings.Replace(name, " ", "_", 1, -1, CompareMethod.Binary)));

        return Returning;
    }

    public static string[] GetEnumNames(Type enumType)
    {
    // Returns the name of all the members of the supplied enumeration, replacing
    // underscore characters with spaces

        string[] Returning;

        Returning = Enum.GetNames(enumType);
        int index;
        checked
        {
            int loopTo = Information.UBound(Returning, 1);
            // Runs to UBound inclusive, so an enumeration with no members gives UBound -1 and an
            // empty array.
            for (index = 0; index <= loopTo; index++)
                Returning[index] = Strings.Replace(Returning[index], "_", " ", 1, -1, CompareMethod.Binary);
        }

        return Returning;
    }

    /// <summary>
    /// Returns {PaymentFactor, CalcInterval} boxed in an object array; for example Quarterly gives
    /// {3, Month}, Biweekly {2, WeekOfYear} and Semimonthly {15, Day}. A schedule not listed in the
    /// switch leaves the defaults, 0 and DateInterval.Year.
    /// </summary>
    public static object[] GetPaymentInterval(PaymentSchedules schedule)
    {
        object[] Returning = new object[2];
        int PaymentFactor = default;
        // Date-calculation interval for the supplied payment schedule
        DateInterval CalcInterval = default;
        PaymentSchedules switchVarPayment = schedule;
        checked
        {
            switch (switchVarPayment)
            {
                case PaymentSchedules.Anually:
                    {
                        PaymentFactor = 1;
                        CalcInterval = DateInterval.Year;
                        break;
                    }
                case PaymentSchedules.Bimonthly:
                    {
                        PaymentFactor = 2;
                        CalcInterval = DateInterval.Month;
                        break;
                    }
                case PaymentSchedules.Biweekly:
                    {
                        PaymentFactor = 2;
                        CalcInterval = DateInterval.WeekOfYear;
                        break;
                    }
                case PaymentSchedules.Daily:
                    {
                        PaymentFactor = 1;
                        CalcInterval = DateInterval.Day;
                        break;
                    }
                case PaymentSchedules.Monthly:
                    {
                        PaymentFactor = 1;
                        CalcInterval = DateInterval.Month;
                        break;
                    }
                case PaymentSchedules.Quarterly:
                    {
                        PaymentFactor = 3;
                        CalcInterval = DateInterval.Month;
                        break;
                    }
                case PaymentSchedules.Semiannually:
                    {
                        PaymentFactor = 6;
                        CalcInterval = DateInterval.Month;
                        break;
                    }
                case PaymentSchedules.Semimonthly:
                    {
                        PaymentFactor = 15;
                        CalcInterval = DateInterval.Day;
                        break;
                    }
                case PaymentSchedules.Weekly:
                    {
                        PaymentFactor = 1;
                        CalcInterval = DateInterval.WeekOfYear;
                        break;
                    }
            }

            Returning[0] = PaymentFactor;
            Returning[1] = CalcInterval;

            return Returning;
        }
    }

    public static bool IsTemplateObject(MLP2RecordBase item)
    {
        // Starts true and stays true only while the type differs from all five template types; the
        // final negation makes the result true exactly when it equals one of them.
        bool Returning = true;
        Returning &= item.ObjectType != MLP2ObjectTypes.Template;
        Returning &= item.ObjectType != MLP2ObjectTypes.TemplateImage;
        Returning &= item.ObjectType != MLP2ObjectTypes.TemplateLongText;
        Returning &= item.ObjectType != MLP2ObjectTypes.TemplateShape;
        Returning &= item.ObjectType != MLP2ObjectTypes.TemplateTextBox;
    Returning = !Returning;
        return Returning;
    }

    /// <summary>
    /// When the dates are equal, firstDate is returned.
    /// </summary>
    public static DateTime EarlierDate(DateTime firstDate, DateTime secondDate)
    {
        DateTime Returning;

        if (DateTime.Compare(firstDate, secondDate) > 0)
            Returning = secondDate;
        else
            Returning = firstDate;

        return Returning;
    }

    /// <summary>
    /// When the dates are equal, firstDate is returned.
    /// </summary>
    public static DateTime LaterDate(DateTime firstDate, DateTime secondDate)
    {
        DateTime Returning;

        if (DateTime.Compare(firstDate, secondDate) < 0)
            Returning = secondDate;
        else
            Returning = firstDate;

        return Returning;
    }
}
