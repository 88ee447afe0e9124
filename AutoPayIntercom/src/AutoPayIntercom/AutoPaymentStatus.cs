/*
 * Status codes with display texts; values are explicit and out of declaration order, leaving 1, 3,
 * 4 and 5 unnamed.
 */
using Evlatia.ValueConverters;
using System.ComponentModel;

namespace AutoPayIntercom
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum AutoPaymentStatus : byte
	{
		[Description("Not Submitted")]
		NotSubmitted = 0,
		[Description("Pending")]
		Pending = 2,
		[Description("Processing")]
		Processing = 10,
		/// <summary>
		/// Member name and display text differ here: Success shows as Payment Received.
		/// </summary>
		[Description("Payment Received")]
		Success = 11,
		[Description("Payment Rejected")]
		Failed = 12,
		[Description("Payment Disputed")]
		Disputed = 6,
		[Description("Disputed as Incorrect")]
		Incorrect = 9,
		[Description("Requesting Cancel")]
		RequestCancel = 7,
		[Description("Cancelled")]
		Cancelled = 8,
		[Description("System Error")]
		Error = 13
	}
}
