/*
 * Holds a lender's record within a portfolio: company, service phone, email, postal address, bank
 * account details and tax ID. LenderID is the MineDex primary key, and each string property
 * carries a MineDex String attribute with a Length. PortfolioID and the three bank flags carry no
 * attribute. Values are stored exactly as given, with no format check on the account, routing or
 * tax numbers.
 */
using MineDex;
using Evlatia.Scheduling;
using Nyx.Network;
using Evlatia;
using System;

namespace AutoPayIntercom
{
	public class AutoPayLender : IPortfolioRecord
	{
		private Guid lenderID;
		[MineDexField(FieldTypes.PrimaryKey)]
		public Guid LenderID { get { return lenderID; } set { lenderID = value; } }
		
		private Guid portfolioID;
		public Guid PortfolioID { get { return portfolioID; } set { portfolioID = value; } }
		
		private string company;
		[MineDexField(FieldTypes.String, Length = 150)]
		public string Company { get { return company; } set { company = value; } }
		
		private string servicePhone;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string ServicePhone { get { return servicePhone; } set { servicePhone = value; } }
		
		private string email;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string Email { get { return email; } set { email = value; } }
		
		private string address;
		[MineDexField(FieldTypes.String, Length = 80)]
		public string Address { get { return address; } set { address = value; } }
		
		private string address2;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string Address2 { get { return address2; } set { address2 = value; } }
		
		private string city;
		[MineDexField(FieldTypes.String, Length = 80)]
		public string City { get { return city; } set { city = value; } }
		
		private string state;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string State { get { return state; } set { state = value; } }
		
		private string zip;
		[MineDexField(FieldTypes.String, Length = 30)]
		public string Zip { get { return zip; } set { zip = value; } }
		
		private string country;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string Country { get { return country; } set { country = value; } }
		
		/// <summary>
		/// OverrideBank is a separate flag. Nothing in this class clears the bank fields below when
		/// it is false, and nothing requires them when it is true.
		/// </summary>
		private bool overrideBank;
		public bool OverrideBank { get { return overrideBank; } set { overrideBank = value; } }
		
		/// <summary>
		/// Account and routing numbers are held as strings, so any leading zeros are kept as
		/// written.
		/// </summary>
		private string accountNumber;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string AccountNumber { get { return accountNumber; } set { accountNumber = value; } }
		
		private string routingNumber;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string RoutingNumber { get { return routingNumber; } set { routingNumber = value; } }
		
		private string accountHolderName;
		[MineDexField(FieldTypes.String, Length = 80)]
		public string AccountHolderName { get { return accountHolderName; } set { accountHolderName = value; } }
		
		/// <summary>
		/// TaxID declares the shortest Length in the class, 20.
		/// </summary>
		private string taxID;
		[MineDexField(FieldTypes.String, Length = 20)]
		public string TaxID { get { return taxID; } set { taxID = value; } }
		
		/// <summary>
		/// Starts true, so a new lender reads as a checking account until this is set otherwise.
		/// Because BankIsBusiness starts false, a new lender defaults to a personal checking
		/// account.
		/// </summary>
		private bool bankIsChecking = true;
		public bool BankIsChecking { get { return bankIsChecking; } set { bankIsChecking = value; } }
		
		private bool bankIsBusiness;
		public bool BankIsBusiness { get { return bankIsBusiness; } set { bankIsBusiness = value; } }
	}
}
