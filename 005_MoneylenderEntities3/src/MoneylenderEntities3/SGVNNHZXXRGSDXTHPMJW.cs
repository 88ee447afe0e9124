using System;
using System.Collections.Generic;
using MoneylenderEntities3.Calculator;
namespace MoneylenderEntities3
{
	public class SGVNNHZXXRGSDXTHPMJW : ILoanEngine
	{
		private List<ILoanModule> modules;
		private XZFDRMHVSTMDRXGJQWBW repaymentModule;
		private DPZFMKGZZGZLQMSPJFRJ escrowModule;
		public List<DateTime> DueDates => repaymentModule.NCHFJSSFJZMXRBPSJKFF;
		public bool HasDueDates => true;
		public List<ILoanModule> Modules => modules;
		public XZFDRMHVSTMDRXGJQWBW rpMod => repaymentModule;
		/// <summary>
		/// alternateMode changes only the first module in the chain. Every other module and its
		/// position match the engine that takes no flag.
		/// </summary>
		public SGVNNHZXXRGSDXTHPMJW(bool alternateMode)
		{
			modules = new List<ILoanModule>();
			// The repayment module is the VPVHVQHXPDNQKLJTVBRK type, held under the base type so
			// DueDates and rpMod work unchanged.
			repaymentModule = new VPVHVQHXPDNQKLJTVBRK();
			escrowModule = new DPZFMKGZZGZLQMSPJFRJ();
			modules.Add((!alternateMode) ? new KZRJKNTWJZMRZXBBLDXZ() : ((ILoanModule)new LZQFXCDXSGZCFQLFWNDD()));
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
