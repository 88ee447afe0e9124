/*
 * Posts escrow as an amount due on a loan, driven by payments and the payment setter's events.
 * When escrow settings exist, Initialize hooks Charge to PaymentStarting and ReleaseEscrow to
 * LoanPaid, and both post through ApplyCharge. _dPendingCharge links the two: escrow charged early
 * on a regular payment is subtracted when the matching LoanPaid release arrives, so the amount is
 * not posted twice. On the closing date, any remaining escrow due is reversed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
	public class EscrowDueModule : ILoanModule, IEscrowDueModule
	{
		/// <summary>
		/// Index into _listSettings of the setting used by the last release; it only moves forward,
		/// so releases are matched in date order.
		/// </summary>
		int _nSetting;
		List<LoanEscrowSetting> _listSettings;

		DateTime _dtInitial;
		Guid _loanID;

		/// <summary>
		/// Escrow already charged by Charge and not yet offset by a release, or seeded by
		/// setStartingDate.
		/// </summary>
		double _dPendingCharge;

		public DateTime NextDate
		{
			get
			{
				// MaxValue means this module never asks for a date of its own.
				return DateTime.MaxValue;
			}
		}

		public void PreInitialize(ILoanPaymentSetter lps, IPortfolioAccess access, Loan l)
		{
		}

		/// <summary>
		/// Takes the loan's escrow charges and its closing date; escrow is charged with a regular
		/// payment received before its due date, or else when the due date is billed.
		/// </summary>
		public void Initialize(ILoanPaymentSetter lps, IPortfolioAccess access, Loan l)
		{
			_listSettings = lps.Data.EscrowCharges;
			// An open loan gets MaxValue, so no release is ever cut off by a closing date.
			_dtInitial = l.Closed != LoanClosedStatuses.Open ? l.ClosedDate : DateTime.MaxValue;
			_loanID = l.LoanID;
			if (_listSettings.Count > 0)
			{
				lps.LoanPaid += new ILoanPaymentSetter.LoanReleasedEvent(ReleaseEscrow);
				lps.PaymentStarting += Charge;
			}
		}

		void Charge(ILoanPaymentSetter lps, double dAmount, DateTime tsCharge, PaymentTypes ptType, Payment pmt)
		{
			if (lps.EscrowDue.Balance > 0 || ptType != PaymentTypes.Regular || _listSettings.Count < 1 || _dPendingCharge > 0)
				return;
			
			LoanEscrowSetting s = _listSettings.LastOrDefault(r => r.StartDate <= tsCharge && r.EndDate >= tsCharge);

			if (s == null)
				return;

			// Charges early only when the payment exceeds the escrow balance plus this amount; for
			// example, a balance of 100, an amount of 50 and a payment of 120 posts nothing.
			if (lps.EscrowBalance.Balance + s.Amount >= dAmount)
				return;

			_dPendingCharge += s.Amount;

			ApplyCharge(lps, s.Amount, tsCharge, s.LoanEscrowID);
		}

		void ApplyCharge(ILoanPaymentSetter lps, double dToPay, DateTime tsCharge, Guid sourceID)
		{
			lps.Post(AccountType.AmountDue, dToPay, tsCharge, sourceID, RecordID.LoanEscrowSetting, "Escrow");
			lps.Post(AccountType.EscrowDue, dToPay, tsCharge, sourceID, RecordID.LoanEscrowSetting, "Escrow Due");
		}

		void ReleaseEscrow(ILoanPaymentSetter lps, AccountType at, double fda, DateTime ts, RecordID ridLoan, Guid sourceID)
		{
			if (ridLoan != RecordID.LoanPaymentSetting)
				return;

			if (ts >= _dtInitial)
				return;

			// Advances to the latest setting that starts on or before ts.
			while (_nSetting < _listSettings.Count - 1 && _listSettings[_nSetting + 1].StartDate <= ts)
				_nSetting++;

			if (_nSetting == _listSettings.Count)
				return;

			LoanEscrowSetting s = _listSettings[_nSetting];

			if (s.StartDate > ts || s.EndDate < ts)
				return;

			// Example: with 50 pending and an amount of 50, the charge is 0 and pending drops to
			// 0; with 0 pending, the full 50 is charged.
			double dToCharge = Math.Max(0, s.Amount - _dPendingCharge);

			_dPendingCharge -= s.Amount;

			if (_dPendingCharge < 0)
				_dPendingCharge = 0;

			if (dToCharge > 0)
				ApplyCharge(lps, dToCharge, ts, s.LoanEscrowID);
		}

		public void PerformTansaction(ILoanPaymentSetter lps, DateTime ts)
		{
			// Reverses any escrow still due when the loan closes.
			if (ts == _dtInitial && lps.EscrowDue.Balance != 0)
				lps.Post(AccountType.EscrowDue, -lps.EscrowDue.Balance, ts, _loanID, RecordID.Loan, "Loan Closed");
		}

		public void Unload(ILoanPaymentSetter lps, IPortfolioAccess access)
		{
			if (_listSettings.Count > 0)
				lps.LoanPaid -= new ILoanPaymentSetter.LoanReleasedEvent(ReleaseEscrow);
		}

		//////////////////////// IEscrowDueModule
		public double CurrentEscrowCharge(DateTime today)
		{
			var dToCharge = 0D;

			// The last matching setting wins when date ranges overlap; 0 is returned if none
			// covers today.
			LoanEscrowSetting s = _listSettings.LastOrDefault(r => r.StartDate <= today && r.EndDate >= today);
			if (s != null)
				dToCharge = s.Amount;

			return dToCharge;
		}

		public void QuotePayoff(ILoanPaymentSetter lps, DateTime tsPayoff, DateTime dtLastPaid, ICharges oCharges)
		{
		}

		public void setStartingDate(ILoanPaymentSetter lps, DateTime tsPayoff, DateTime dtLastPayment)
		{
			DateTime dtPayoff = tsPayoff;

			if (lps.LoanDue.HasDueDates && lps.LoanDue.DueDates.Any(r => r < dtPayoff))
			{
				DateTime dueDate = lps.LoanDue.DueDates.Last(r => r < dtPayoff);

				// Positive transactions after the last due date before payoff count as escrow
				// already pending.
				_dPendingCharge = lps.Transactions.Where(r => r.TransactionDate > dueDate && r.Amount > 0).Sum(g => g.Amount);
			}
		}
	}
}
