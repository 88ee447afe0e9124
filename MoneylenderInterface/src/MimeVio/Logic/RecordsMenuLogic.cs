/*
 * Runs the records-menu actions of the main window on the loans selected in ListVM: payoff,
 * refinance, delete, reinstate, deferment, template printing and the lender, borrower, rate-index
 * and inventory managers. Most actions check the selection, show a modal dialog owned by mainView,
 * then write records through data and call calculateLoan on the affected loan. OpenTemplates
 * rebuilds TemplateMenuItems, and every item it creates sends a string parameter through
 * DoTemplateCommand to ShowATemplate. RecordsMenuChoice likewise passes string keys to
 * ChangeRecordsMenu. Actions whose selection check fails return without any message.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Nyx.ScheduleControlsClasses;
using Evlatia.Scheduling;
using MineDex;
using MoneylenderInterface;
using MoneylenderInterface.Inventory;
using MoneylenderInterface.LoanRecords;
using MoneylenderInterface.Management;
using MoneylenderInterface.NewLoan.Custom;
using MoneylenderInterface.OtherRecords;
using MoneylenderInterface.PayoffClosing;
using MoneylenderInterface.Templates;
using MoneylenderInterface.VariableInterest;
using MoneylenderInterface.ViewModels.OtherRecords;
using MoneylenderInterface.ViewModels.Wizards;
using MoneylenderInterface.Views.KeyValueManagers;
using MoneylenderInterface.Views.OtherRecords;
using NyxBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace MimeVio.Logic
{
	public partial class RecordsMenuLogic : ManageMainWindow
	{
		/// <summary>
		/// OpenTemplates publishes a new menu by assigning a whole new list here through
		/// SetProperty, not by changing the existing list.
		/// </summary>
		public List<FrameworkElement> TemplateMenuItems
		{
			get
			{
				return this.LDVJJRBJPDHGKHLNRVVR;
			}
			set
			{
				base.SetProperty<List<FrameworkElement>>((() => this.TemplateMenuItems), ref this.LDVJJRBJPDHGKHLNRVVR, value);
			}
		}

		/// <summary>
		/// Needs exactly one selected loan. Nothing happens if the calculator dialog is not
		/// accepted; otherwise FollowUpAction chooses between posting a payoff payment and printing
		/// a quote, and any other action does nothing.
		/// </summary>
		private void PayoffMenu()
		{
			if (!IsOneLoanSelected)
			{
				return;
			}
			var calc = new PayoffCalculatorVM(data, data.Read<Loan>(ListVM.SelectedLoan.LoanID));
			var result = new PayoffCalculator() { DataContext = calc, Owner = mainView }.ShowDialog();
			if (result == true)
			{
				switch (calc.FollowUpAction)
				{
					case PayoffCalculatorVM.Actions.Payoff:
						{
							// The payment is filled in from the quote total and target date and
							// marked not fully processed; the user can still edit it in
							// PaymentDialog before anything is stored.
							var payment = new Payment();

							payment.Amount(calc.PayoffQuote.TotalForPayoffPosting());
							payment.Description("Payoff Payment");
							payment.LoanID(ListVM.SelectedLoan.LoanID);
							payment.ReceivedDate(calc.TargetPayoffDate);
							payment.TypeOfPayment(MoneylenderEntities3.PaymentTypes.Payoff);
							payment.FullyProcessed(false);
							var payvm = new PaymentDialogVM(payment, data);
							result = new PaymentDialog() { DataContext = payvm, Owner = mainView }.ShowDialog();
							if (result == true)
							{
								// The payment is written only if the payment dialog is accepted.
								// The custom hook then gets its PaymentID, and the loan is
								// recalculated from its received date.
								data.Write(payment);
								payvm.Customs.PAymentAdded(payment.PaymentID());
								data.calculateLoan(ListVM.SelectedLoan.LoanID, payment.ReceivedDate());
								SetFocus();
							}
						}
						break;
					case PayoffCalculatorVM.Actions.SendQuote:
						{
							var cqcontroller = new CalculationController(data, ListVM.SelectedLoan.LoanID);
							// For interest, escrow and other fees, the last transaction dated on
							// the target payoff day supplies the quote amount, or 0 if there is
							// none. For example, with no escrow transaction on that day,
							// EscrowAmount is set to 0.
							var nextPayment = cqcontroller.GetTransactions(AccountType.Interest)
										.LastOrDefault(op => op.EffectiveDate == calc.PayoffQuote.TargetPayoffDate);
							calc.PayoffQuote.InterestAmount(nextPayment?.Amount() ?? 0);
							nextPayment = cqcontroller.GetTransactions(AccountType.Escrow)
										.LastOrDefault(op => op.EffectiveDate == calc.PayoffQuote.TargetPayoffDate);
							calc.PayoffQuote.EscrowAmount(nextPayment?.Amount() ?? 0);
							nextPayment = cqcontroller.GetTransactions(AccountType.OtherFee)
										.LastOrDefault(op => op.EffectiveDate == calc.PayoffQuote.TargetPayoffDate);
							calc.PayoffQuote.OtherFeeAmount(nextPayment?.Amount() ?? 0);
							var window = new PrintTemplate()
							{
								DataContext = new PrintTemplateVM(data, cqcontroller.GetLoan(), calc.PayoffQuote),
								Owner = mainView
							};
							window.ShowDialog();

						}
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Only needs a selected loan. On acceptance, RefinanceCalculatorVM supplies NewLoanID,
		/// which is added to the list.
		/// </summary>
		private void TryRefinanceMenu()
		{
			if (ListVM.SelectedLoan == null)
			{ return; }
			var controller = new CalculationController(data, ListVM.SelectedLoan.LoanID);
			var rvm = new RefinanceCalculatorVM(controller);
			var result = new RefinanceCalculator() { DataContext = rvm, Owner = mainView }.ShowDialog();
			if (result == true)
			{
				AddNewRefinancedLoan(rvm.NewLoanID);
			}
		}

		/// <summary>
		/// Wraps the new loan in a CalculationResults with its own controller, appends it to the
		/// list, selects it, and reports it to data through NoteNewLoan.
		/// </summary>
		private void AddNewRefinancedLoan(Guid newLoanID)
		{
			var loanres = new CalculationResults();
			loanres.CalculationController(new CalculationController(data, data.Read<Loan>(newLoanID)));
			ListVM.APpend(loanres);
			ListVM.SetSelection(newLoanID);
			data.NoteNewLoan(newLoanID);
		}

		/// <summary>
		/// With one loan selected, a loan with AutoPay in progress is never deleted. The user may
		/// instead close it as Denied, and the method returns either way. With several loans
		/// selected there is no AutoPay check, only one confirmation for the whole count.
		/// </summary>
		private void DeleteLoan()
		{
			if (!IsOneOrMoreLoanSelected)
			{ return; }
			string message;
			if (IsOneLoanSelected)
			{
				var loanToDelete = data.Read<MoneylenderEntities3.Records.Loan>(ListVM.SelectedLoan.LoanID);
				if (loanToDelete.HasGotAutoPayInProgress())
				{
					if (Common.ConfirmAction("The loan is connected to the AutoPay service and cannot be deleted.  Would you like to close this loan as a denied application instead?", "Confirm Delete"))
					{
						loanToDelete.LoanClosedStatus(LoanClosedStatuses.Denied);
						data.Write(loanToDelete);
						data.calculateLoan(loanToDelete.LoanID());
					}
					return;
				}
				message = $"Are you sure you want to permanently delete the loan {loanToDelete.LoanNoteNumber()} and ALL of it's corresponding settings?";
			}
			else
			{
				message = $"Are you sure you want to permanently delete these {ListVM.SelectedLoans.Count.ToString()} loans and ALL corresponding settings?";
			}
			if (!Common.ConfirmAction(message, "Confirm Delete"))
			{ return; }
			//so we don't edit the list the loop rereferences		
			foreach (var loanid in ListVM.SelectedLoans.Select(res => res.LoanID).ToList())
			{
				// Each selected loan is deleted one at a time through data.deleteLoan.
				data.deleteLoan(loanid);
			}
		}
		/// <summary>
		/// CheckForNewTemplates runs after the dialog closes, whatever its result.
		/// </summary>
		private void CustomLoanMenu()
		{
			var cvm = new CustomLoanVM(data);
			new CustomLoanTemplates() { DataContext = cvm, Owner = mainView }.ShowDialog();
			CheckForNewTemplates();
		}
		/// <summary>
		/// The target is the first missed due date. The last LateFee transaction before it is
		/// reversed by an adjustment dated the day before the target. For example, a late fee of 35
		/// gives an adjustment of -35. If there is no such transaction or its amount is negative,
		/// nothing is written.
		/// </summary>
		private void ReinstateLoan()
		{
			if (!IsOneLoanSelected)
			{ return; }
			var loan = data.Read<Loan>(ListVM.SelectedLoan.LoanID);
			var targetDate = loan.FirstMissedDueDate();
			if (!Common.ConfirmAction($"Clear the past due amount on the loan prior to the current due date ({targetDate.ToShortDateString()})?", "Confirm Delete"))
			{ return; }
			var cont = new CalculationController(data, loan);
			var lastop = cont.GetTransactions(AccountType.LateFee).LastOrDefault(op => op.EffectiveDate < targetDate);
			if (lastop == null || lastop.Amount() < 0)
			{ return; }
			var adj = new LoanAdjustment();
			adj.AccountAffected(AccountType.LateFee);
			adj.EffectiveDate(targetDate.AddDays(-1));
			adj.Amount(-lastop.Amount());
			adj.Description("Loan Reinstated");
			adj.LoanID(loan.LoanID());
			data.Write(adj);
			data.calculateLoan(adj.LoanID(), adj.EffectiveDate());
		}
		/// <summary>
		/// Needs the loan's next due date to appear in NextPaymentSchedule; otherwise the user is
		/// told to extend the loan by hand. Confirming adds one payment to the last payment
		/// setting, moves the due date with a one-time special setting, extends the matching
		/// recurring fees, offsets their total, and then recalculates the loan.
		/// </summary>
		private void TurnTheLoanClosingPaymentIntoDeferment()
		{
			if (!IsOneLoanSelected)
			{ return; }
			var cont = new CalculationController(data, ListVM.SelectedLoan.LoanID);
			var posofdue = cont.NextPaymentSchedule().IndexOf(cont.GetLoan().NextDueDate());
			if (posofdue == -1)
			{
				Common.ShowMessage("This loan cannot be extended automatically because it has no due dates or is due for a date that is not a scheduled due date.  Please adjust the settings on the Settings tab to extend the loan as needed.");
				return;
			}
			var payoffDay = cont.GetLoan().NextDueDate();
			// The new end day is the scheduled date right after the current due date; after the last
			// entry it is one period later, where the extended schedule puts its new last date.
			var newendday = posofdue + 1 < cont.NextPaymentSchedule().Count ? cont.NextPaymentSchedule()[posofdue + 1] : Evlatia.Scheduling.ScheduleManager.GetOccurrences(new Evlatia.Scheduling.Schedule { FirstInstance = payoffDay, ScheduleType = cont.LoanPaymentSettings().Last().ScheduleType, NoEnd = Evlatia.Scheduling.ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 2 })[1];
			if (!Common.ConfirmAction($"Push the payment on {payoffDay.ToShortDateString()} back to {newendday.ToShortDateString()} and extend the loan by one payment?", "Confirm Delete"))
			{ return; }
			var payExtra = cont.LoanPaymentSettings().Last();
			// This guard stops the increment from overflowing when OccurrenceCount is already
			// int.MaxValue.
			if (payExtra.OccurrenceCount < int.MaxValue)
			{ payExtra.OccurrenceCount++; }
			data.Write(payExtra);
			// The one-time setting moves the original due date to newendday, skips escrow on it
			// and uses the InterestPriorPrincipal interest handling.
			var newinterestschedule = new LoanSpecialSetting();
			newinterestschedule.EscrowMethod(SpecialEscrowHandling.SkipEscrow);
			newinterestschedule.OneTimeOnly(true);
			newinterestschedule.OriginalScheduledDate(cont.GetLoan().NextDueDate());
			newinterestschedule.InterestMethod(SpecialInterestHandling.InterestPriorPrincipal);
			newinterestschedule.SpecialInterestExtended(true);
			newinterestschedule.NewScheduledDate(newendday);
			newinterestschedule.LoanID(cont.GetLoan().LoanID());
			data.Write(newinterestschedule);
			var fees = 0d;
			foreach (var feesched in cont.TimedFees())
			{
				// Only fees with a real recurring schedule and more than one occurrence count, and
				// only if that schedule includes the payoff day.
				if (feesched.ScheduleType != ScheduleTypes.None && feesched.ScheduleType != ScheduleTypes.Custom && feesched.OccurrenceCount > 1)
				{
					if (ScheduleManager.Schedule(feesched).Contains(payoffDay))
					{
						// A running rounded total; for example, fees of 10 and 5.50 due that day
						// give 15.50.
						fees = Common.RoundCurrency(fees + feesched.Amount());
						if (feesched.OccurrenceCount < int.MaxValue)
						{
							feesched.OccurrenceCount++;
							data.Write(feesched);
						}
					}
				}
			}
			// The summed fees are offset by a negative OtherFee adjustment on the payoff day. For
			// example, 15.50 gives -15.50.
			if (fees > 0)
			{
				var adj = new LoanAdjustment();
				adj.AccountAffected(AccountType.OtherFee);
				adj.EffectiveDate(payoffDay);
				adj.Amount(-fees);
				adj.Description("Loan Deferred and Extended");
				adj.LoanID(cont.GetLoan().LoanID());
				data.Write(adj);
			}
			data.calculateLoan(cont.GetLoan().LoanID());

		}
		/// <summary>
		/// Leaves the menu empty when there is no data, the portfolio is not connected, or the user
		/// lacks ManageTemplates. Otherwise the menu holds the templates flagged ChoiceOnMenu in
		/// MenuOrder, then a separator, "Print Any Template..." and "Manage Templates...".
		/// </summary>
		private void OpenTemplates()
		{
			var newmenu = new List<FrameworkElement>();
			if (data == null || mainView.FileConnectionState != PortfolioConnectionState.Connected)
			{
				TemplateMenuItems = newmenu;
				return;
			}

			else
			{
				if (!data.CheckPermissions(UserPermissions.ManageTemplates))
				{
					TemplateMenuItems = newmenu;
					return;
				}

				//create dynamic template choice section
				var templates = from cc in data.Matches<Template>(vv => vv.ChoiceOnMenu() == true)
								orderby cc.MenuOrder()
								select cc;
				var ourtemps = (from cc in templates
								orderby cc.MenuOrder()
								select cc).ToList();
				foreach (var t in ourtemps)
				{
					var mi = new MenuItem();
					mi.Command = DoTemplateCommand;
					// The template ID is passed as a string and parsed back into a Guid by
					// ShowATemplate.
					mi.CommandParameter = t.TemplateID().ToString();
					mi.Header = t.TemplateName();
					mi.ToolTip = t.TemplateTooltip();
					// Template items and "Print Any" are enabled only while at least one loan is
					// selected; "Manage" has no such binding.
					mi.SetBinding(MenuItem.IsEnabledProperty, "IsOneOrMoreLoanSelected");
					newmenu.Add(mi);
				}
				newmenu.Add(new Separator());
				var miall = new MenuItem()
				{
					Header = "Print Any Template...",
					ToolTip = "Opens the template printer so you can choose the template you want to print.",
					Command = DoTemplateCommand,
					CommandParameter = "any"
				};
				miall.SetBinding(MenuItem.IsEnabledProperty, "IsOneOrMoreLoanSelected");
				newmenu.Add(miall);
				var mi1 = new MenuItem()
				{
					Header = "Manage Templates...",
					ToolTip = "Open the template manager to create and edit the templates in your portfolio.",
					Command = DoTemplateCommand,
					CommandParameter = "Manage"
				};
				newmenu.Add(mi1);
			}
			TemplateMenuItems = newmenu;
		}
		/// <summary>
		/// Created on first access and cached, so every menu item shares one command instance.
		/// </summary>
		public LAMBDACOMMAND DoTemplateCommand
		{
			get
			{
				if (ZSPMFNDHWVVZQRJPMBWR == null)
				{
					ZSPMFNDHWVVZQRJPMBWR = new LAMBDACOMMAND(ShowATemplate);
				}
				return ZSPMFNDHWVVZQRJPMBWR;
			}
		}
		/// <summary>
		/// The parameter is cast to string, so a non-string parameter throws. "Manage", "any" and
		/// parseable GUIDs are handled; any other value does nothing.
		/// </summary>
		private void ShowATemplate(object template)
		{
			var cp = (string)template;
			if (cp == "Manage")
			{
				OpenTemplatesDialog();
			}
			else if (cp == "any")
			{
				ChooseTemplate(Guid.Empty);
			}
			else if (Guid.TryParse(cp, out var temp))
			{
				ChooseTemplate(temp);
			}
		}
		/// <summary>
		/// Builds the printer from every selected loan. SingleOrDefault leaves SelectedTemplate
		/// null when no template has the ID, and throws if two templates share it.
		/// </summary>
		private void ChooseTemplate(Guid templateID)
		{
			var printtemp = new PrintTemplateVM(data, ListVM.SelectedLoans.Select(rr => data.Read<Loan>(rr.LoanID)).ToList());
			var templateView = new PrintTemplate
			{
				Owner = mainView,
				DataContext = printtemp
			};
			printtemp.SelectedTemplate = printtemp.Templates.SingleOrDefault(cc => cc.TemplateID() == templateID);
			templateView.ShowDialog();
		}

		/// <summary>
		/// Created once on first access and cached, like DoTemplateCommand.
		/// </summary>
		public LAMBDACOMMAND RecordsMenuChoice
		{
			get
			{
				if (MFSWGWKGMZNJGMSRNKDT == null)
				{
					MFSWGWKGMZNJGMSRNKDT = new LAMBDACOMMAND(ChangeRecordsMenu);
				}
				return MFSWGWKGMZNJGMSRNKDT;
			}
		}

		/// <summary>
		/// Unknown keys fall through to default and do nothing.
		/// </summary>
		private void ChangeRecordsMenu(object c)
		{
			var comm = (string)c;
			switch (comm)
			{
				case "NewBorrower":
					WizardManager.NewBorrowerWizard(data, new Borrower(), mainView);
					break;
				case "NewLender":
					WizardManager.NewLenderWizard(data, new Lender(), mainView);
					break;
				case "ManageLenders":
					ShowLenders();
					break;
				case "ManageBorrowers":
					ShowBorrowers();
					break;
				case "ManageRateIndexes":
					ShowRates();
					break;
				case "ManageInventory":
					ShowInventory();
					break;
				default:
					break;
			}
		}

		private void ShowLenders()
		{
			var lvm = new ManageLendersVM(data);
			lvm.IsSelecting = false;
			var view = new ManageLendersWindow() { DataContext = lvm, Owner = mainView };
			view.ShowDialog();
		}

		private void ShowBorrowers()
		{
			var bvm = new ManageBorrowersVM(data);
			bvm.IsSelecting = false;
			var view = new ManageBorrowersWindow() { Owner = mainView, DataContext = bvm };
			view.ShowDialog();
		}

		/// <summary>
		/// After the index manager closes, IndexEdits maps each edited rate index ID to a date.
		/// Every loan with an interest setting using that index is recalculated from that date.
		/// Distinct makes a loan with several such settings recalculate once per edited index.
		/// </summary>
		private void ShowRates()
		{
			if (!IsPortfolioConnected)
			{
				return;
			}
			var ivm = new IndexManagerVM(data);
			var iview = new ManageIndexes() { DataContext = ivm, Owner = mainView };
			ivm.MyView = iview;
			iview.ShowDialog();
			foreach (var loanid in ivm.IndexEdits.Keys)
			{
				foreach (var loanID in data.Matches<LoanInterestSetting>(ll => ll.RateIndexID() == loanid).Select(ll => ll.LoanID()).Distinct().ToList())
				{
					data.calculateLoan(loanID, ivm.IndexEdits[loanid]);
				}
			}
		}

		/// <summary>
		/// With no single loan selected, InventoryVM receives a null loan. MyView is set before
		/// ShowDialog.
		/// </summary>
		private void ShowInventory()
		{
			if (!IsPortfolioConnected)
			{
				return;
			}
			Loan loan = null;
			if (IsOneLoanSelected)
			{
				loan = data.Read<MoneylenderEntities3.Records.Loan>(ListVM.SelectedLoan.LoanID);
			}
			var invvm = new InventoryVM(data, loan);
			var view = new InventoryList() { DataContext = invvm, Owner = mainView };
			invvm.MyView = view;
			view.ShowDialog();
		}
	}
}
