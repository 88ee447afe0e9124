using System;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Escrow
{
	public partial class EscrowChargeCalculatorVM
	{
		/// <summary>
		/// Works out the four charge proposals for the year that starts on the target date: the
		/// disbursements due in that year are collected by the payments due in it, and the projected
		/// balance at each month's end (FindLowestBalance) decides the rest. The recommended charge keeps
		/// that balance from going below zero, the well-funded one keeps it at or above the permitted
		/// minimum (two months of expenses, one sixth of the year's disbursements), the deposit option
		/// keeps the plain charge and asks the shortfall below that minimum as a deposit now, and the
		/// prorated one spreads that shortfall over all the year's payments. With no payment or no
		/// disbursement in the year nothing is proposed and the four analyses stay empty.
		/// </summary>
		private void CalculateChargeProposals()
		{
			// The parameterless constructor has no loan, and the target date is set before the
			// schedule can be read; both leave the proposals as they are.
			if (loanFile == null || loan == null)
				return;

			DateTime end = TargetRecalcDate.AddYears(1);
			var data = new MoneylenderEntities3.LoanData(loanFile, loan);
			var escrow = data.GetTransactions(AccountType.Escrow).LastOrDefault(t => t.TransactionDate < TargetRecalcDate);
			OpeningBalance = escrow == null ? 0d : escrow.AccountBalance;

			disbursements = data.EscrowDisbursements.Where(d => d.Date >= TargetRecalcDate && d.Date < end).ToArray();
			TotalDisbursals = Common.RoundCurrency(disbursements.Sum(d => d.Amount));
			PermittedMinimum = Common.RoundCurrency(TotalDisbursals / 6d);
			int dues = DueDates.Count(d => d >= TargetRecalcDate && d < end);

			normalEscrow = safetyEscrow = depositEscrow = proratedEscrow = null;
			if (dues < 1 || disbursements.Length < 1)
			{
				RecommendedCharge = WellFundedCharge = DepositCharge = ProratedCharge = RecommendedDeposit = 0d;
				IsDepositRecommended = false;
				return;
			}

			double charge = CentsUp(TotalDisbursals / dues);
			FindLowestBalance(OpeningBalance, charge, disbursements, out double lowest, out int month);
			double shortfall = Math.Max(0d, Common.RoundCurrency(PermittedMinimum - lowest));

			RecommendedCharge = ChargeKeeping(0d, charge);
			WellFundedCharge = ChargeKeeping(PermittedMinimum, charge);
			DepositCharge = charge;
			RecommendedDeposit = shortfall;
			IsDepositRecommended = shortfall > 0d;
			ProratedCharge = CentsUp(charge + shortfall / dues);

			normalEscrow = Analysis(RecommendedCharge, 0d, shortfall, dues);
			safetyEscrow = Analysis(WellFundedCharge, 0d, shortfall, dues);
			depositEscrow = Analysis(DepositCharge, RecommendedDeposit, shortfall, dues);
			proratedEscrow = Analysis(ProratedCharge, 0d, shortfall, dues);
		}

		/// <summary>
		/// Raises the charge until no month's end in the year projects a balance below the floor. The
		/// shortfall at the lowest month is spread over the payments due before that month's end, so a
		/// low point before the first payment cannot be helped by the charge and is left as it is.
		/// </summary>
		private double ChargeKeeping(double floor, double charge)
		{
			for (int pass = 0; pass < 24; pass++)
			{
				FindLowestBalance(OpeningBalance, CentsUp(charge), disbursements, out double lowest, out int dues);
				if (lowest >= floor || dues < 1)
					break;
				charge += (floor - lowest) / dues;
			}
			return CentsUp(charge);
		}

		/// <summary>
		/// A charge is never rounded down, so the balance it projects stays at or above its floor.
		/// </summary>
		private static double CentsUp(double amount)
		{
			return Math.Ceiling(Math.Round(amount * 100d, 6)) / 100d;
		}

		private EscrowAnalysisResult Analysis(double charge, double deposit, double shortfall, int dues)
		{
			return new EscrowAnalysisResult
			{
				StartDate = TargetRecalcDate,
				EndDate = TargetRecalcDate.AddYears(1),
				EscrowCharge = charge,
				DepositRequired = deposit,
				OpeningEscrowBalance = OpeningBalance,
				EstimatedDisbursals = TotalDisbursals,
				TargetMinimum = PermittedMinimum,
				ForecastedShortfall = shortfall,
				ProratedShortfall = CentsUp(shortfall / dues),
				NewRegularPayment = Common.RoundCurrency(recalcBalance + charge),
			};
		}
	}
}
