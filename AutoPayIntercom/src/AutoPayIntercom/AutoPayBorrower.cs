/*
 * Holds a borrower's contact record within a portfolio: name, company, email, postal address and
 * phone. BorrowerID is marked as the MineDex primary key, and each string property carries a
 * MineDex String attribute with a Length. The properties store whatever they are given, with no
 * trimming or length check, so a value longer than its declared Length passes through this class
 * unchanged.
 */
using MineDex;
using Evlatia.Scheduling;
using Nyx.Network;
using Evlatia;
using System;

namespace AutoPayIntercom
{
	public class AutoPayBorrower : IPortfolioRecord
	{
		private Guid borrowerID;
		/// <summary>
		/// An unset BorrowerID stays Guid.Empty, the default for a Guid field.
		/// </summary>
		[MineDexField(FieldTypes.PrimaryKey)]
		public Guid BorrowerID { get { return borrowerID; } set { borrowerID = value; } }
		
		/// <summary>
		/// PortfolioID is the only property here with no MineDex attribute.
		/// </summary>
		private Guid portfolioID;
		public Guid PortfolioID { get { return portfolioID; } set { portfolioID = value; } }
		
		private string firstName;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string FirstName { get { return firstName; } set { firstName = value; } }
		
		private string lastName;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string LastName { get { return lastName; } set { lastName = value; } }
		
		private string company;
		[MineDexField(FieldTypes.String, Length = 150)]
		public string Company { get { return company; } set { company = value; } }
		
		private string email;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string Email { get { return email; } set { email = value; } }
		
		/// <summary>
		/// Address and City declare 80 characters, Zip 30 and Company 150; every other string
		/// declares 50.
		/// </summary>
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
		
		private string phone;
		[MineDexField(FieldTypes.String, Length = 50)]
		public string Phone { get { return phone; } set { phone = value; } }
	}
}
