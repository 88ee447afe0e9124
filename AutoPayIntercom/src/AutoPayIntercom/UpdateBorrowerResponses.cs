/*
 * Values run from NotPresent at 0 to Signed at 3, so a default value is NotPresent.
 */
namespace AutoPayIntercom
{
	public enum UpdateBorrowerResponses : byte
	{
		NotPresent,
		Present,
		Enrolled,
		Signed
	}
}
