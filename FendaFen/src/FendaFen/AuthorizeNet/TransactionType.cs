/*
 * Six transaction types are numbered 1 to 6 in a byte, so the default value 0 names none.
 */
namespace FendaFen.AuthorizeNet
{
	public enum TransactionType : byte
	{
		AUTH_CAPTURE = 1,
		AUTH_ONLY = 2,
		CAPTURE_ONLY = 3,
		CREDIT = 4,
		PRIOR_AUTH_CAPTURE = 5,
		VOID = 6,
	}
}
