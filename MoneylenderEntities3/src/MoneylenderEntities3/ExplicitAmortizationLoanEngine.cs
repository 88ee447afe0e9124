using System;
using System.Collections.Generic;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
namespace MoneylenderEntities3
{
	public class ExplicitAmortizationLoanEngine : ILoanEngine
	{
		private List<ILoanModule> modules;
		private RepaymentScheduleModule repaymentModule;
		private IEscrowDueModule escrowModule;
		public List<ILoanModule> Modules => modules;
		public bool HasDueDates => true;
		public List<DateTime> DueDates => repaymentModule.PaymentDueDates;
		public RepaymentScheduleModule rpMod => repaymentModule;
		/// <summary>
		/// alternateMode swaps both the first module and the escrow module type. repaymentFirst
		/// moves the repayment module to the head of the chain.
		/// </summary>
		public ExplicitAmortizationLoanEngine(bool alternateMode, bool repaymentFirst)
		{
			modules = new List<ILoanModule>();
			repaymentModule = new RepaymentScheduleModule();
			// Both escrow types implement IEscrowDueModule. The later cast to ILoanModule throws
			// InvalidCastException if one of them is not also a loan module.
			escrowModule = (alternateMode ? new EscrowChargeDueModule() : ((IEscrowDueModule)new PaymentEscrowDueModule()));
			if (!repaymentFirst)
			{
				modules.Add((!alternateMode) ? new AverageDailyBalanceModule() : ((ILoanModule)new DailyInterestAccrualModule()));
				modules.Add(new LoanPrincipalModule());
				modules.Add(new LateFeeModule());
				modules.Add(new ScheduledFeeModule());
				modules.Add(new ExtensionChargeModule(1));
				modules.Add(new ExtensionChargeModule(2));
				modules.Add(new ExtensionChargeModule(3));
				modules.Add((ILoanModule)escrowModule);
				modules.Add(new EscrowPaymentModule());
				modules.Add(new AdjustmentPostingModule());
				modules.Add(repaymentModule);
				modules.Add(new InterestCapitalizationModule());
				modules.Add(new PaymentHoldingModule(true));
				modules.Add(new SpecialCircumstanceModule());
				modules.Add(new CompletePayoffModule());
				// Returning here keeps the repayment-first chain below from also being appended.
				return;
			}
			// In this order repayment runs before the first module and before escrow, so they see
			// its postings for the same date.
			modules.Add(repaymentModule);
			modules.Add(new LoanPrincipalModule());
			modules.Add((!alternateMode) ? new AverageDailyBalanceModule() : ((ILoanModule)new DailyInterestAccrualModule()));
			modules.Add(new LateFeeModule());
			modules.Add(new ScheduledFeeModule());
			modules.Add(new ExtensionChargeModule(1));
			modules.Add(new ExtensionChargeModule(2));
			modules.Add(new ExtensionChargeModule(3));
			modules.Add((ILoanModule)escrowModule);
			modules.Add(new EscrowPaymentModule());
			modules.Add(new AdjustmentPostingModule());
			// The repayment module is not added again here. Adding it twice would make it run
			// twice per date.
			modules.Add(new InterestCapitalizationModule());
			modules.Add(new PaymentHoldingModule(true));
			modules.Add(new SpecialCircumstanceModule());
			modules.Add(new CompletePayoffModule());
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
