/*
 * Lists the inventory items held in the portfolio and lets the user add, edit or delete them
 * through a dialog, or sell a selection by opening a new loan for it. A string parameter sent
 * through DoSomething picks the action. Each action that writes to the portfolio reloads the list
 * so the bound view shows what is stored. Setting SelectedItems recomputes HasSelection, which
 * sets CanSell, so the three always agree. CreateLoan depends on the choices built in the
 * constructor, and MyView is the owner of every dialog and wizard opened here.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface;
using MoneylenderInterface.Inventory;
using MoneylenderInterface.NewLoan;
using MoneylenderInterface.ViewModels.Wizards;
using Evlatia;
using MineDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

public class InventoryViewModel : HLKGPSWVGSWJVMZMDBJH
{
	private IPortfolioAccess portfolio;

	/// <summary>
	/// Owner of the dialogs and wizards; it stays null until the view assigns it through MyView.
	/// </summary>
	private Window myView;

	private List<InventoryItem> selectedItems;

	private List<InventoryItem> inventoryItems;

	private bool hasSelection;

	private bool canSell;

	private List<JBGSMVRDDNDLKXSCGZQX> newLoanChoices;

	private JBGSMVRDDNDLKXSCGZQX newLoanChoice;

	private SWCVJZWQLKGVMCPWLTNN doSomethingCommand;

	public Window MyView
	{
		get
		{
			return myView;
		}
		set
		{
			myView = value;
		}
	}

	/// <summary>
	/// Leaves portfolio and both lists unset; only the other constructor loads inventory and loan
	/// choices.
	/// </summary>
	public InventoryViewModel()
	{
	}

	public InventoryViewModel(IPortfolioAccess portfolioAccess)
	{
		portfolio = portfolioAccess;
		LoadInventory();
		// The four built-in choices come first in fixed order and carry a one-letter string key,
		// so the indices 0 to 3 in the switch below match them. Saved templates follow, sorted by
		// MWNVZQWDGBBNLLSVCFCZ, and carry the template object itself.
		List<JBGSMVRDDNDLKXSCGZQX> list = new List<JBGSMVRDDNDLKXSCGZQX>();
		list.Add(new JBGSMVRDDNDLKXSCGZQX("Amortized Loan", "a"));
		list.Add(new JBGSMVRDDNDLKXSCGZQX("Payday/Cash/Title", "p"));
		list.Add(new JBGSMVRDDNDLKXSCGZQX("Line of Credit", "l"));
		list.Add(new JBGSMVRDDNDLKXSCGZQX("Informal Loan", "i"));
		foreach (NewLoanTemplate item in (from anon in ((IDataConnector)portfolioAccess).Read<NewLoanTemplate>()
			orderby anon.MWNVZQWDGBBNLLSVCFCZ()
			select anon).ToList())
		{
			list.Add(new JBGSMVRDDNDLKXSCGZQX(item.MWNVZQWDGBBNLLSVCFCZ(), item));
		}
		NewLoanChoices = list;
		// Preselects the built-in choice matching the wizard in the current settings; any other
		// value leaves NewLoanChoice null, and CreateLoan then does nothing until the user picks
		// one.
		switch (MoneylenderInterface.Common.currentSettings.FKBFSRZNBGXTJHNXNPDM())
		{
		default:
			return;
		case LoanWizards.Amortized:
			NewLoanChoice = list[0];
			return;
		case LoanWizards.CashAdvance:
			NewLoanChoice = list[1];
			return;
		case LoanWizards.LineOfCredit:
			NewLoanChoice = list[2];
			return;
		case LoanWizards.Informal:
			NewLoanChoice = list[3];
			return;
		}
	}

	public List<InventoryItem> SelectedItems
	{
		get
		{
			return selectedItems;
		}
		set
		{
			// HasSelection is derived after storing: null or an empty list give false, and two
			// selected items give true.
			HNBTTLPQKJWQZPNWRKRT(() => SelectedItems, ref selectedItems, value);
			HasSelection = SelectedItems != null && SelectedItems.Count > 0;
		}
	}

	public List<InventoryItem> InventoryItems
	{
		get
		{
			return inventoryItems;
		}
		set
		{
			HNBTTLPQKJWQZPNWRKRT(() => InventoryItems, ref inventoryItems, value);
		}
	}

	public bool HasSelection
	{
		get
		{
			return hasSelection;
		}
		set
		{
			HNBTTLPQKJWQZPNWRKRT(() => HasSelection, ref hasSelection, value);
			// CanSell mirrors HasSelection, so any non-empty selection enables selling.
			CanSell = HasSelection;
		}
	}

	public bool CanSell
	{
		get
		{
			return canSell;
		}
		set
		{
			HNBTTLPQKJWQZPNWRKRT(() => CanSell, ref canSell, value);
		}
	}

	public List<JBGSMVRDDNDLKXSCGZQX> NewLoanChoices
	{
		get
		{
			return newLoanChoices;
		}
		set
		{
			HNBTTLPQKJWQZPNWRKRT(() => NewLoanChoices, ref newLoanChoices, value);
		}
	}

	public JBGSMVRDDNDLKXSCGZQX NewLoanChoice
	{
		get
		{
			return newLoanChoice;
		}
		set
		{
			HNBTTLPQKJWQZPNWRKRT(() => NewLoanChoice, ref newLoanChoice, value);
		}
	}

	private void LoadInventory()
	{
		// Replaces the whole list from storage through the property rather than patching it,
		// ordered by RGGLXXLRVBCWLDVWFDNQ and then CCCKWNQHGSBMHKBJJSDZ.
		InventoryItems = (from anon in ((IDataConnector)portfolio).Read<InventoryItem>()
			orderby anon.RGGLXXLRVBCWLDVWFDNQ(), anon.CCCKWNQHGSBMHKBJJSDZ()
			select anon).ToList();
	}

	public SWCVJZWQLKGVMCPWLTNN DoSomething
	{
		get
		{
			// Built on first read and then reused, so every binding gets the same command
			// instance.
			if (doSomethingCommand == null)
			{
				doSomethingCommand = new SWCVJZWQLKGVMCPWLTNN(ExecuteCommand);
			}
			return doSomethingCommand;
		}
	}

	private void ExecuteCommand(object parameter)
	{
		// Any text other than the four known ones does nothing; a parameter that is not a string
		// throws InvalidCastException at the cast.
		string text = (string)parameter;
		if (text == "ItemNew")
		{
			AddItem();
		}
		else if (text == "ItemEdit")
		{
			EditItem();
		}
		else if (text == "ItemDelete")
		{
			DeleteItem();
		}
		else if (text == "CreateLoan")
		{
			CreateLoan();
		}
	}

	private void AddItem()
	{
		InventoryItem inventoryItem = new InventoryItem();
		// New items start dated today and are written only when the dialog returns true, so
		// cancelling stores nothing.
		inventoryItem.MWHXZDCGKSFKBJXTWXTS(DateTime.Today);
		InventoryItem inventoryItem2 = inventoryItem;
		if (new InventoryItemDialog
		{
			Owner = MyView,
			DataContext = inventoryItem2
		}.ShowDialog() == true)
		{
			((IDataConnector)portfolio).Write(inventoryItem2);
			LoadInventory();
		}
	}

	private void EditItem()
	{
		if (SelectedItems != null && SelectedItems.Count >= 1)
		{
			// The dialog is bound to a fresh InventoryItem filled by LSFPCCGCSSQWXTXQTDKP from the
			// first selected item, not to the listed item itself, and that fresh object is what
			// gets written. Only the first item of a multiple selection is edited.
			InventoryItem inventoryItem = new InventoryItem();
			Evlatia.Common.LSFPCCGCSSQWXTXQTDKP(SelectedItems[0], inventoryItem);
			if (new InventoryItemDialog
			{
				Owner = MyView,
				DataContext = inventoryItem
			}.ShowDialog() == true)
			{
				((IDataConnector)portfolio).Write(inventoryItem);
				LoadInventory();
			}
		}
	}

	private void DeleteItem()
	{
		// Only the first selected item is deleted, and only if the prompt returns true; because of
		// the short-circuit &&, the prompt is not shown when nothing is selected.
		if (SelectedItems != null && SelectedItems.Count >= 1 && MoneylenderInterface.Common.QDMBWKPXTFFMLNMFJQWF("Permanently delete " + SelectedItems[0].CCCKWNQHGSBMHKBJJSDZ() + " from inventory?", "Confirm Delete"))
		{
			((IDataConnector)portfolio).Delete(SelectedItems[0]);
			LoadInventory();
		}
	}

	private void CreateLoan()
	{
		// With no loan type chosen, nothing happens and the sale dialog does not open.
		if (NewLoanChoice == null)
		{
			return;
		}
		// The sale price starts as the sum of RTWWZSNRMKNSPVPJBKZH over all selected items, and
		// the description is the first item's CCCKWNQHGSBMHKBJJSDZ; with three items it becomes,
		// for example, "Chair and 2 more".
		PurchaseWithDownPaymentVM purchaseWithDownPaymentVM = new PurchaseWithDownPaymentVM
		{
			Description = SelectedItems[0].CCCKWNQHGSBMHKBJJSDZ(),
			SalePrice = SelectedItems.Sum((InventoryItem anon) => anon.RTWWZSNRMKNSPVPJBKZH())
		};
		if (SelectedItems.Count > 1)
		{
			PurchaseWithDownPaymentVM purchaseWithDownPaymentVM2 = purchaseWithDownPaymentVM;
			string description = purchaseWithDownPaymentVM.Description;
			int count = SelectedItems.Count - 1;
			purchaseWithDownPaymentVM2.Description = description + " and " + count + " more";
		}
		// Any result other than true, whether cancel or close, ends here before a loan is created.
		if (new PurchaseWithDownPayment
		{
			DataContext = purchaseWithDownPaymentVM,
			Owner = MyView
		}.ShowDialog() != true)
		{
			return;
		}
		// Stays Guid.Empty unless a wizard returns a loan id; if it is still empty at the check
		// below, nothing more is saved.
		Guid empty = Guid.Empty;
		// Built-in choices hold a string key and saved choices hold a NewLoanTemplate, so the
		// runtime type of that value picks the branch.
		if (NewLoanChoice.RLSDVSRHQNZQPNTJBWBV().GetType() == typeof(string))
		{
			// For a built-in type, LSFPCCGCSSQWXTXQTDKP fills a fresh template from the current
			// settings. The financed amount from the sale dialog then goes to four setters, and
			// the wizard matching the key opens.
			NewLoanTemplate newLoanTemplate = new NewLoanTemplate();
			Evlatia.Common.LSFPCCGCSSQWXTXQTDKP(MoneylenderInterface.Common.currentSettings, newLoanTemplate);
			newLoanTemplate.LVKPNRRBSDSWMCTVFSNG(purchaseWithDownPaymentVM.Financing);
			newLoanTemplate.SDMLTFCZNSMNKCLJHFRB(purchaseWithDownPaymentVM.Financing);
			newLoanTemplate.MKBLGLKHPPCMXTRJRNGM(purchaseWithDownPaymentVM.Financing);
			newLoanTemplate.XNSCGKWRDWMGTXRCWFJF(purchaseWithDownPaymentVM.Financing);
			switch ((string)NewLoanChoice.RLSDVSRHQNZQPNTJBWBV())
			{
			case "a":
				empty = MoneylenderInterface.ViewModels.Wizards.WizardManager.NewAmortizedLoanWizard(portfolio, MyView, newLoanTemplate);
				break;
			case "p":
				empty = MoneylenderInterface.ViewModels.Wizards.WizardManager.NewCashAdvanceWizard(portfolio, MyView, newLoanTemplate);
				break;
			case "l":
				empty = MoneylenderInterface.ViewModels.Wizards.WizardManager.NewLineOfCreditWizard(portfolio, MyView, newLoanTemplate);
				break;
			case "i":
				empty = MoneylenderInterface.ViewModels.Wizards.WizardManager.NewInformalLoanWizard(portfolio, MyView, newLoanTemplate);
				break;
			}
		}
		else
		{
			// A saved template is used directly, so the four Financing setters change the same
			// object that NewLoanChoice holds; RDRZJDZXGTNFWQFKLJMB picks the wizard.
			NewLoanTemplate newLoanTemplate2 = NewLoanChoice.RLSDVSRHQNZQPNTJBWBV() as NewLoanTemplate;
			newLoanTemplate2.LVKPNRRBSDSWMCTVFSNG(purchaseWithDownPaymentVM.Financing);
			newLoanTemplate2.SDMLTFCZNSMNKCLJHFRB(purchaseWithDownPaymentVM.Financing);
			newLoanTemplate2.MKBLGLKHPPCMXTRJRNGM(purchaseWithDownPaymentVM.Financing);
			newLoanTemplate2.XNSCGKWRDWMGTXRCWFJF(purchaseWithDownPaymentVM.Financing);
			LoanWizards loanWizards = newLoanTemplate2.RDRZJDZXGTNFWQFKLJMB();
			switch (loanWizards)
			{
			case LoanWizards.Amortized:
				empty = MoneylenderInterface.ViewModels.Wizards.WizardManager.NewAmortizedLoanWizard(portfolio, MyView, newLoanTemplate2);
				break;
			case LoanWizards.CashAdvance:
				empty = MoneylenderInterface.ViewModels.Wizards.WizardManager.NewCashAdvanceWizard(portfolio, MyView, newLoanTemplate2);
				break;
			case LoanWizards.LineOfCredit:
				empty = MoneylenderInterface.ViewModels.Wizards.WizardManager.NewLineOfCreditWizard(portfolio, MyView, newLoanTemplate2);
				break;
			case LoanWizards.Informal:
				empty = MoneylenderInterface.ViewModels.Wizards.WizardManager.NewInformalLoanWizard(portfolio, MyView, newLoanTemplate2);
				break;
			}
		}
		// Everything below runs only when a wizard returned a non-empty loan id.
		if (!Guid.Empty.Equals(empty))
		{
			CachedLoanData xBZPXNHZQQRJGDNGPPJR = new CachedLoanData(portfolio, empty);
			// The record returned by KMCWVLRKKRBQLZVLLVMD gets the names of all sold items joined
			// by "; ", such as "Chair; Table", and is written.
			xBZPXNHZQQRJGDNGPPJR.KMCWVLRKKRBQLZVLLVMD().DNSGLZQLWTLTWRTQDPSG(string.Join("; ", from anon in SelectedItems
				select anon.CCCKWNQHGSBMHKBJJSDZ()));
			((IDataConnector)portfolio).Write(xBZPXNHZQQRJGDNGPPJR.KMCWVLRKKRBQLZVLLVMD());
			// The down payment is recorded twice, both times tied to the new loan id and to
			// KGMNQGDMPBHCMXTHVXCD of the loan record: once as a LoanPrincipalSetting labelled
			// "Down Payment" and once as a Payment of type Interest for the same amount.
			LoanPrincipalSetting loanPrincipalSetting = new LoanPrincipalSetting();
			loanPrincipalSetting.XHKRHVQTNQGLHMQZMDMJ(purchaseWithDownPaymentVM.DownPayment);
			loanPrincipalSetting.PCTZHPKCLVQDHWDMQPLC(xBZPXNHZQQRJGDNGPPJR.KMCWVLRKKRBQLZVLLVMD().KGMNQGDMPBHCMXTHVXCD());
			loanPrincipalSetting.FNJQVTZBWZKNXPXKBTMS("Down Payment");
			loanPrincipalSetting.HGFXCVCWVWCFDBFLBKHR(value: false);
			loanPrincipalSetting.XCRSBHJVDXWRTNWPBLLS(empty);
			LoanPrincipalSetting loanPrincipalSetting2 = loanPrincipalSetting;
			((IDataConnector)portfolio).Write(loanPrincipalSetting2);
			Payment payment = new Payment();
			payment.LRBZTSMCWQZRJXWQHQGC(purchaseWithDownPaymentVM.DownPayment);
			payment.WWHMKGNBRHQLCZDXGSQH("Down Payment");
			payment.TCFXDWMTTPWDXKNVBLWF(empty);
			payment.SKPLHHFPSSNBMGNRWGHC(xBZPXNHZQQRJGDNGPPJR.KMCWVLRKKRBQLZVLLVMD().KGMNQGDMPBHCMXTHVXCD());
			payment.ZBCBJZBVTZFKJTFJPWTP(PaymentTypes.Interest);
			Payment payment2 = payment;
			((IDataConnector)portfolio).Write(payment2);
			// The first lender setting that satisfies ZBXQGDGJJPKHTKSZBCDF gets 1.0 and the sum of
			// TWJNJSHBPCKSLDGRFBPJ over the selected items, then it is written.
			LoanLenderSetting loanLenderSetting = xBZPXNHZQQRJGDNGPPJR.TBRDNXVTTNLHNFNNBFMB().FirstOrDefault((LoanLenderSetting anon) => anon.ZBXQGDGJJPKHTKSZBCDF());
			loanLenderSetting.JRGMZDTNFCJJVZHBSXJH(1.0);
			loanLenderSetting.LSVXWRCZJMBTJXHJZXZV(SelectedItems.Sum((InventoryItem anon) => anon.TWJNJSHBPCKSLDGRFBPJ()));
			((IDataConnector)portfolio).Write(loanLenderSetting);
			// Each sold item is stamped with the loan's KGMNQGDMPBHCMXTHVXCD, the same total sale
			// price, a true flag and the loan id, then written back.
			foreach (InventoryItem selectedItem in SelectedItems)
			{
				selectedItem.HPMBXPDHRKPRLDDJSBTR(xBZPXNHZQQRJGDNGPPJR.KMCWVLRKKRBQLZVLLVMD().KGMNQGDMPBHCMXTHVXCD());
				selectedItem.JGQDDHZPMXJSCDBMBJKJ(purchaseWithDownPaymentVM.SalePrice);
				selectedItem.FJZTJLHMFWHMBZCCLJFM(value: true);
				selectedItem.FGSXBWNTKRWZGRTZVXMX(empty);
				((IDataConnector)portfolio).Write(selectedItem);
			}
			// A note dated now records the sale, down payment and financed amounts.
			// MPXXJSLKLDPSDWHKFBGN runs before the note is written and DJKQJZMTHWGZDWFMJWVZ after.
			// The loan is then recalculated and noted as new, and the inventory is reloaded.
			QuickNote quickNote = new QuickNote();
			quickNote.HMHKBKLSPQVTTFRXDCCM(empty);
			quickNote.SQHFWQGQHSCKVVNHFJJP(DateTime.Now);
			quickNote.GFVXWPNSQHVRLVPBPVWK(value: false);
			quickNote.RQZXBHHCHFRVKDQWQZDG(purchaseWithDownPaymentVM.Description + " sold from inventory.");
			quickNote.LHFHHLMSVKPNRDSCGDHD("Item(s) sold for " + MoneylenderInterface.Common.LGTMTDGPJXWSQVMBVSCG(purchaseWithDownPaymentVM.SalePrice) + "\r\nDown payment of " + MoneylenderInterface.Common.LGTMTDGPJXWSQVMBVSCG(purchaseWithDownPaymentVM.DownPayment) + "\r\nAmount financed: " + MoneylenderInterface.Common.LGTMTDGPJXWSQVMBVSCG(purchaseWithDownPaymentVM.Financing));
			QuickNote quickNote2 = quickNote;
			quickNote2.MPXXJSLKLDPSDWHKFBGN();
			((IDataConnector)portfolio).Write(quickNote2);
			quickNote2.DJKQJZMTHWGZDWFMJWVZ(portfolio);
			portfolio.calculateLoan(empty);
			portfolio.NoteNewLoan(empty);
			LoadInventory();
		}
	}
}
