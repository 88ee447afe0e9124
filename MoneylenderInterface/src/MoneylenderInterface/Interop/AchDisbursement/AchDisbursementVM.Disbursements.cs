using System;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Interop.AchDisbursement
{
	public partial class AchDisbursementVM
	{
		/// <summary>
		/// The principal still to be disbursed (neither a down payment nor the payoff of a refinanced
		/// loan) paid out between RangeStart and RangeEnd on loans with a primary borrower and a
		/// servicing lender, oldest first.
		/// </summary>
		private void RefreshDisbursements()
		{
			if ( data == null )
				return;
			DisbursementList = data.Read<LoanPrincipalSetting>()
				.Where(p => p.ShouldDisburse && p.DatePaid.Date >= RangeStart.Date && p.DatePaid.Date <= RangeEnd.Date)
				.Where(p => !ExcludedPrincipalDescriptions.Contains((p.Description ?? "").Trim().ToLowerInvariant()))
				.Select(p => new { Principal = p, Bundle = new LoanBundle(data, p.LoanID) })
				.Where(p => p.Bundle.Loan != null && p.Bundle.Borrower != null && p.Bundle.Lender != null)
				.Select(p => new DisbursementItem(p.Bundle, p.Principal, SubtractPointsOnPrincipalDisbursements))
				.OrderBy(d => d.Date)
				.ToList();
		}
	}
}
