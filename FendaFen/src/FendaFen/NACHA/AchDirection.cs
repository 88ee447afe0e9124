/*
 * Direction is stored in a byte; Credit is 0, so an unset value reads as Credit.
 */
namespace FendaFen.NACHA
{
	public enum AchDirection : byte
	{
		Credit,
		Debit,
	}
}
