/*
 * Numbering starts at 1, so a default value of zero names no member.
 */
namespace AutoPayIntercom
{
	public enum PaymentAccountType : byte
	{
		BankAccount = 1,
		CreditCard,
		PayPal
	}
}
