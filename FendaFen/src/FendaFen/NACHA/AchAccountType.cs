/*
 * Two account kinds are stored in a byte; Checking is 0 and so the default.
 */
namespace FendaFen.NACHA
{
	public enum AchAccountType : byte
	{
		Checking,
		Savings,
	}
}
