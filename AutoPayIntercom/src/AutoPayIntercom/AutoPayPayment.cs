/*
 * Holds one payment's amount, date and AutoPaymentStatus together with an AutoPayID. Unlike the
 * request and record classes, none of its properties carry a MineDex attribute.
 */
using MineDex;
using Evlatia.Scheduling;
using Nyx.Network;
using Evlatia;
using System;

namespace AutoPayIntercom
{
	public class AutoPayPayment
	{
		private Guid autoPayID;
		public Guid AutoPayID { get { return autoPayID; } set { autoPayID = value; } }
		
		private double amount;
		public double Amount { get { return amount; } set { amount = value; } }
		
		private DateTime date;
		public DateTime Date { get { return date; } set { date = value; } }
		
		/// <summary>
		/// Status starts at the enum's zero value until it is set.
		/// </summary>
		private AutoPaymentStatus status;
		public AutoPaymentStatus Status { get { return status; } set { status = value; } }
	}
}
