/*
 * Pairs a payment method's ID with its PaymentAccountType and a display name.
 */
using MineDex;
using Evlatia.Scheduling;
using Nyx.Network;
using Evlatia;
using System;

namespace AutoPayIntercom
{
	public class AutoPayPaymentMethod
	{
		private Guid methodID;
		public Guid MethodID { get { return methodID; } set { methodID = value; } }
		
		/// <summary>
		/// AccountType carries the same Integer MineDex attribute as PaymentAccountType in the
		/// request classes.
		/// </summary>
		private PaymentAccountType accountType;
		[MineDexField(FieldTypes.Integer)]
		public PaymentAccountType AccountType { get { return accountType; } set { accountType = value; } }
		
		private string displayName;
		public string DisplayName { get { return displayName; } set { displayName = value; } }
	}
}
