/*
 * Describes one transaction, with request fields such as type, amount, card and reference,
 * followed by result fields.
 */
namespace FendaFen.AuthorizeNet
{
	public interface ITransaction
	{
		TransactionType TransactionType { get; set; }
		double Amount { get; set; }
		string CardNumber { get; set; }
		string Expiration { get; set; }
		string CvvCode { get; set; }
		string ReferenceTransactionID { get; set; }
		string AuthCode { get; set; }

		/// <summary>
		/// Success is a plain bool, so it reads false until something sets it.
		/// </summary>
		bool Success { get; set; }
		string MerchantTransactionID { get; set; }
		string IPAddress { get; set; }
	}
}
