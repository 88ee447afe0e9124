/*
 * Mechanism codes with display texts; 2 is skipped, so AuthorizeNetACH is 3 and the next three
 * follow as 4, 5 and 6.
 */
using Evlatia.ValueConverters;
using System.ComponentModel;

namespace AutoPayIntercom
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum PaymentMechanism : byte
	{
		[Description("Actum Processing")]
		ActumProcessing = 1,
		[Description("Authorize.Net eCheck")]
		AuthorizeNetACH = 3,
		[Description("Authorize.Net Cards")]
		AuthorizeNetCC,
		[Description("Whitman Tech ACH")]
		WhitmanTechAch,
		[Description("PayPal")]
		PayPal
	}
}
