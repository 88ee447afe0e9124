/*
 * Charges escrow alongside each regular payment billed on the loan, up to the loan's close date.
 * Initialize caches the escrow settings, the close date and the loan ID, and subscribes to the
 * ledger's transaction-recorded event only when there is at least one setting; Unload unsubscribes
 * under the same condition. Each LoanPaymentSetting posting advances a forward-only index through
 * the settings and, if the payment date falls inside that setting's range, posts its amount to
 * both AmountDue and EscrowDue. On the close date, PerformTansaction clears any remaining
 * EscrowDue balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Calculator;
namespace MoneylenderEntities3
{
	public class PaymentEscrowDueModule : ILoanModule, IEscrowDueModule
	{
		/// <summary>
		/// Kept between events and only ever increased, so the walk relies on the settings being in
		/// StartDate order.
		/// </summary>
		private int settingIndex;
		private List<LoanEscrowSetting> escrowSettings;
		private DateTime closeDate;
		private Guid loanId;
		public DateTime NextDate => DateTime.MaxValue;
		public void PreInitialize(LoanCalculatorContext ledger, IPortfolioAccess portfolio, Loan loan)
		{
		}
		/// <summary>
		/// Takes the loan's escrow charges and its closing date, and charges escrow with each regular
		/// payment billed.
		/// </summary>
		public void Initialize(LoanCalculatorContext ledger, IPortfolioAccess portfolio, Loan loan)
		{
			escrowSettings = ledger.Data.EscrowCharges;
			// An open loan gets DateTime.MaxValue, so the cut-off below never triggers and
			// PerformTansaction never matches a close date.
			closeDate = loan.Closed != LoanClosedStatuses.Open ? loan.ClosedDate : DateTime.MaxValue;
			loanId = loan.LoanID;
			if (escrowSettings.Count > 0)
			{
				ledger.TransactionRecorded += OnTransactionPosted;
			}
		}
		private void OnTransactionPosted(LoanCalculatorContext ledger, AccountType accountType, double amount, DateTime date, RecordID recordType, Guid recordId)
		{
			if (recordType != RecordID.LoanPaymentSetting)
			{
				return;
			}
			if (date >= closeDate)
			{
				return;
			}
			// Stops on the last setting whose StartDate is on or before the payment date; e.g.
			// with settings starting Jan 1, Mar 1 and Jun 1, an Apr 15 payment moves the index
			// from 0 to 1 and stops because Jun 1 is later.
			for (; settingIndex < escrowSettings.Count - 1 && escrowSettings[settingIndex + 1].StartDate <= date; settingIndex++)
			{
			}
			if (settingIndex != escrowSettings.Count)
			{
				LoanEscrowSetting loanEscrowSetting = escrowSettings[settingIndex];
				// Both bounds are inclusive; a date before the first setting starts or after the
				// chosen setting ends posts nothing.
				if (!(loanEscrowSetting.StartDate > date) && !(loanEscrowSetting.EndDate < date))
				{
					ledger.PostToAccount(AccountType.AmountDue, loanEscrowSetting.Amount, date, loanEscrowSetting.LoanEscrowID, RecordID.LoanEscrowSetting, "Escrow");
					ledger.PostToAccount(AccountType.EscrowDue, loanEscrowSetting.Amount, date, loanEscrowSetting.LoanEscrowID, RecordID.LoanEscrowSetting, "Escrow Due");
				}
			}
		}
		public void PerformTansaction(LoanCalculatorContext ledger, DateTime date)
		{
			if (date == closeDate && ledger.EscrowDueAccount.Balance != 0.0)
			{
				// Posting the negated balance brings EscrowDue to zero, e.g. a balance of 250
				// posts -250.
				ledger.PostToAccount(AccountType.EscrowDue, 0.0 - ledger.EscrowDueAccount.Balance, date, loanId, RecordID.Loan, "Loan Closed");
			}
		}
		public void Unload(LoanCalculatorContext ledger, IPortfolioAccess portfolio)
		{
			if (escrowSettings.Count > 0)
			{
				ledger.TransactionRecorded -= OnTransactionPosted;
			}
		}
		public double CurrentEscrowCharge(DateTime date)
		{
			// When ranges overlap, the last matching setting in list order wins; no match gives 0.
			return escrowSettings.LastOrDefault((LoanEscrowSetting setting) => setting.StartDate <= date && setting.EndDate >= date)?.Amount ?? 0.0;
		}
		public void QuotePayoff(LoanCalculatorContext ledger, DateTime fromDate, DateTime toDate, QuotedPayoff quote)
		{
		}
		public void setStartingDate(LoanCalculatorContext ledger, DateTime startDate, DateTime firstDueDate)
		{
		}
	}
}
