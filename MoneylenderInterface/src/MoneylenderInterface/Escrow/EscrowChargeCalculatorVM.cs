/*
 * Works out proposed escrow charges for one loan over a twelve-month window starting at
 * TargetRecalcDate. It exposes them as bindable properties and turns a chosen proposal into a
 * stored escrow setting or a printable monthly schedule. Changing TargetRecalcDate reruns
 * UpdateRecalcBalance and then CalculateChargeProposals, so the balance is refreshed before
 * proposals are rebuilt. The loan's due dates and scheduled payment lines are loaded together,
 * once, on the first read of DueDates. A single command, DoSomething, routes string arguments from
 * the view to one of the four Set…Charge methods or to PrintSchedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using MoneylenderEntities3.Records;
using MineDex;
using Evlatia.ValueConverters;
using FontWeights = System.Windows.FontWeights;
using MoneylenderInterface.Templates;
using MoneylenderInterface.Escrow;

namespace MoneylenderInterface.Escrow
{
	public partial class EscrowChargeCalculatorVM : BindableViewModelBase
	{
		private MoneylenderEntities3.IPortfolioAccess loanFile;
		private Loan loan;
		/// <summary>
		/// Amount of the first scheduled payment line on or after TargetRecalcDate; it is 0 when no
		/// such line exists or the schedule has not been loaded yet.
		/// </summary>
		private double recalcBalance;
		/// <summary>
		/// Cache behind DueDates; it is null until the first read.
		/// </summary>
		private List<System.DateTime> ddates;
		/// <summary>
		/// Filled only as a side effect of LoadDueDates. Until DueDates has been read once,
		/// UpdateRecalcBalance sees null here and sets recalcBalance to 0.
		/// </summary>
		private List<RepaymentScheduleModule.ScheduledPaymentItem> instruments;
		private System.DateTime tDate;
		private double openingBalance;
		private double totalDisbursals;
		private double minimum;
		private double recommendedCharge;
		private double wellFilledCharge;
		private bool isDepositRecommended;
		private double recommendedDeposit;
		private double depositCharge;
		private double proratedCharge;
		private EscrowDisbursement[] disbursements;
		private EscrowCommand _doSomething;
		/// <summary>
		/// The four analysis results handed to PrintSchedule by the matching "print…" command.
		/// PrintSchedule reports that there is nothing to print when the chosen one is null.
		/// </summary>
		private EscrowAnalysisResult normalEscrow;
		private EscrowAnalysisResult safetyEscrow;
		private EscrowAnalysisResult depositEscrow;
		private EscrowAnalysisResult proratedEscrow;

		public EscrowChargeCalculatorVM() { }
		public EscrowChargeCalculatorVM(MoneylenderEntities3.IPortfolioAccess loanFile, Loan loan)
		{
			this.loanFile = loanFile;
			this.loan = loan;

			// Default to today
			if (DateTime.Today.Month > 9) {  // unless it's Oct, Nov, or Dec -- then default to 1/1 of the following year.
				this.TargetRecalcDate = new DateTime(DateTime.Today.Year + 1, 1, 1); 
			} else {
				this.TargetRecalcDate = DateTime.Today;
			}

			// Runs again after the TargetRecalcDate setter has already called both methods once,
			// so the balance is recomputed after the first proposal pass.
			this.UpdateRecalcBalance();
			this.CalculateChargeProposals();
		}


		/// <summary>
		/// Loaded once and never reset when TargetRecalcDate changes. It holds the whole schedule,
		/// and callers filter it by date themselves.
		/// </summary>
		private List<DateTime> DueDates
		{
			get {
				if (ddates == null) {
					ddates = this.LoadDueDates();
				}

				return ddates;
			}
		}


		private List<DateTime> LoadDueDates()
		{
			// One settings object supplies both the due dates and the scheduled payment lines, so
			// both come from the same schedule load.
			var settings = new RepaymentScheduleModule();
			settings.loadPaymentSettings(this.loanFile, this.loan);
			instruments = settings.GetScheduledPayments();
			return settings.DueDates;
		}


		public System.DateTime TargetRecalcDate
		{
			get { return this.tDate; }
			set {
				// The order matters: the new date is stored first, because UpdateRecalcBalance and
				// CalculateChargeProposals both read TargetRecalcDate.
				this.SetAndNotify<System.DateTime>(() => this.TargetRecalcDate, ref this.tDate, value);
				this.UpdateRecalcBalance();
				this.CalculateChargeProposals();
			}
		}


		private void UpdateRecalcBalance()
		{
			if (this.instruments == null) {
				this.recalcBalance = 0d;
				return;
			}

			// IsOnOrAfterTargetDate compares inclusively, so a line dated exactly on the target
			// date is picked.
			RepaymentScheduleModule.ScheduledPaymentItem thLine = this.instruments.FirstOrDefault(this.IsOnOrAfterTargetDate);
			// the first scheduled line on or after the target recalculation date gives the balance to work from.

			if (thLine != null) {
				this.recalcBalance = thLine.GetScheduledItemAmount();
			} else {
				this.recalcBalance = 0d;
			}
		}


		public double OpeningBalance
		{
			get { return openingBalance; }
			set { this.SetAndNotify<double>(() => this.OpeningBalance, ref this.openingBalance, value); }
		}

		public double TotalDisbursals
		{
			get { return totalDisbursals; }
			set { this.SetAndNotify<double>(() => this.TotalDisbursals, ref this.totalDisbursals, value); }
		}

		public double PermittedMinimum
		{
			get { return minimum; }
			set { this.SetAndNotify<double>(() => this.PermittedMinimum, ref this.minimum, value); }
		}

		public double RecommendedCharge
		{
			get { return recommendedCharge; }
			set { this.SetAndNotify<double>(() => this.RecommendedCharge, ref this.recommendedCharge, value); }
		}

		public double WellFundedCharge
		{
			get { return wellFilledCharge; }
			set { this.SetAndNotify<double>(() => this.WellFundedCharge, ref this.wellFilledCharge, value); }
		}


		public bool IsDepositRecommended
		{
			get { return isDepositRecommended; }
			set { this.SetAndNotify<bool>(() => this.IsDepositRecommended, ref this.isDepositRecommended, value); }
		}

		public double RecommendedDeposit
		{
			get { return recommendedDeposit; }
			set { this.SetAndNotify<double>(() => this.RecommendedDeposit, ref this.recommendedDeposit, value); }
		}

		public double DepositCharge
		{
			get { return depositCharge; }
			set { this.SetAndNotify<double>(() => this.DepositCharge, ref this.depositCharge, value); }
		}

		public double ProratedCharge
		{
			get { return proratedCharge; }
			set { this.SetAndNotify<double>(() => this.ProratedCharge, ref this.proratedCharge, value); }
		}


		/// <summary>
		/// Projects the escrow balance at the end of each of the next 12 months and keeps the
		/// lowest. Each projection is the required reserve, plus the charge times the number of due
		/// dates from TargetRecalcDate up to that month end, minus every disbursement dated before
		/// that month end. For example, with reserve 200, charge 100 and one 500 disbursement in
		/// month 3, the projections are 300, 400, then 0. That gives smallestAmount 0 and bestMonth
		/// 3. A tie keeps the earlier month. bestMonth holds the count of due dates, not the loop
		/// index.
		/// </summary>
		private void FindLowestBalance(double requiredReserve, double charge, EscrowDisbursement[] disbursements, out double smallestAmount, out int bestMonth)
		{
			// Any finite first projection is below MaxValue, so the first pass always sets both
			// outputs.
			smallestAmount = double.MaxValue;
			bestMonth = -1;

			for (int i = 0; i < 12; i++) {
				var month = TargetRecalcDate.AddMonths(i + 1);
				int dues = this.DueDates.Count(d => d >= this.TargetRecalcDate && d < month);
				double needed = requiredReserve + (dues * charge);

				// Disbursements have no lower date bound here, so ones dated before
				// TargetRecalcDate are subtracted as well.
				needed -= disbursements.Where(de => de.GetDisbursementDate() < month).Sum(de => de.GetDisbursementAmount());

				needed = Common.RoundAmountToCents(needed);
				if (needed < smallestAmount) {
					smallestAmount = needed;
					bestMonth = dues;
				}
			}

		}


		public EscrowCommand DoSomething
		{
			// Created on first access and then reused for every later binding.
			get { return _doSomething ?? (_doSomething = new EscrowCommand(this.ExecuteCommand)); }
		}


		private void ExecuteCommand(Object arg)
		{
			// The argument must be a string or null; null and unknown strings match no case and do
			// nothing.
			switch ((string)arg) {
				case "setNormal":
					this.SetNormalCharge();
					break;
				case "setSafety":
					this.SetWellFundedCharge();
					break;
				case "setDeposit":
					this.SetDepositCharge();
					break;
				case "setProrated":
					this.SetProratedCharge();
					break;

				case "printNormal":
					this.PrintSchedule(normalEscrow);
					break;
				case "printSafety":
					this.PrintSchedule(safetyEscrow);
					break;
				case "printDeposit":
					this.PrintSchedule(depositEscrow);
					break;
				case "printProrated":
					this.PrintSchedule(proratedEscrow);
					break;
			}
		}



		private void SetNormalCharge()
		{
			MoneylenderEntities3.IPortfolioAccess portfolio = loanFile;
			LoanEscrowSetting setting = new LoanEscrowSetting();
			setting.SetEscrowLoanID(loan.GetLoanID());
			setting.SetEscrowAmount(RecommendedCharge);
			// The setting covers exactly one year less a day, so a start of 1 January ends on 31
			// December.
			setting.SetEscrowEndDate(TargetRecalcDate.AddYears(1).AddDays(-1));
			setting.SetEscrowStartDate(TargetRecalcDate);
			((IDataConnector)portfolio).Write(setting);
			// Recalculation runs from TargetRecalcDate after the new setting has been written.
			loanFile.calculateLoan(loan.GetLoanID(), TargetRecalcDate);

			Common.ShowInfoMessage("The escrow charge has been set to " + Common.FormatAsMoney(RecommendedCharge) + ".");
		}

		/// <summary>
		/// Same steps as SetNormalCharge; only the amount comes from WellFundedCharge.
		/// </summary>
		private void SetWellFundedCharge()
		{
			MoneylenderEntities3.IPortfolioAccess portfolio = loanFile;
			LoanEscrowSetting setting = new LoanEscrowSetting();
			setting.SetEscrowLoanID(loan.GetLoanID());
			setting.SetEscrowAmount(WellFundedCharge);
			setting.SetEscrowEndDate(TargetRecalcDate.AddYears(1).AddDays(-1));
			setting.SetEscrowStartDate(TargetRecalcDate);
			((IDataConnector)portfolio).Write(setting);
			loanFile.calculateLoan(loan.GetLoanID(), TargetRecalcDate);

			Common.ShowInfoMessage("The escrow charge has been set to " + Common.FormatAsMoney(WellFundedCharge) + ".");
		}

		/// <summary>
		/// Same steps as SetNormalCharge, using DepositCharge as the amount.
		/// </summary>
		private void SetDepositCharge()
		{
			MoneylenderEntities3.IPortfolioAccess portfolio = loanFile;
			LoanEscrowSetting setting = new LoanEscrowSetting();
			setting.SetEscrowLoanID(loan.GetLoanID());
			setting.SetEscrowAmount(DepositCharge);
			setting.SetEscrowEndDate(TargetRecalcDate.AddYears(1).AddDays(-1));
			setting.SetEscrowStartDate(TargetRecalcDate);
			((IDataConnector)portfolio).Write(setting);
			loanFile.calculateLoan(loan.GetLoanID(), TargetRecalcDate);

			Common.ShowInfoMessage("The escrow charge has been set to " + Common.FormatAsMoney(DepositCharge) + ".");
		}


		/// <summary>
		/// Same steps as SetNormalCharge, using ProratedCharge as the amount.
		/// </summary>
		private void SetProratedCharge()
		{
			MoneylenderEntities3.IPortfolioAccess portfolio = loanFile;
			LoanEscrowSetting setting = new LoanEscrowSetting();
			setting.SetEscrowLoanID(loan.GetLoanID());
			setting.SetEscrowAmount(ProratedCharge);
			setting.SetEscrowEndDate(TargetRecalcDate.AddYears(1).AddDays(-1));
			setting.SetEscrowStartDate(TargetRecalcDate);
			((IDataConnector)portfolio).Write(setting);
			loanFile.calculateLoan(loan.GetLoanID(), TargetRecalcDate);

			Common.ShowInfoMessage("The escrow charge has been set to " + Common.FormatAsMoney(ProratedCharge) + ".");
		}


		private void PrintSchedule(EscrowAnalysisResult printThis)  // the one to print
		{
			if (printThis == null) {
				Common.ShowInfoMessage("No escrow details to print.  Please enter paid or estimated disbursements and/or choose a different date range and try again.");
				return;
			}

			double bal = printThis.GetOpeningEscrowBalance();

			printThis.GetDepositRequired();
			printThis.GetAnalysisEscrowCharge();
			
			// loop through each month, add each interim to a list to send off.
			printThis.SetAnalysisLines(new List<EscrowScheduleLine>());

			// Each month adds a beginning line and optional deposit and regular-payment credits.
			// It then adds one debit per disbursement, an ending line and a blank separator row.
			// For example, opening 150 with deposit 50 and charge 100 gives 200, then 300 in the
			// first month.
			for (int i = 0; i < 12; i++) {
				var klist = printThis.GetAnalysisLines();

				// beginning balance
				var blang = new EscrowScheduleLine();
				blang.SetLineDebit("");
				blang.SetLineCredit("");
				blang.SetLineBalance(Common.FormatAsMoney(bal));
				blang.SetLineDescription(printThis.GetAnalysisStartDate().AddMonths(i).ToString("MMMM") + " Beginning Balance");

				klist.Add(blang);

				// The required deposit is credited once, in the first month only.
				if ((i == 0) && printThis.GetDepositRequired() > 0) {         // deposits costs
					bal = Common.RoundAmountToCents(bal + printThis.GetDepositRequired());

					var klang = printThis.GetAnalysisLines();

					var llang = new EscrowScheduleLine();
					llang.SetLineDebit("");
					llang.SetLineCredit(Common.FormatAsMoney(printThis.GetDepositRequired()));
					llang.SetLineBalance(Common.FormatAsMoney(bal));
					llang.SetLineDescription("Escrow Deposit Required");

					klang.Add(llang);
				}

				// First evaluated only when i is 0. First throws InvalidOperationException if no
				// due date falls on or after the analysis start.
				if ((i == 0) && DueDates.First(d => d >= printThis.GetAnalysisStartDate()).Month != printThis.GetAnalysisStartDate().Month) {
					// don't add regular escrow payment, as the first payment falls in a later month
				} else {
					// regular escrow deposit costs
					bal = Common.RoundAmountToCents(bal + printThis.GetAnalysisEscrowCharge());

					var klang = printThis.GetAnalysisLines();

					var llang = new EscrowScheduleLine();
					llang.SetLineDebit("");
					llang.SetLineCredit(Common.FormatAsMoney(printThis.GetAnalysisEscrowCharge()));
					llang.SetLineBalance(Common.FormatAsMoney(bal));
					llang.SetLineDescription("Regular Escrow Payment");

					klang.Add(llang);
				}


				int month = printThis.GetAnalysisStartDate().AddMonths(i).Month;
				// from disbursements
				foreach (var dis in this.disbursements) {
					if (dis.GetDisbursementDate().Month == month) {     // disbursals
						bal = Common.RoundAmountToCents(bal - dis.GetDisbursementAmount());

						string descr = dis.GetDisbursementDescription();
						if (String.IsNullOrEmpty(descr)) {
							// With no description of its own, a disbursement is labelled by the
							// converter's text for its disbursement type.
							var ec = new EnumDescriptionTypeConverter(typeof(EscrowDisbursementType));
							descr = (string)ec.ConvertTo(dis.GetDisbursementType(), typeof(string));
						}

						var klang = printThis.GetAnalysisLines();

						var llang = new EscrowScheduleLine();
						llang.SetLineDebit(Common.FormatAsMoney(dis.GetDisbursementAmount()));
						llang.SetLineCredit("");
						llang.SetLineBalance(Common.FormatAsMoney(bal));
						llang.SetLineDescription(descr);

						klang.Add(llang);
					}
				}

				var elang = printThis.GetAnalysisLines();

				var dlang = new EscrowScheduleLine();
				dlang.SetLineCredit("");
				dlang.SetLineDebit("");
				dlang.SetLineBalance(Common.FormatAsMoney(bal));
				dlang.SetLineDescription(printThis.GetAnalysisStartDate().AddMonths(i).ToString("MMMM") + " Ending Balance");

				elang.Add(dlang);

				var flang = printThis.GetAnalysisLines();

				var glang = new EscrowScheduleLine();
				glang.SetLineDebit("");
				glang.SetLineCredit("");
				glang.SetLineBalance("");
				glang.SetLineDescription("");
				flang.Add(glang);
			}

			var dc = new PrintTemplateVM(this.loanFile, this.loan, printThis);
			Common.ShowDialog(() => new PrintTemplate(), dc);
		}

		private bool IsOnOrAfterTargetDate(RepaymentScheduleModule.ScheduledPaymentItem line)
		{
			return line.GetScheduledItemDate() >= TargetRecalcDate;
		}


	}
}
