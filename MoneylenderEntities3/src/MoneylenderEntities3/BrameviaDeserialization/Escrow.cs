/*
 * Posts a loan's escrow disbursements to its escrow account as the loan calculator steps through
 * dates, and reports any negative escrow balance in payoff quotes. setStartingDate moves a cursor
 * to the first disbursement on or after the start date. Each PerformTansaction call then moves it
 * past the disbursements due by that date. NextDate becomes the next pending date, or
 * DateTime.MaxValue once none remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.BrameviaDeserialization
{
	public class Escrow : ILoanModule
	{
		/// <summary>
		/// Cursor to the next unprocessed disbursement; the loops stop at the first one past the
		/// cutoff, so the list is treated as sorted by Date.
		/// </summary>
		int index;
		List<EscrowDisbursement> escrows;
		DateTime _nextDate;
		IPortfolioAccess access;

        #region ILoanModule Members

		public DateTime NextDate
		{
			get { return _nextDate; }
		}

		public void PreInitialize(LoanCalculator loan, IPortfolioAccess access, MoneylenderEntities3.Records.Loan unused)
		{
			this.access = access;
		}

		/// <summary>
		/// Takes the loan's escrow disbursements.
		/// </summary>
		public void Initialize(LoanCalculator l, IPortfolioAccess access, MoneylenderEntities3.Records.Loan loan)
		{
			escrows = l.Data.EscrowDisbursements;
		}

		public void PerformTansaction(LoanCalculator l, DateTime transactDate)
		{
			while (index < escrows.Count && transactDate >= escrows[index].Date)
			{
				EscrowDisbursement escrow = escrows[index];
				// Only paid disbursements post, but unpaid ones still move the cursor.
				if (escrow.State == EscrowDisbursementStates.Paid)
				{
					// Negated, so a 100 disbursement lowers the escrow balance by 100.
					l.RecordFinancialEvent(AccountType.Escrow, -escrow.Amount, escrow.Date, escrow.EscrowDisbrsementID, RecordID.EscrowDisbursement, escrow.Description);
				}
				index++;
			}
			if (index == escrows.Count)
			{
				_nextDate = DateTime.MaxValue;
			}
			else
			{
				_nextDate = escrows[index].Date;
			}
		}

		public void QuotePayoff(LoanCalculator l, DateTime pretendDate, DateTime pretendSince, PayoffQuote answer)
		{
			// A last balance of -250 on or before pretendDate gives NegativeEscrowBalance 250.
			LoanTransaction q = l.AccountTransactions(AccountType.Escrow).LastOrDefault(t => t.TransactionDate <= pretendDate);
			if (q == null || q.AccountBalance >= 0)
			{
				answer.NegativeEscrowBalance = 0;
				answer.NegativeEscrowDescription = "Not Applicable";
			}
			else
			{
				answer.NegativeEscrowBalance = q.AccountBalance * -1;
				answer.NegativeEscrowDescription = this.access.PortfolioSettings.FormatCurrency(answer.NegativeEscrowBalance);
			}
		}

		public void Unload(LoanCalculator loan, IPortfolioAccess access)
		{
		}

		#endregion

		public void setStartingDate(LoanCalculator _unused, DateTime transactFrom, DateTime since)
		{
			index = 0;
			// Disbursements dated exactly transactFrom remain pending.
			while (index < escrows.Count && escrows[index].Date < transactFrom)
			{
				index++;
			}
			if (index < escrows.Count)
			{
				_nextDate = escrows[index].Date;
			}
			else
			{
				_nextDate = DateTime.MaxValue;
			}
		}
	}
}
