/*
 * Lists backup intervals with display text, and the type converter attribute pairs the enum with
 * EnumDescriptionTypeConverter for use with those Description strings.
 */
using Evlatia.ValueConverters;
using System.ComponentModel;

namespace MoneylenderInterface
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum AutoBackupSchedule : byte
    {
        /// <summary>
        /// Values run from 0 for FiveMinutes to 7 for Weekly by position, so reordering members
        /// changes the stored byte values.
        /// </summary>
        [Description("Every Five Minutes")] FiveMinutes, 
        [Description("Every Thirty Minutes")] ThirtyMinutes, 
        [Description("Every Hour")] OneHour, 
        [Description("Every Two Hours")] TwoHours, 
        [Description("Every Six Hours")] SixHours, 
        [Description("Every Twelve Hours")] TwelveHours, 
        [Description("Daily")] Daily, 
        [Description("Weekly")] Weekly
    }
}
