/*
 * Manages the borrowers, lenders and special settings attached to the current loan. The refresh
 * methods rebuild display lists from the assignments that _loanVM returns. They look up each
 * borrower or lender entity, substitute a placeholder row when that entity is missing, and pick up
 * the notes of the primary borrower or servicing lender. Command handlers open an edit dialog and,
 * on OK, write the changed setting through _entities. They then either rebuild the borrower list
 * or ask _entities to recalculate the loan. The selection setters derive the Has... and
 * Can...Primary flags after each change.
 */
using Microsoft.Win32;
using MoneylenderEntities3;
using Evlatia;
using MoneylenderEntities3.Records;
using MoneylenderInterface.LoanRecords;
using MoneylenderInterface.ViewModels.Loans;
using MoneylenderInterface.Views.Loan;
using MineDex;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Documents;
using System.Xml.Serialization;
using MoneylenderInterface.Controls;


namespace MoneylenderInterface.Controls
{
	public partial class LoanDetailsPanelVM : PropertyChangedNotifierBase
	{
		/// <summary>
		/// Clears BorrowerNotes first so that a loan with no primary borrower ends with null notes
		/// rather than the previous loan's. Pass true to reload the loan through _loanVM before
		/// reading assignments, so that settings just written or deleted are seen.
		/// </summary>
		private void RefreshBorrowerAssignments(bool refreshEntities)
		{
			this.BorrowerNotes = null;

			if (refreshEntities)
			{
				this._loanVM.RefreshLoan(this._entities);
			}

			// With no loan the list becomes empty rather than null, so bindings still get a list.
			if (!this.HasLoan)
			{
				this.BorrowerSettings = new List<BorrowerSettingsRecord>();
				return;
			}

			List<BorrowerSettingsRecord> results = new List<BorrowerSettingsRecord>();
			foreach (LoanBorrowerSetting current in this._loanVM.GetBorrowerAssignments())
			{
				Borrower borrower = this._entities.Read<Borrower>(current.BorrowerID);
				// A missing borrower becomes a row with Guid.Empty, a null Borrower and IsPrimary
				// false even if the stored setting is primary, so such a row never supplies notes
				// or counts as primary.
				if (borrower == null)
				{
					BorrowerSettingsRecord record = new BorrowerSettingsRecord()
					{
						BorrowerSetting = current,
						BorrowerID = Guid.Empty,
						BorrowerSettingID = current.LoanBorrowerID,
						Borrower = null,
						Display = "-Missing Borrower-",
						IsPrimary = false
					};
					results.Add(record);
				}
				else
				{
					BorrowerSettingsRecord record = new BorrowerSettingsRecord()
					{
						BorrowerSetting = current,
						BorrowerID = borrower.BorrowerID,
						BorrowerSettingID = current.LoanBorrowerID,
						Borrower = borrower,
						Display = borrower.FormattedName,
						IsPrimary = current.IsPrimary
					};
					results.Add(record);
					if (current.IsPrimary)
					{
						this.BorrowerNotes = borrower.Notes;
					}
				}
			}
			// Rows are ordered by their Display text, so the order from GetBorrowerAssignments is
			// not kept.
			results = (from item in results
					   orderby item.Display
					   select item).ToList<BorrowerSettingsRecord>();
			this.BorrowerSettings = results;
		}

		public List<BorrowerSettingsRecord> BorrowerSettings
		{
			get
			{
				return this._borrowerSettings;
			}
			set
			{
				base.SetProperty<List<BorrowerSettingsRecord>>(() => this.BorrowerSettings, ref this._borrowerSettings, value);
			}
		}

		public BorrowerSettingsRecord SelectedBorrower
		{
			get
			{
				return this._selectedBorrower;
			}
			set
			{
				// The flags are set after the selection so they read the new value; && keeps
				// IsPrimary from being read on null, and an already-primary row leaves
				// CanBorrowerPrimary false.
				base.SetProperty<BorrowerSettingsRecord>(() => this.SelectedBorrower, ref this._selectedBorrower, value);
				this.HasBorrower = (this.SelectedBorrower != null);
				this.CanBorrowerPrimary = (this.HasBorrower && !this.SelectedBorrower.IsPrimary);
			}
		}

		public bool HasBorrower
		{
			get
			{
				return this._hasBorrower;
			}
			set
			{
				base.SetProperty<bool>(() => this.HasBorrower, ref this._hasBorrower, value);
			}
		}

		public bool CanBorrowerPrimary
		{
			get
			{
				return this._canBorrowerPrimary;
			}
			set
			{
				base.SetProperty<bool>(() => this.CanBorrowerPrimary, ref this._canBorrowerPrimary, value);
			}
		}

		/// <summary>
		/// Requires Loan to be set, since its LoanID goes on the new assignment; new assignments
		/// are always non-primary.
		/// </summary>
		private void AddBorrowerCommandExecute()
		{
			EditBorrowerSettingsVM vm = new EditBorrowerSettingsVM(this._entities)
			{
				ShowMetro2 = Common.currentSettings.EnableMetro2
			};
			bool? result = Common.ShowDialog(() => vm.OwnerWindow = new EditBorrowerSetting(), vm, this._mainWindow);
			// Only an explicit OK (true) continues; a cancelled or closed dialog (false or null)
			// writes nothing.
			if (result != null && result == true)
			{
				IPortfolioAccess portfolio = this._entities;
				LoanBorrowerSetting lbs = new LoanBorrowerSetting();
				lbs.BorrowerID = vm.SelectedBorrower.BorrowerID;
				lbs.DateBeginning = vm.StartDate;
				lbs.IsPrimary = false;
				lbs.DateEnding = vm.EndDate;
				lbs.LoanID = this.Loan.LoanID;
				lbs.IncludeOnCreditReport = vm.IncludeOnCredit;
				lbs.AlwaysCCBorrowerOnStatements = vm.AlwaysEmail;
				portfolio.Write(lbs);
				this.RefreshBorrowerAssignments(true);
			}
		}

		/// <summary>
		/// Gives the dialog copies of the borrower and setting made by CopyPropertiesTo, so dialog
		/// edits reach storage only through the final Write; a placeholder row with a null Borrower
		/// starts the dialog with an empty Borrower.
		/// </summary>
		private void UpadteBorrowerCommandExecute()
		{
			if (this.SelectedBorrower == null) { return; }
			Borrower selectedBorrower = new Borrower();
			if (this.SelectedBorrower.Borrower != null)
			{
				this.SelectedBorrower.Borrower.CopyPropertiesTo(selectedBorrower);
			}
			LoanBorrowerSetting setting = new LoanBorrowerSetting();
			this.SelectedBorrower.BorrowerSetting.CopyPropertiesTo(setting);
			EditBorrowerSettingsVM vm = new EditBorrowerSettingsVM(this._entities)
			{
				SelectedBorrower = selectedBorrower,
				StartDate = setting.DateBeginning,
				EndDate = setting.DateEnding,
				AllTime = (setting.DateBeginning == DateTime.MinValue && setting.DateEnding == DateTime.MaxValue),
				IncludeOnCredit = setting.IncludeOnCreditReport,
				ECOACode = setting.M2ECOACode,
				ConsumerInformationIndicator = setting.M2ConsumerInformationIndicator,
				ShowMetro2 = Common.currentSettings.EnableMetro2,
				AlwaysEmail = setting.AlwaysCCBorrowerOnStatements
			};
			bool? result = Common.ShowDialog(() => vm.OwnerWindow = new EditBorrowerSetting(), vm, this._mainWindow);
			if (result != null && result == true)
			{
				setting.IncludeOnCreditReport = vm.IncludeOnCredit;
				setting.BorrowerID = vm.SelectedBorrower.BorrowerID;
				setting.DateBeginning = vm.StartDate;
				setting.DateEnding = vm.EndDate;
				setting.M2ECOACode = vm.ECOACode;
				setting.M2ConsumerInformationIndicator = vm.ConsumerInformationIndicator;
				setting.AlwaysCCBorrowerOnStatements = vm.AlwaysEmail;
				// Writes the copied setting; fields the dialog does not edit, such as IsPrimary
				// and LoanID, keep what CopyPropertiesTo carried over.
				this._entities.Write(setting);
			}
			// Refreshes even after a cancel, which reloads the loan and rebuilds the list either
			// way.
			this.RefreshBorrowerAssignments(true);
		}

		private void DeleteBorrowerCommandExecute()
		{
			if (this.SelectedBorrower == null) { return; }

			// The primary borrower cannot be detached; another must be made primary first.
			if (this.SelectedBorrower.IsPrimary)
			{
				Common.ShowWarningMessage("This is the primary borrower. Set another borrower as the primary before deleting this one.");
				return;
			}

			if (Common.ConfirmMessage("Permanently detach " + this.SelectedBorrower.Display + " from this loan?", "Confirm Delete"))
			{
				IPortfolioAccess portfolio = this._entities;
				// Deletes only the loan-borrower assignment, not the Borrower entity itself.
				portfolio.Delete(this.SelectedBorrower.BorrowerSetting);
				this.RefreshBorrowerAssignments(true);
			}
		}

		private void MakePrimaryBorrowerCommandExecute()
		{
			// Declares the anonymous type with a placeholder value so it can be reassigned below
			// with the real setting ID.
			var prevSelId = new
			{
				Id = Guid.Empty
			};
			if (this.SelectedBorrower == null) { return; }
			// Placeholder rows with no Borrower cannot become primary.
			if (this.SelectedBorrower.IsPrimary || this.SelectedBorrower.Borrower == null) { return; }
			// The loop does not stop at the first match, so every other row marked primary is
			// demoted and written.
			foreach (var item in this.BorrowerSettings)
			{
				if (item.IsPrimary && item != this.SelectedBorrower)
				{
					// Record and stored setting flags are changed together, so the list matches
					// storage without a refresh.
					item.IsPrimary = (item.BorrowerSetting.IsPrimary = false);
					this._entities.Write(item.BorrowerSetting);
				}
			}
			this.SelectedBorrower.IsPrimary = (this.SelectedBorrower.BorrowerSetting.IsPrimary = true);
			this._entities.Write(this.SelectedBorrower.BorrowerSetting);
			prevSelId = new
			{
				Id = this.SelectedBorrower.BorrowerSettingID
			};
			// Reassigning the selection reruns its setter, which recomputes CanBorrowerPrimary;
			// now that IsPrimary is true it becomes false. The list is not rebuilt, so the same
			// record is found.
			this.SelectedBorrower = this.BorrowerSettings.FirstOrDefault((BorrowerSettingsRecord x) => x.BorrowerSettingID == prevSelId.Id);
			this.BorrowerNotes = this.SelectedBorrower.Borrower.Notes;
		}

		/// <summary>
		/// Unlike the borrower refresh this never reloads the loan; it reads whatever _loanVM
		/// already holds.
		/// </summary>
		private void RefreshLenderAssignments()
		{
			this.LenderNotes = null;
			if (!this.HasLoan)
			{
				this.LenderSettings = new List<LenderSettingsRecord>();
				return;
			}
			List<LenderSettingsRecord> results = new List<LenderSettingsRecord>();
			foreach (LoanLenderSetting current in this._loanVM.GetLenderAssignments())
			{
				Lender lender = this._entities.Read<Lender>(current.LenderID);
				// A missing lender keeps its stored LenderID and servicing flag and gets a stub
				// Lender with marker text, so rows built here never have a null Lender.
				if (lender == null)
				{
					LenderSettingsRecord record = new LenderSettingsRecord
					{
						LenderSetting = current,
						LenderID = current.LenderID,
						LenderSettingID = current.LoanLenderID,
						Lender = new Lender
						{
							Company = "RECORD_MISSING",
							PayableTo = "RECORD_MISSING"
						},
						Display = "LENDER_MISSING",
						IsPrimary = current.IsServicingLender
					};
					results.Add(record);
				}
				else
				{
					LenderSettingsRecord record = new LenderSettingsRecord
					{
						LenderSetting = current,
						LenderID = lender.LenderID,
						LenderSettingID = current.LoanLenderID,
						Lender = lender,
						Display = lender.ToString(),
						IsPrimary = current.IsServicingLender
					};
					results.Add(record);
					if (current.IsServicingLender)
					{
						this.LenderNotes = lender.Notes;
					}
				}
			}
			// Rows are ordered by interest start, then by Display, so two lenders starting on the
			// same date appear in name order.
			results = (from item in results
					   orderby item.LenderSetting.InterestBegins, item.Display
					   select item).ToList<LenderSettingsRecord>();
			this.LenderSettings = results;
		}

		public List<LenderSettingsRecord> LenderSettings
		{
			get
			{
				return this._lenderSettings;
			}
			set
			{
				base.SetProperty<List<LenderSettingsRecord>>(() => this.LenderSettings, ref this._lenderSettings, value);
			}
		}

		public LenderSettingsRecord SelectedLender
		{
			get
			{
				return this._selectedLender;
			}
			set
			{
				base.SetProperty<LenderSettingsRecord>(() => this.SelectedLender, ref this._selectedLender, value);
				// Same derivation as SelectedBorrower: a null or already-servicing selection
				// leaves CanLenderPrimary false.
				this.HasLender = (this.SelectedLender != null);
				this.CanLenderPrimary = (this.HasLender && !this.SelectedLender.IsPrimary);
			}
		}

		public bool HasLender
		{
			get
			{
				return this._hasLender;
			}
			set
			{
				base.SetProperty<bool>(() => this.HasLender, ref this._hasLender, value);
			}
		}

		public bool CanLenderPrimary
		{
			get
			{
				return this._canLenderPrimary;
			}
			set
			{
				base.SetProperty<bool>(() => this.CanLenderPrimary, ref this._canLenderPrimary, value);
			}
		}

		private void AddLenderCommandExecute()
		{
			EditLenderSettingVM vm = new EditLenderSettingVM(this._entities);
			// As with borrowers, only an OK result writes anything.
			bool? result = Common.ShowDialog(() => vm.myView = new EditLenderSetting(), vm, this._mainWindow);
			if (result != null && result == true)
			{
				IPortfolioAccess portfolio = this._entities;
				LoanLenderSetting lls = new LoanLenderSetting();
				lls.LenderID = vm.SelectedLender.LenderID;
				lls.InterestBegins = vm.InterestStart;
				lls.IsServicingLender = false;
				lls.InterestEnds = vm.InterestEnd;
				lls.LoanID = this.Loan.LoanID;
				// The dialog works in percent and storage holds a ratio, so 25 becomes 0.25.
				lls.OwnershipRatio = vm.OwnershipPercent / 100.0;
				lls.PurchasePrice = vm.PurchasePrice;
				portfolio.Write(lls);
				// Recalculates the loan from the new lender's interest start; the lender list is
				// not rebuilt here.
				this._entities.calculateLoan(this.Loan.LoanID, vm.InterestStart);
			}
		}

		/// <summary>
		/// Unlike the borrower update, this edits the selected record's setting in place after OK.
		/// </summary>
		private void UpadteLenderCommandExecute()
		{
			if (this.SelectedLender == null) { return; }
			EditLenderSettingVM vm = new EditLenderSettingVM(this._entities)
			{
				SelectedLender = this.SelectedLender.Lender,
				InterestStart = this.SelectedLender.LenderSetting.InterestBegins,
				InterestEnd = this.SelectedLender.LenderSetting.InterestEnds,
				AllTime = (this.SelectedLender.LenderSetting.InterestBegins == DateTime.MinValue && this.SelectedLender.LenderSetting.InterestEnds == DateTime.MaxValue),
				PurchasePrice = this.SelectedLender.LenderSetting.PurchasePrice,
				OwnershipPercent = this.SelectedLender.LenderSetting.OwnershipRatio * 100.0
			};
			// The old start is captured before the dialog so the recalculation can begin at the
			// earlier of the old and new starts. Moving a start later still recomputes the period
			// from the old start.
			var prevStart = this.SelectedLender.LenderSetting.InterestBegins;
			bool? result = Common.ShowDialog(() => vm.myView = new EditLenderSetting(), vm, this._mainWindow);
			if (result != null && result == true)
			{
				this.SelectedLender.LenderSetting.OwnershipRatio = vm.OwnershipPercent / 100.0;
				this.SelectedLender.LenderSetting.LenderID = vm.SelectedLender.LenderID;
				this.SelectedLender.LenderSetting.InterestBegins = vm.InterestStart;
				this.SelectedLender.LenderSetting.InterestEnds = vm.InterestEnd;
				this.SelectedLender.LenderSetting.PurchasePrice = vm.PurchasePrice;
				this._entities.Write(this.SelectedLender.LenderSetting);
			}
			// Runs even when the dialog is cancelled.
			this._entities.calculateLoan(this.Loan.LoanID, Common.MinDate(vm.InterestStart, prevStart));
		}

		private void MakePrimaryLenderCommandExecute()
		{
			var prevSelId = new
			{
				Id = Guid.Empty
			};
			if (this.SelectedLender == null) { return; }
			// Unlike borrowers there is no null-Lender check, since lender placeholder rows carry
			// a stub Lender.
			if (this.SelectedLender.IsPrimary) { return; }
			foreach (var item in this.LenderSettings)
			{
				if (item.IsPrimary && item != this.SelectedLender)
				{
					item.IsPrimary = (item.LenderSetting.IsServicingLender = false);
					this._entities.Write(item.LenderSetting);
				}
			}
			// Setting and row flags are updated together, mirroring
			// MakePrimaryBorrowerCommandExecute, and re-selection below recomputes
			// CanLenderPrimary.
			this.SelectedLender.IsPrimary = (this.SelectedLender.LenderSetting.IsServicingLender = true);
			this._entities.Write(this.SelectedLender.LenderSetting);
			prevSelId = new
			{
				Id = this.SelectedLender.LenderSettingID
			};
			this.SelectedLender = this.LenderSettings.FirstOrDefault((LenderSettingsRecord x) => x.LenderSettingID == prevSelId.Id);
			this.LenderNotes = this.SelectedLender.Lender.Notes;
		}

		/// <summary>
		/// The setter raises no change notification; RefreshSpecialSettings clears and refills the
		/// existing collection instead, and its collection events update the UI. The field must be
		/// non-null before that refresh runs.
		/// </summary>
		public ObservableCollection<LoanSpecialSetting> SpecialSettings
		{
			get
			{
				return this._specialSettings;
			}
			set
			{
				this._specialSettings = value;
			}
		}

		public LoanSpecialSetting SelectedSpecialSettings
		{
			get
			{
				return this._selectedSpecialSettings;
			}
			set
			{
				base.SetProperty<LoanSpecialSetting>(() => this.SelectedSpecialSettings, ref this._selectedSpecialSettings, value);
				// HasSpecialSettings follows the selection being non-null.
				this.HasSpecialSettings = (this.SelectedSpecialSettings != null);
			}
		}

		public bool HasSpecialSettings
		{
			get
			{
				return this._hasSpecialSettings;
			}
			set
			{
				base.SetProperty<bool>(() => this.HasSpecialSettings, ref this._hasSpecialSettings, value);
			}
		}

		private void RefreshSpecialSettings()
		{
			this.SpecialSettings.Clear();
			// ToList takes a snapshot of the settings before they are added one by one.
			this._loanVM.GetLoanSpecialSettings().ToList().ForEach(delegate (LoanSpecialSetting ss)
			{
				this.SpecialSettings.Add(ss);
			});
		}

		/// <summary>
		/// A new setting gets the loan's ID first, then the dialog model fills its fields through
		/// AddToSettings before it is written. The whole loan is then recalculated with no start
		/// date given.
		/// </summary>
		private void AddSpecialCommandExecute()
		{
			SpecialVM vm = new SpecialVM(new ObservableLoanSummary(this._entities, this.Loan));
			bool? result = Common.ShowDialog(() => new SpecialDialog(), vm, this._mainWindow);
			if (result != null && result == true)
			{
				LoanSpecialSetting ss = new LoanSpecialSetting();
				ss.LoanID = this.Loan.LoanID;
				vm.AddToSettings(ss);
				this._entities.Write(ss);
				this._entities.calculateLoan(this.Loan.LoanID);
			}
		}

		private void ModifySpecialCommandExecute()
		{
			if (this.SelectedSpecialSettings == null) { return; }
			// The dialog model is built from the selected setting, and on OK AddToSettings writes
			// its values back into that same object before it is saved.
			SpecialVM vm = new SpecialVM(this.SelectedSpecialSettings, new ObservableLoanSummary(this._entities, this.Loan));
			bool? result = Common.ShowDialog(() => new SpecialDialog(), vm, this._mainWindow);
			if (result != null && result == true)
			{
				vm.AddToSettings(this.SelectedSpecialSettings);
				this._entities.Write(this.SelectedSpecialSettings);
				this._entities.calculateLoan(this.Loan.LoanID);
			}
		}

		private void DeleteSpecialCommandExecute()
		{
			if (this.SelectedSpecialSettings == null) { return; }

			if (!Common.ConfirmMessage("Permanently delete the " + this.SelectedSpecialSettings.ToString() + " setting from this loan?", "Confirm Delete"))
			{ return; }

			// After the delete the loan is recalculated; SpecialSettings is not refilled here.
			this._entities.Delete(this.SelectedSpecialSettings);
			this._entities.calculateLoan(this.Loan.LoanID);
		}

		public bool AllowExpenses
		{
			get {return _allowExpenses;}
			set {base.SetProperty<bool>(() => this.AllowExpenses, ref this._allowExpenses, value);}
		}
}
}
