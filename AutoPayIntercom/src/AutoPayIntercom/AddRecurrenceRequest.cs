/*
 * Carries the inputs for a repeating payment on a loan: a fixed amount or the amount due, a first
 * date, a schedule type, an optional cap and a funds source. The properties are plain
 * pass-throughs with no checks.
 */
using MineDex;
using Evlatia.Scheduling;
using Nyx.Network;
using Evlatia;
using System;

namespace AutoPayIntercom
{
	public class AddRecurrenceRequest
	{
		private Guid loanID;
		public Guid LoanID { get { return loanID; } set { loanID = value; } }
		
		private double amount;
		public double Amount { get { return amount; } set { amount = value; } }
		
		private DateTime firstInstance;
		public DateTime FirstInstance { get { return firstInstance; } set { firstInstance = value; } }
		
		private ScheduleTypes scheduleType;
		[MineDexField(FieldTypes.Integer)]
		public ScheduleTypes ScheduleType { get { return scheduleType; } set { scheduleType = value; } }
		
		/// <summary>
		/// Nothing here ties PayAmountDue to Amount, or IsCapped to PaymentCap. Both halves of each
		/// pair are stored as given, and PaymentCap keeps its value even while IsCapped is false.
		/// </summary>
		private bool payAmountDue;
		public bool PayAmountDue { get { return payAmountDue; } set { payAmountDue = value; } }
		
		private double paymentCap;
		public double PaymentCap { get { return paymentCap; } set { paymentCap = value; } }
		
		private bool isCapped;
		public bool IsCapped { get { return isCapped; } set { isCapped = value; } }
		
		private Guid fundsSourceID;
		public Guid FundsSourceID { get { return fundsSourceID; } set { fundsSourceID = value; } }
		
		private PaymentAccountType paymentAccountType;
		[MineDexField(FieldTypes.Integer)]
		public PaymentAccountType PaymentAccountType { get { return paymentAccountType; } set { paymentAccountType = value; } }
	}
}
