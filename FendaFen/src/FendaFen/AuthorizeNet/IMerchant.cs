/*
 * Groups a merchant's login, transaction key and two behaviour flags, all settable.
 */
namespace FendaFen.AuthorizeNet
{
	public interface IMerchant
	{
		string MerchantLogin { get; set; }
		string TransactionKey { get; set; }
		bool TestMode { get; set; }
		bool EmailCustomer { get; set; }
	}
}
