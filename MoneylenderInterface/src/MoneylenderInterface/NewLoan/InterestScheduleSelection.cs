/*
 * Byte-backed and starting at 1, so Daily is 1, Payment 2, Separate 3, and 0 matches no member.
 */
namespace MoneylenderInterface.NewLoan
{
    public enum InterestScheduleSelection : byte
    {
        Daily = 1,
        Payment,
        Separate
    }
}
