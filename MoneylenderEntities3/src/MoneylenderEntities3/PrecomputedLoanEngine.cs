/*
 * Assembles the fixed set of ledger modules for a precomputed loan and keeps direct references to
 * the repayment-schedule and escrow-due modules. Those two references let the engine expose due
 * dates and escrow charges without searching the module list.
 */
using System;
using System.Collections.Generic;
using MoneylenderEntities3.Calculator;
namespace MoneylenderEntities3
{
	public class PrecomputedLoanEngine : ILoanEngine
	{
		private List<ILoanModule> modules;
		private RepaymentScheduleModule repaymentModule;
		private PaymentEscrowDueModule escrowModule;
		/// <summary>
		/// Reads from the same repayment module instance that is added to the module list below, so
		/// the dates reflect what that module computed.
		/// </summary>
		public List<DateTime> DueDates => repaymentModule.PaymentDueDates;
		public bool HasDueDates => true;
		public List<ILoanModule> Modules => modules;
		public RepaymentScheduleModule rpMod => repaymentModule;
		public PrecomputedLoanEngine()
		{
			modules = new List<ILoanModule>();
			repaymentModule = new RepaymentScheduleModule();
			escrowModule = new PaymentEscrowDueModule();
			modules.Add(new RuleOf78InterestModule());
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
		/// <summary>
		/// Delegates to the escrow-due module, which returns 0 when no escrow setting covers the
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
