using MineDex;
using System;

namespace AutoPayIntercom
{
	/// <summary>
	/// Loan record per portfolio: the borrower who pays it and the lender who is paid. Payments and
	/// recurrences name the loan by LoanID.
	/// </summary>
	public class AutoPayLoan : IPortfolioRecord
	{
		private Guid loanID;
		[MineDexField(FieldTypes.PrimaryKey)]
		public Guid LoanID { get { return loanID; } set { loanID = value; } }
		
		private Guid portfolioID;
		public Guid PortfolioID { get { return portfolioID; } set { portfolioID = value; } }
		
		private Guid borrowerID;
		public Guid BorrowerID { get { return borrowerID; } set { borrowerID = value; } }
		
		private Guid lenderID;
		public Guid LenderID { get { return lenderID; } set { lenderID = value; } }
	}
}
