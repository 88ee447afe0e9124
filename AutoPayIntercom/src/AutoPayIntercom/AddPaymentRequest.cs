/*
 * Carries the inputs for one payment: a loan, a funds source and its account type, an amount, a
 * date and a description. Each property reads and writes its backing field directly, so no value
 * is checked or converted here, and unset Guids stay Guid.Empty.
 */
using MineDex;
using Evlatia.Scheduling;
using Nyx.Network;
using Evlatia;
using System;

namespace AutoPayIntercom
{
	public class AddPaymentRequest
	{
		private Guid autoPaymentID;
		public Guid AutoPaymentID { get { return autoPaymentID; } set { autoPaymentID = value; } }
		
		private Guid loanID;
		public Guid LoanID { get { return loanID; } set { loanID = value; } }
		
		private Guid fundsSourceID;
		public Guid FundsSourceID { get { return fundsSourceID; } set { fundsSourceID = value; } }
		
		private PaymentAccountType paymentAccountType;
		/// <summary>
		/// Only the account-type enum carries a MineDex attribute, which marks it as an Integer
		/// field.
		/// </summary>
		[MineDexField(FieldTypes.Integer)]
		public PaymentAccountType PaymentAccountType { get { return paymentAccountType; } set { paymentAccountType = value; } }
		
		private double amount;
		public double Amount { get { return amount; } set { amount = value; } }
		
		private DateTime date;
		public DateTime Date { get { return date; } set { date = value; } }
		
		private string description;
		public string Description { get { return description; } set { description = value; } }
	}
}
