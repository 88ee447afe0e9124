/*
 * Numbering starts at 1, so default(ResponseCode), which is 0, matches no member.
 */
namespace FendaFen.AuthorizeNet
{
	public enum ResponseCode : byte
	{
		Approved = 1,
		Declined = 2,
		Error = 3,
		Held_for_review = 4,
	}
}
