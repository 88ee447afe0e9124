using System;
using System.Collections.Generic;
using MoneylenderEntities3.Calculator;
namespace MoneylenderEntities3
{
	/// <summary>
	/// Modules run in list order, and escrow comes before the repayment module, so reordering
	/// changes what each step sees on a date.
	/// </summary>
	public class FRTBSRNRLFWBCGKNBSFR : ILoanEngine
	{
		private List<ILoanModule> modules;
		private XZFDRMHVSTMDRXGJQWBW repaymentModule;
		private DPZFMKGZZGZLQMSPJFRJ escrowModule;
		/// <summary>
		/// Due dates are read straight from the repayment module, so they reflect whatever that
		/// module currently holds.
		/// </summary>
		public List<DateTime> DueDates => repaymentModule.NCHFJSSFJZMXRBPSJKFF;
		public bool HasDueDates => true;
		public List<ILoanModule> Modules => modules;
		public XZFDRMHVSTMDRXGJQWBW rpMod => repaymentModule;
		public FRTBSRNRLFWBCGKNBSFR()
		{
			modules = new List<ILoanModule>();
			repaymentModule = new XZFDRMHVSTMDRXGJQWBW();
			escrowModule = new DPZFMKGZZGZLQMSPJFRJ();
			modules.Add(new BCBKSMTQKWMKCFJMDHCR());
			modules.Add(new HTHHQHNGPWZVWGHBZCPX());
			modules.Add(new ZJFRJTZZRHLHKBXTFBLG());
			modules.Add(new PCKBCVSJTWLKDQXZRLPP());
			modules.Add(new TPSZRHHNKBTHRKNKHRLW(1));
			modules.Add(new TPSZRHHNKBTHRKNKHRLW(2));
			modules.Add(new TPSZRHHNKBTHRKNKHRLW(3));
			modules.Add(escrowModule);
			modules.Add(new SJFDBVKFNMLGMPWMTSCJ());
			modules.Add(new KPMBMRMSVBBJVSMPJRJH());
			modules.Add(repaymentModule);
			modules.Add(new HXHFRTWXMCMCRNJGRTLT());
			modules.Add(new KSTZFVDBFKRCGGBRGXLD(true));
			modules.Add(new DFTNVBCVWZNCFDQTHHFD());
		}
		/// <summary>
		/// Returns 0 when no escrow module is set, otherwise the escrow amount in effect on the
		/// date.
		/// </summary>
		public double GetEscrowCharge(DateTime date)
		{
			if (escrowModule != null)
			{
				return escrowModule.CurrentEscrowCharge(date);
			}
			return 0.0;
		}
	}
}
