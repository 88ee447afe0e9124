namespace Moneylender2
{
    /// <summary>
    /// Portfolio-wide late-fee, grace-period and daily-rate values, set by
    /// phDataProvider.LoadGracePeriod from the open portfolio's header.
    /// </summary>
    public static class mdlMoneylender2
    {
        public static int glGracePeriod;
        public static char gchrLateFeeSign;
        public static int glGracePeriodUnitType;
        public static double gdblLateFee;
        public static int glTermAlertPeriod;
        public static int glTermAlertUnitType;
        public static double gdblMinimumLateFee;
        public static double gdblMaximumLateFee;
        public static int glLateFeeOptions;
        /// <summary>
        /// The fraction of a year that one day is, e.g. 1/365.
        /// </summary>
        public static double gdblDailyRate;
    }
}
