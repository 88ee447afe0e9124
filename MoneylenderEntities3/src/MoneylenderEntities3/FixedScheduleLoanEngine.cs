using System;
using System.Collections.Generic;
using MoneylenderEntities3.Calculator;
namespace MoneylenderEntities3
{
	public class FixedScheduleLoanEngine : ILoanEngine
	{
		private List<ILoanModule> modules;
		private RepaymentScheduleModule repaymentModule;
		private PaymentEscrowDueModule escrowModule;
		public List<DateTime> DueDates => repaymentModule.PaymentDueDates;
		public bool HasDueDates => true;
		public List<ILoanModule> Modules => modules;
		public RepaymentScheduleModule rpMod => repaymentModule;
		/// <summary>
		/// alternateMode changes only the first module in the chain. Every other module and its
		/// position match the engine that takes no flag.
		/// </summary>
		public FixedScheduleLoanEngine(bool alternateMode)
		{
			modules = new List<ILoanModule>();
			// The repayment module is the ProgressivePaymentModule type, held under the base type so
			// DueDates and rpMod work unchanged.
			repaymentModule = new ProgressivePaymentModule();
			escrowModule = new PaymentEscrowDueModule();
			modules.Add((!alternateMode) ? new AverageDailyBalanceModule() : ((ILoanModule)new DailyInterestAccrualModule()));
			modules.Add(new LoanPrincipalModule());
			modules.Add(new LateFeeModule());
			modules.Add(new ScheduledFeeModule());
			modules.Add(new ExtensionChargeModule(1));
			modules.Add(new ExtensionChargeModule(2));
			modules.Add(new ExtensionChargeModule(3));
			modules.Add(escrowModule);
			modules.Add(new EscrowPaymentModule());
			modules.Add(new AdjustmentPostingModule());
			modules.Add(repaymentModule);
			modules.Add(new InterestCapitalizationModule());
			modules.Add(new PaymentPostingModule(true));
			modules.Add(new SpecialCircumstanceModule());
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
