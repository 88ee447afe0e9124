/*
 * Lists four transaction modifiers, numbered 0 to 3 in declaration order.
 */
namespace FendaFen.Actum
{
	public enum TransactionModifier
	{
		/// <summary>
		/// Normal is 0, so an unset modifier reads as Normal.
		/// </summary>
		Normal,
		SameDay,
		PreNote,
		NsfRetry
	}
}
