/*
 * Holds the data a payment dialog binds to: the payment, its payoff and regular amounts, and a
 * custom-values view model keyed to that payment. Only Customs raises change notification, through
 * SetProperty; the other setters just store their value.
 */
using MoneylenderInterface.Controls;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using EvlatiaBase.ObjectplexModel;
using System.Linq.Expressions;

namespace MoneylenderInterface.LoanRecords
{
	public class PaymentDialogVM : ViewModel
	{
		private IPortfolioAccess database;

		private Payment mPayment = null;

		private double mAmountDue = 0;

		private double mRegular = 0;

		private CustomValuesVM mCustoms = null;

		/// <summary>
		/// Leaves the store, payment and Customs null.
		/// </summary>
		public PaymentDialogVM()
		{
		}

		public PaymentDialogVM(Payment Payment, IPortfolioAccess Store)
		{
			this.Payment = Payment;
			database = Store;
			// Reads Payment.PaymentID, so Payment must be non-null here.
			Customs = new CustomValuesVM(Store, RecordID.Payment, Payment.PaymentID);
		}

		public Payment Payment
        {
            get { return mPayment; }
            set { mPayment = value; }
        }

		/// <summary>
		/// The total due to payoff the loan.
		/// </summary>
        [Calculated]
        public double AmountDue
		{
			get { return mAmountDue; }
			set { mAmountDue = value; }
		}

		/// <summary>
		/// The regular payment amount.
		/// </summary>
		[Calculated]
		public double RegularPayment
		{
			get { return mRegular; }
			set { mRegular = value; }
		}

        public CustomValuesVM Customs
        {
            get { return mCustoms; }
            set { SetProperty(() => Customs, ref mCustoms, value); }
        }
    }
}
