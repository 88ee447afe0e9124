namespace AutoPayIntercom
{
	/// <summary>
	/// A change of a payment's status, as the service reports it: the notice of the payment with
	/// the status it now has.
	/// </summary>
	public class PaymentStatusUpdate : PaymentStatusNotice
	{
		private AutoPaymentStatus status;
		public AutoPaymentStatus Status { get { return status; } set { status = value; } }
	}
}
