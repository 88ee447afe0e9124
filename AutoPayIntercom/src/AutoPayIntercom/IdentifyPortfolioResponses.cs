/*
 * Codes run from Unset at 0 to AutoPayDisabled at 6, so a default value is Unset.
 */
namespace AutoPayIntercom
{
	public enum IdentifyPortfolioResponses : byte
	{
		Unset = 0,
		NotFound,
		BadToken,
		BadHash,
		Identified,
		VersionMismatch,
		AutoPayDisabled
	}
}
