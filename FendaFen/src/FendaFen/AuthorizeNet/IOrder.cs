/*
 * Holds an order's invoice number and description as settable strings.
 */
namespace FendaFen.AuthorizeNet
{
	public interface IOrder
	{
		string InvoiceNumber { get; set; }
		string Description { get; set; }
	}
}
