/*
 * Byte codes numbered from Error at 0 up to Invalid at 3.
 */
namespace AutoPayIntercom
{
	public enum EnrollResponses : byte
	{
		Error = 0,
		Enabled,
		NotEntrolled,
		Invalid
	}
}
