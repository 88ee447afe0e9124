/*
 * Command byte codes numbered upward from 70 in declaration order, so AcknowledgePayment is 94;
 * inserting a member mid-list renumbers every member after it.
 */
namespace AutoPayIntercom
{
	public enum AutoPayCommand : byte
	{
		EnrollPortfolio = 70,
		CheckEnabled,
		IdentifyClient,
		AddPayment,
		Borrower,
		Lender,
		Loan,
		GetUpdates,
		DeletePayment,
		ReSendInvitation,
		CheckBorrowerStatus,
		GetLoanDigest,
		AddNewPayment,
		AddRecurrence,
		CancelRecurrence,
		GetBorrowerPaymentMethods,
		SendBankAccount,
		UpdateToken,
		Keepalive,
		Unenroll,
		CancelPrecalculatedRecurrence,
		MakePayment,
		RemoveLoan,
		RemovePaymentMethod,
		AcknowledgePayment,
		/// <summary>
		/// These aliases reuse existing values, e.g. Identify and IdentifyClient are both 72.
		/// </summary>
		Identify = IdentifyClient,
		Status = GetUpdates,
		GetPortfolioStatus = GetLoanDigest,
		GetPaymentMethods = GetBorrowerPaymentMethods
	}
}
