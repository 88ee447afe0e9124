using System;
using System.Collections.Generic;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
namespace MoneylenderEntities3
{
	public class CHQCLPMPXSSRLGLTQVZG : ILoanEngine
	{
		private List<ILoanModule> modules;
		private XZFDRMHVSTMDRXGJQWBW repaymentModule;
		private IEscrowDueModule escrowModule;
		public List<ILoanModule> Modules => modules;
		public bool HasDueDates => true;
		public List<DateTime> DueDates => repaymentModule.NCHFJSSFJZMXRBPSJKFF;
		public XZFDRMHVSTMDRXGJQWBW rpMod => repaymentModule;
		/// <summary>
		/// alternateMode swaps both the first module and the escrow module type. repaymentFirst
		/// moves the repayment module to the head of the chain.
		/// </summary>
		public CHQCLPMPXSSRLGLTQVZG(bool alternateMode, bool repaymentFirst)
		{
			modules = new List<ILoanModule>();
			repaymentModule = new XZFDRMHVSTMDRXGJQWBW();
			// Both escrow types implement IEscrowDueModule. The later cast to ILoanModule throws
			// InvalidCastException if one of them is not also a loan module.
			escrowModule = (alternateMode ? new QRWVDKQMTHXQFLDCZHLB() : ((IEscrowDueModule)new DPZFMKGZZGZLQMSPJFRJ()));
			if (!repaymentFirst)
			{
				modules.Add((!alternateMode) ? new KZRJKNTWJZMRZXBBLDXZ() : ((ILoanModule)new LZQFXCDXSGZCFQLFWNDD()));
				modules.Add(new HTHHQHNGPWZVWGHBZCPX());
				modules.Add(new ZJFRJTZZRHLHKBXTFBLG());
				modules.Add(new PCKBCVSJTWLKDQXZRLPP());
				modules.Add(new TPSZRHHNKBTHRKNKHRLW(1));
				modules.Add(new TPSZRHHNKBTHRKNKHRLW(2));
				modules.Add(new TPSZRHHNKBTHRKNKHRLW(3));
				modules.Add((ILoanModule)escrowModule);
				modules.Add(new SJFDBVKFNMLGMPWMTSCJ());
				modules.Add(new KPMBMRMSVBBJVSMPJRJH());
				modules.Add(repaymentModule);
				modules.Add(new HXHFRTWXMCMCRNJGRTLT());
				modules.Add(new WBRNMJKFVCJGTLZNHLCG(true));
				modules.Add(new DFTNVBCVWZNCFDQTHHFD());
				modules.Add(new PMKKWKZQNSTCXRCSXTJW());
				// Returning here keeps the repayment-first chain below from also being appended.
				return;
			}
			// In this order repayment runs before the first module and before escrow, so they see
			// its postings for the same date.
			modules.Add(repaymentModule);
			modules.Add(new HTHHQHNGPWZVWGHBZCPX());
			modules.Add((!alternateMode) ? new KZRJKNTWJZMRZXBBLDXZ() : ((ILoanModule)new LZQFXCDXSGZCFQLFWNDD()));
			modules.Add(new ZJFRJTZZRHLHKBXTFBLG());
			modules.Add(new PCKBCVSJTWLKDQXZRLPP());
			modules.Add(new TPSZRHHNKBTHRKNKHRLW(1));
			modules.Add(new TPSZRHHNKBTHRKNKHRLW(2));
			modules.Add(new TPSZRHHNKBTHRKNKHRLW(3));
			modules.Add((ILoanModule)escrowModule);
			modules.Add(new SJFDBVKFNMLGMPWMTSCJ());
			modules.Add(new KPMBMRMSVBBJVSMPJRJH());
			// The repayment module is not added again here. Adding it twice would make it run
			// twice per date.
			modules.Add(new HXHFRTWXMCMCRNJGRTLT());
			modules.Add(new WBRNMJKFVCJGTLZNHLCG(true));
			modules.Add(new DFTNVBCVWZNCFDQTHHFD());
			modules.Add(new PMKKWKZQNSTCXRCSXTJW());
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
