/*
 * Holds the FIRE production and test addresses, plus TIN type and correction indicator enums.
 */
namespace IRS_FIRE
{
    public static class FIRE_System
    {
        public const string ProductionURL = @"https://fire.irs.gov/";
        public const string TestURL = @"https://fire.test.irs.gov/";
    }

    public enum TinType { EIN, Personal, Unknown }
    public enum CorrectionIndicator { SingleOrFirst, Second, Original}

}
