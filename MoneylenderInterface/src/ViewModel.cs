/*
 * Lists inventory items and lets the user add, edit and delete them, or sell selected items,
 * either by financing them with a new loan or by tagging one item to the loan passed in. The
 * constructor loads the inventory and builds the loan-type choices: four fixed entries carrying
 * string codes, followed by saved templates sorted by name. Commands arrive as string parameters
 * through one RelayCommand and are dispatched to private actions, and each action that writes data
 * reloads the list. Selection changes cascade through HasSelection, CanSell and CanApplyExisting
 * so the view can enable its actions.
 */
using System;
using System.Collections.Generic;
using MineDex;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface;
using MoneylenderInterface.Inventory;
using MoneylenderInterface.NewLoan;
using MoneylenderInterface.ViewModels.Wizards;
using System.Linq;
using System.Windows;

public class InventoryListViewModel : ObservableObject {
	IPortfolioAccess _pa;
	Window _myview;
	public Window MyView { get => _myview; set => _myview = value; }

	Loan _loan;
	/// <summary>
	/// Null when no loan was supplied, which keeps CanApplyExisting false. Its setter raises no
	/// notification and recomputes nothing.
	/// </summary>
	Loan SelectedLoan
	{
		get { return _loan; }
		set { _loan = value; }
	}

	List<InventoryItem> _selectedItems;
	List<InventoryItem> _inventoryItems;
	bool _hasSelection;
	bool _canSell;
	bool _canApplyExisting;
	List<NamedValue> _newLoanChoices;
	NamedValue _newLoanChoice;
	RelayCommand _doSomething;


	public InventoryListViewModel() { }

	public InventoryListViewModel(IPortfolioAccess pa, Loan selectedLoan)
	{
		this._pa = pa;
		this.SelectedLoan = selectedLoan;
		this.LoadInventory();
		List<NamedValue> choices = new List<NamedValue>();
		choices.Add(new NamedValue("Amortized Loan", "a"));
		choices.Add(new NamedValue("Payday/Cash/Title", "p"));
		choices.Add(new NamedValue("Line of Credit", "l"));
		choices.Add(new NamedValue("Informal Loan", "i"));

		// Templates are appended after the four fixed entries, so indices 0 to 3 below always
		// refer to the fixed choices.
		foreach (NewLoanTemplate n in pa.Read<NewLoanTemplate>().OrderBy(t=>t.Name)) {
			choices.Add(new NamedValue(n.Name, n));
		}

		this.NewLoanChoices = choices;

		// For any other DefaultWizard value, NewLoanChoice stays null, and CreateLoan returns at
		// once until the user picks a choice.
		switch (MoneylenderInterface.Common.currentSettings.DefaultWizard) {
			case LoanWizards.Amortized:
				this.NewLoanChoice = choices[0];
				break;
			case LoanWizards.Cash:
				this.NewLoanChoice = choices[1];
				break;
			case LoanWizards.Revolving:
				this.NewLoanChoice = choices[2];
				break;
			case LoanWizards.Informal:
				this.NewLoanChoice = choices[3];
				break;
		}
	}

	public List<InventoryItem> SelectedItems
	{
		get { return _selectedItems; }
		set {
			base.SetAndRaiseIfChanged(() => SelectedItems, ref _selectedItems, value);
			// Both a null list and an empty list count as no selection. The change then flows
			// through HasSelection into CanSell and then CanApplyExisting.
			this.HasSelection = SelectedItems != null && SelectedItems.Count > 0;
		}
	}

	public List<InventoryItem> InventoryItems
	{
		get { return _inventoryItems; }
		set {
			base.SetAndRaiseIfChanged(() => InventoryItems, ref _inventoryItems, value);
		}
	}

	public bool HasSelection
	{
		get { return _hasSelection; }
		set {
			base.SetAndRaiseIfChanged(() => HasSelection, ref _hasSelection, value);
			this.CanSell = this.HasSelection;
		}
	}

	public bool CanSell
	{
		get { return _canSell; }
		set {
			base.SetAndRaiseIfChanged(() => CanSell, ref _canSell, value);
			// SelectedLoan is read at the moment the selection changes, so a later change to
			// SelectedLoan alone does not update this flag.
			this.CanApplyExisting = this.CanSell && SelectedLoan != null;
		}
	}

	public bool CanApplyExisting
	{
		get { return _canApplyExisting; }
		set {
			base.SetAndRaiseIfChanged(() => CanApplyExisting, ref _canApplyExisting, value);
		}
	}

	public List<NamedValue> NewLoanChoices
	{
		get { return _newLoanChoices; }
		set {
			base.SetAndRaiseIfChanged(() => NewLoanChoices, ref _newLoanChoices, value);
		}
	}

	public NamedValue NewLoanChoice
	{
		get { return _newLoanChoice; }
		set {
			base.SetAndRaiseIfChanged(() => NewLoanChoice, ref _newLoanChoice, value);
		}
	}

	void LoadInventory()
	{
		// Sorting on IsSold puts false before true, so unsold items come first; within each group,
		// items are ordered by description.
		this.InventoryItems = _pa.Read<InventoryItem>().OrderBy(t => t.IsSold).ThenBy(t => t.Description).ToList();
	}

	public RelayCommand DoSomething
	{
		get {
			// Created on first access and then reused for every later binding.
			if (_doSomething == null) {
				_doSomething = new RelayCommand(ExecuteCommand);
			}
			return _doSomething;
		}
	}

	void ExecuteCommand(Object o)
	{
		// Strings that match no case are ignored; a null parameter also matches none.
		switch ((String)o) {
			case "ItemNew":
				this.AddItem();
				break;
			case "ItemEdit":
				this.EditItem();
				break;
			case "ItemDelete":
				this.DeleteItem();
				break;
			case "CreateLoan":
				this.CreateLoan();
				break;
			case "ApplyExisting":
				this.ApplyExisting();
				break;
		}
	}

	void AddItem()
	{
		InventoryItem ii = new InventoryItem();
		// A new item's acquisition date defaults to today before the dialog opens.
		ii.DateAcquired = DateTime.Today;
		if (MoneylenderInterface.Common.ShowDialog(() => new InventoryItemDialog(), ii, this.MyView) == true) {
			_pa.Write(ii);
			this.LoadInventory();
		}
	}

	void EditItem()
	{
		if (SelectedItems != null && SelectedItems.Count >= 1) {
			// The dialog edits a copy, so cancelling leaves the listed item untouched; only the
			// first selected item is edited.
			InventoryItem ii = new InventoryItem();
			Evlatia.Common.CopyValues(SelectedItems[0], ii);
			if (MoneylenderInterface.Common.ShowDialog(() => new InventoryItemDialog(), ii, this.MyView) == true) {
				_pa.Write(ii);
				this.LoadInventory();
			}
		}
	}

	void DeleteItem()
	{
		if (SelectedItems != null && SelectedItems.Count >= 1) {
			// Only the first selected item is deleted, even when several are selected.
			if (MoneylenderInterface.Common.ShowMessage("Permanently delete " + SelectedItems[0].Description + " from inventory?", "Confirm Delete") == false) {
				return;
			}
			_pa.Delete(SelectedItems[0]);
			this.LoadInventory();
		}
		
	}

	void CreateLoan()
	{
		if (NewLoanChoice == null) {
			return;
		}
		// Description comes from the first item, and the sale price is the sum of target prices;
		// for example, items at 100, 200 and 50 give 350 and "X and 2 more".
		PurchaseWithDownPaymentVM vm = new PurchaseWithDownPaymentVM() {
			Description = this.SelectedItems[0].Description,
			SalePrice=this.SelectedItems.Sum(t=>t.TargetSalePrice)
		};
		if (SelectedItems.Count > 1) {
			vm.Description = vm.Description + " and " + (SelectedItems.Count - 1).ToString() + " more";
		}
		// Anything other than true, including a null result, abandons the sale before any loan
		// exists.
		if (MoneylenderInterface.Common.ShowDialog(() => new PurchaseWithDownPayment(), vm, this.MyView) != true) {
			return;
		}
		Guid l = Guid.Empty;
		// A string value marks one of the fixed choices, whose template is built from a copy of
		// the current settings.
		if (NewLoanChoice.Value.GetType() == typeof(String)) {
			NewLoanTemplate basisTemplate = new NewLoanTemplate();
			Evlatia.Common.CopyValues(MoneylenderInterface.Common.currentSettings, basisTemplate);

			// The financing amount goes into every wizard's amount field, so whichever wizard runs
			// starts from it.
			basisTemplate.AmortizedPrincipalAmount = vm.Financing;
			basisTemplate.LineFirstDraw = vm.Financing;
			basisTemplate.InformalAmount = vm.Financing;
			basisTemplate.CashAmount = vm.Financing;

			switch ((String)NewLoanChoice.Value) {
				case "a":
					l = WizardManager.CreateAmortizedLoan(_pa, this.MyView, basisTemplate);
					break;
				case "p":
					l = WizardManager.CreatePaydayLoan(_pa, this.MyView, basisTemplate);
					break;
				case "l":
					l = WizardManager.CreateLineOfCreditLoan(_pa, this.MyView, basisTemplate);
					break;
				case "i":
					l = WizardManager.CreateInformalLoan(_pa, this.MyView, basisTemplate);
					break;
			}
		}
		else {
			// A saved template is used as is, so the financing amounts are written onto the object
			// held in NewLoanChoices itself.
			NewLoanTemplate basisTemplate = NewLoanChoice.Value as NewLoanTemplate;

			basisTemplate.AmortizedPrincipalAmount = vm.Financing;
			basisTemplate.LineFirstDraw = vm.Financing;
			basisTemplate.InformalAmount = vm.Financing;
			basisTemplate.CashAmount = vm.Financing;

			switch (basisTemplate.BaseWizard) {
				case LoanWizards.Amortized:
					l = WizardManager.CreateAmortizedLoan(_pa, this.MyView, basisTemplate);
					break;
				case LoanWizards.Cash:
					l = WizardManager.CreatePaydayLoan(_pa, this.MyView, basisTemplate);
					break;
				case LoanWizards.Revolving:
					l = WizardManager.CreateLineOfCreditLoan(_pa, this.MyView, basisTemplate);
					break;
				case LoanWizards.Informal:
					l = WizardManager.CreateInformalLoan(_pa, this.MyView, basisTemplate);
					break;
			}
		}
		// The id stays empty when no case matches or the wizard yields no loan; nothing has been
		// written at that point.
		if (Guid.Empty == l) {
			return;
		}

		// The down payment is recorded twice, both dated at the loan's origination: as a principal
		// entry that is not disbursed, and as a principal-only payment.
		LoanData loan = new LoanData(_pa, l);
		loan.Loan.Collateral = String.Join("; ", this.SelectedItems.Select(t=>t.Description));
		_pa.Write( loan.Loan);
		
		LoanPrincipalSetting p = new LoanPrincipalSetting();
		p.PrincipalAmount = vm.DownPayment;
		p.DatePaid = loan.Loan.OriginationDate;
		p.Description = "Down Payment";
		p.ShouldDisburse = false;
		p.LoanID = l; 
		_pa.Write(p);

		Payment newP = new Payment();
		newP.Amount = vm.DownPayment;
		newP.Description = "Down Payment";
		newP.LoanID = l;
		newP.PaymentDate = loan.Loan.OriginationDate;
		newP.PaymentType = PaymentTypes.PrincipalOnly;
		
		_pa.Write( newP);

		LoanLenderSetting lsetting = loan.LenderSettings.FirstOrDefault(t => t.IsServicingLender);
		lsetting.OwnershipRatio = 1;
		// The servicing lender owns the loan outright, and its purchase price is the summed cost
		// basis of the sold items.
		lsetting.PurchasePrice = this.SelectedItems.Sum(t => t.CostBasis);
		_pa.Write(lsetting);

		foreach (InventoryItem i in this.SelectedItems) {
			i.DateSold = loan.Loan.OriginationDate;
			// Each item records the full combined sale price, not a share of it; two items sold
			// for 350 would each store 350.
			i.ActualSalePrice = vm.SalePrice;
			i.IsSold = true;
			i.SoldUnderLoanID = l;
			_pa.Write(i);
		}

		// The note text summarizes the sale price, the down payment and the amount financed in
		// currency format.
		var quickNote = new QuickNote {LoanID = l, NoteDate = DateTime.Now, Reminder = false, Title = vm.Description + " sold from inventory.", Text = "Item(s) sold for " + MoneylenderInterface.Common.ToCurrencyFormat(vm.SalePrice) + "\r\nDown payment of " + MoneylenderInterface.Common.ToCurrencyFormat(vm.DownPayment) + "\r\nAmount financed: " + MoneylenderInterface.Common.ToCurrencyFormat(vm.Financing) };
		quickNote.sync_from_raw();
		_pa.Write(quickNote);
		quickNote.SaveExtraBinaryData(_pa);

		// The loan is recalculated only after all of its records are written; then the new loan is
		// noted and the list is refreshed.
		_pa.calculateLoan(l);
		_pa.NoteNewLoan(l);

		this.LoadInventory();
	}

	void ApplyExisting()
	{
		if (SelectedItems == null || SelectedItems.Count < 1) {
			return;
		}

		// Only the first selected item is tagged, and SelectedLoan is used without a null check.
		if (MoneylenderInterface.Common.ShowMessage("Mark " + SelectedItems[0].Description + " as sold under loan " + SelectedLoan.AccountNumber + "?", "Confirm Delete") == false) {
			return;
		}

		LoanData l = new LoanData(_pa, SelectedLoan);

		SelectedItems[0].DateSold = SelectedLoan.OriginationDate;
		// The sale price is the sum of the loan's principal amounts; for example, entries of 1000
		// and 250 give 1250.
		SelectedItems[0].ActualSalePrice = l.Principal.Sum(t => t.PrincipalAmount);
		SelectedItems[0].IsSold = true;
		SelectedItems[0].SoldUnderLoanID = SelectedLoan.LoanID;
		_pa.Write(SelectedItems[0]);

		var quickNote = new QuickNote { LoanID = SelectedLoan.LoanID, NoteDate = DateTime.Now, Reminder = false, Title = SelectedItems[0].Description + " sold from inventory.", Text = SelectedItems[0].Description + " from inventory has been tagged to this loan with a sale price of " + MoneylenderInterface.Common.ToCurrencyFormat(SelectedItems[0].ActualSalePrice) + "." };
		quickNote.sync_from_raw();
		_pa.Write(quickNote);
		quickNote.SaveExtraBinaryData(_pa);

		this.LoadInventory();
	}
}
