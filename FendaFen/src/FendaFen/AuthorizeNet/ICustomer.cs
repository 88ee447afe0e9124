namespace FendaFen.AuthorizeNet
{
	/// <summary>
	/// Billing customer sent with a card transaction; every field is posted as given.
	/// </summary>
	public interface ICustomer
	{
		string FirstName { get; set; }
		string LastName { get; set; }
		string Company { get; set; }
		string Address { get; set; }
		string City { get; set; }
		string State { get; set; }
		string Zip { get; set; }
		string Country { get; set; }
		string Phone { get; set; }
		string CustomerId { get; set; }
	}
}
