/*
 * Backs a dialog that attaches a new late fee setting to many loans at once. The window binds to
 * the fee amount, fee type, start date and loan-kind switches, and sends the "apply" parameter
 * through DoSomething. DoBulkAdd then asks the user to confirm and chooses between the loans given
 * to the constructor and every loan read from the portfolio. It filters them, writes one
 * LoanLateFeeSetting for each loan that remains and recalculates that loan. When the loop ends it
 * raises DialogResultEvent so a listener can close the window.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using MineDex;

using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.CustomDataTypes;
using MoneylenderInterface.Views.File;

namespace MoneylenderInterface.Tools
{
	public class BulkAddLateFeesVM : NotifyingObject
	{	
		readonly IPortfolioAccess DataContext;
		readonly IEnumerable<Loan> CommonLoans;
		/// <summary>
		/// The starting fee amount and fee type are copied from the current settings when the
		/// object is built.
		/// </summary>
		private double amount = Common.currentSettings.AmortizedLateFeeAmount;
		public double Amount { get { return amount; } set { SetField(() => Amount, ref amount, value); } }
		private LateFeeTypes feeTypes = Common.currentSettings.AmortizedLateFeeType;
		public LateFeeTypes FeeTypes { get { return feeTypes; } set { SetField(() => FeeTypes, ref feeTypes, value); } }
		private DateTime effectiveDate = DateTime.Today;
		public DateTime EffectiveDate { get { return effectiveDate; } set { SetField(() => EffectiveDate, ref effectiveDate, value); } }
		private bool onlyBlankLoans = true;
		public bool OnlyBlankLoans { get { return onlyBlankLoans; } set { SetField(() => OnlyBlankLoans, ref onlyBlankLoans, value); } }
		private bool includeClosed = false;
		public bool IncludeClosed { get { return includeClosed; } set { SetField(() => IncludeClosed, ref includeClosed, value); } }
		private bool loans = true;
		public bool Loans { get { return loans; } set { SetField(() => Loans, ref loans, value); } }
		private bool applications = true;
		public bool Applications { get { return applications; } set { SetField(() => Applications, ref applications, value); } }
		private bool allLoans = true;
		public bool AllLoans { get { return allLoans; } set { SetField(() => AllLoans, ref allLoans, value); } }

		/// <summary>
		/// The parameterless form leaves DataContext null, so DoBulkAdd returns at once without
		/// touching any loan.
		/// </summary>
		public BulkAddLateFeesVM () : base ()
		{
		}

		public BulkAddLateFeesVM (IPortfolioAccess dataContext, IEnumerable<Loan> loans) : base ()
		{
			DataContext = dataContext;
			CommonLoans = loans;
		}
		RelayCommand DoSomethingCommand;
		public RelayCommand DoSomething
		{
			get { return DoSomethingCommand ?? (DoSomethingCommand = new RelayCommand(CommandHandler)); }
		}		
		private void CommandHandler(object parameter) {
			switch((string)parameter) {
				case "apply": DoBulkAdd(); break;
			}
		}
		
		private void DoBulkAdd() {
			if (DataContext == null)
				return;
			if (!Common.GetConfirmationFromUser("This will add late fee settings to multiple loans in your portfolio and cannot be undone.  Are you sure you want to proceed?", "Confirm Bulk Operation"))
				return;

			IEnumerable<Loan> loans = CommonLoans;
			if (AllLoans) // Only override the passed loans IEnumerable it the user requests all of them opened in the request.
				loans = DataContext.Read<Loan>();
			foreach (var loan in loans) {
				// Open loans need Loans and applications need Applications; denied, satisfied or
				// unsatisfied ones also need IncludeClosed. For example, with Loans true a
				// satisfied loan is kept when IncludeClosed is true and skipped when it is false.
				// A state not listed in this switch is never skipped.
				switch (loan.Closed) {
					case LoanClosedStatuses.Application:
						if (!Applications) continue;
						break;
					case LoanClosedStatuses.DeniedApplication:
						if (!(Applications && IncludeClosed)) continue;
						break;
					case LoanClosedStatuses.Open:
						if (!Loans) continue;
						break;
					case LoanClosedStatuses.Satisfied:
					case LoanClosedStatuses.Unsatisfied:
						if (!(Loans && IncludeClosed)) continue;
						break;
				}
				LoanLateFeeSetting llfs;
				// With OnlyBlankLoans set, a loan that already has any late fee setting is left
				// alone.
				if (OnlyBlankLoans && DataContext.Matches<LoanLateFeeSetting>(ff => ff.LoanID == loan.LoanID).Any())
					continue;
				llfs = new LoanLateFeeSetting();
				llfs.FeeAmount = Amount;
				llfs.EffectiveDate = EffectiveDate;
				// MaxValue leaves the new setting with no end date.
				llfs.FinalDate = DateTime.MaxValue;
				llfs.FeeType = FeeTypes;
				llfs.LoanID = loan.LoanID;
				llfs.NoLateFeeIfRegPayment = 0;
				DataContext.Write(llfs);
				// Each loan is recalculated from EffectiveDate right after its setting is written.
				DataContext.calculateLoan(loan.LoanID, EffectiveDate);
			}
			// The event fires only after the loop. A null DataContext or a declined confirmation
			// returns earlier, so the dialog stays open in those cases.
			if (DialogResultEvent != null)
				DialogResultEvent(this, EventArgs.Empty);
		}
		public event EventHandler DialogResultEvent;
	}
}
