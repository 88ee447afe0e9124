using System;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Tools
{
	public partial class DeletePaymentsBetweenDatesVM
	{
		/// <summary>
		/// Deletes every payment in the portfolio dated from Start through End, once the user
		/// confirms, and recalculates each loan that lost payments from Start on.
		/// </summary>
		private void DeletePayments()
		{
			if (DataContext == null)
				return;
			DateTime first = Start, last = End;
			Payment[] payments = DataContext.Matches<Payment>(p => p.PaymentDate >= first && p.PaymentDate <= last);
			if (!Common.QueryUser("Delete the " + payments.Length + " payment" + (payments.Length == 1 ? "" : "s") + " dated from " + first.ToShortDateString() + " through " + last.ToShortDateString() + "?  This cannot be undone.", "Confirm Delete"))
				return;
			foreach (Payment payment in payments)
				DataContext.Delete(payment);
			foreach (Guid loanID in payments.Select(p => p.LoanID).Distinct())
				DataContext.calculateLoan(loanID, first);
			Common.ShowMessage(payments.Length + " payment" + (payments.Length == 1 ? " was" : "s were") + " deleted.");
		}
	}
}
