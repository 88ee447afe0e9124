/*
 * Holds one portfolio's loans for the admin view in three layers: a keyed store of every loan, the
 * filtered and sorted VisibleLoans list, and VisibleItems, the row controls actually shown.
 * ApplyCollection builds the store and applies a filter. AddLoan, DeleteLoan and ReRenderLoan
 * apply per-loan changes on the UI dispatcher. Each assignment to VisibleLoans re-sorts, rebuilds
 * VisibleItems and updates ZeroLoans, so in-place edits are followed by assigning the list to
 * itself. Selection is kept both as SelectedItem/SelectedLoan and as the SelectedLoans collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Controls;
using MineDex;

namespace Moneylender3.Admin
{
	public class DataModel : NotificationHelper
	{
		public delegate void SelectedLoanChangedEventHandler(Loan loan);
		public event SelectedLoanChangedEventHandler SelectedLoanChanged;
		public event System.EventHandler PortfolioClosed;

		public MoneylenderEntities3.IPortfolioAccess PortfolioItem;

		private string[] Filter;
		private List<Loan> visibleLoans;
		private List<LoanListItem> visibleItems;
		/// <summary>
		/// 0 sorts by LoanAccountNumber; n &gt; 0 picks the nth entry of the semicolon-separated
		/// VisibleColumns.
		/// </summary>
		private int LoanOrder;
		private bool LoanOrderInverted;
		private bool zeroLoans;
		private LoanListItem selectedItem;
		private Loan selectedLoan;

		public DataModel() { ; }
		public DataModel(MoneylenderEntities3.IPortfolioAccess portfolioItem)
		{
			PortfolioItem = portfolioItem;
			// Only this constructor subscribes, so only then does removing a loan from
			// SelectedLoans clear its IsSelected flag.
			SelectedLoans.CollectionChanged += CollectionChange;
		}
		private void CollectionChange(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove)
				foreach (Loan loan in e.OldItems)
					loan.IsSelected = false;
		}
		public void ReRenderLoan(System.Guid portfolioLoanID)
		{
			// Invoke runs the body synchronously on the UI thread, so a caller on another thread
			// blocks until the refresh finishes.
			System.Windows.Application.Current.Dispatcher.Invoke(() =>
			{
				if (Loans == null || PortfolioItem == null || PortfolioItem.ConnectionState != MoneylenderEntities3.PortfolioConnectionStates.Open)
					return;
				if (Loans.Exists(portfolioLoanID))
				{
					Loan loan = Loans.Get(portfolioLoanID);
					PortfolioLoan portfolioLoan = PortfolioItem.GetLoan(portfolioLoanID);
					if (loan == null || portfolioLoan == null)
						return;
					loan.RefreshFromBase(portfolioLoan);
				}
			});
		}
		public void AddLoan(System.Guid portfolioLoanID)
		{
			System.Windows.Application.Current.Dispatcher.Invoke(() =>
			{
				if (Loans.Exists(portfolioLoanID))
					return;
				MoneylenderEntities3.Records.Loan loan = ((IDataConnector)PortfolioItem).Read<MoneylenderEntities3.Records.Loan>(portfolioLoanID);
				if (loan == null)
					return;

				PortfolioLoan recordAccess = PortfolioItem.GetLoan(portfolioLoanID);

				Loan loanItem = new Loan(recordAccess);
				Loans.Set(loan.LoanID, loanItem);
				// Uses the filter stored by the last ApplyVisibleLoansFilter, so a new loan
				// appears only if it would have passed that filter.
				if (loanItem.MatchesFilter(this.Filter))
				{
					VisibleLoans.Add(loanItem);
					// Self-assignment runs the setter, which re-sorts the list and rebuilds the
					// displayed rows.
					VisibleLoans = VisibleLoans;
				}
			});
		}
		public void DeleteLoan(System.Guid portfolioLoanID)
		{
			System.Windows.Application.Current.Dispatcher.Invoke(() =>
			{
				if (Loans.Exists(portfolioLoanID))
					Loans.RemoveByKey(portfolioLoanID);
				// Runs even when the key was not in Loans, so a stale visible entry is still
				// dropped.
				VisibleLoans.RemoveAll(L => L.LoanID == portfolioLoanID);
				VisibleLoans = VisibleLoans;
			});
		}
		public void RefreshVisibleLoans()
		{
		}
		/// <summary>
		/// Rebuilds the visible list from every stored loan, remembers the filter for later AddLoan
		/// calls, and returns how many loans matched.
		/// </summary>
		public long ApplyVisibleLoansFilter(string[] filter)
		{
			Filter = filter;
			long counter = 0;
			List<Loan> visibleLoans = new List<Loan>();
			foreach (Loan loan in Loans.ListOfValues())
			{
				if (loan.MatchesFilter(filter))
				{
					visibleLoans.Add(loan);
					counter++;
				}
			}
			VisibleLoans = visibleLoans;
			return counter;
		}
		public MineDex.RapidDictionary<System.Guid, Loan> Loans { get; private set; }
		public void ApplyCollection(PortfolioLoan[] portfolioLoans, string[] filter)
		{
			PortfolioLoan[] loanArray = portfolioLoans;
			System.Guid[] keys = portfolioLoans.Select(S => S.LoanID).ToArray();
			// Sorts the keys ascending and reorders loanArray to match. loanArray is the caller's
			// array, so the caller sees it reordered.
			System.Array.Sort(keys, loanArray);

			Loan[] loans = loanArray.Select(L => new Loan(L)).ToArray();

			Loans = new RapidDictionary<System.Guid, Loan>(null, keys, loans);

			ApplyVisibleLoansFilter(filter);
			OnPropertyChanged(() => Loans);
		}
		public List<Loan> VisibleLoans
		{
			get { return visibleLoans; }
			set
			{
				visibleLoans = value;
				UpdateLoanOrder();
				RenderVisibleLoans();
				ZeroLoans = (VisibleLoans.Count == 0);
			}
		}
		public void RenderVisibleLoans(bool render = false)
		{
			if (VisibleLoans == null)
				return;

			// A DisplayLoanCount of 0 means no cap, so every visible loan gets a row.
			if (PortfolioItem.PortfolioSettings.DisplayLoanCount == 0 || VisibleLoans.Count < PortfolioItem.PortfolioSettings.DisplayLoanCount)
			{
				if (render)
					return;
				VisibleItems = VisibleLoans.Select(L => L.Control).ToList();
				return;
			}

			long pinnedCount = VisibleLoans.Count(L => L.IsSelected);
			// Example: 10 visible loans, a cap of 6 and 1 selected give pinnedCount 1 and addCount
			// min(9, 4) = 4 loans to hide.
			long addCount = System.Math.Min(VisibleLoans.Count() - pinnedCount, VisibleLoans.Count() - PortfolioItem.PortfolioSettings.DisplayLoanCount);

			// With render set, the redraw is skipped when every selected loan already has a row
			// and the row count is within the cap.
			if (render && pinnedCount <= VisibleItems.Count && VisibleLoans.Where(L => L.IsSelected).All(FilterItem) && VisibleItems.Count <= PortfolioItem.PortfolioSettings.DisplayLoanCount)
				return;

			if (addCount <= 0)
			{
				if (render)
					return;
				VisibleItems = VisibleLoans.Select(L => L.Control).ToList();
				return;
			}

			List<LoanListItem> RenderList = new List<LoanListItem>();
			long addedItems = 0;
			// Walks from the end and skips the last addCount unselected loans, so selected loans
			// always keep their rows. Reversing afterwards restores the sorted order.
			for (int I = VisibleLoans.Count - 1; I >= 0; I--)
			{
				if (VisibleLoans[I].IsSelected || addedItems >= addCount)
					RenderList.Add(VisibleLoans[I].Control);
				else
					addedItems++;
			}
			RenderList.Reverse();
			VisibleItems = RenderList;
		}
		public List<LoanListItem> VisibleItems
		{
			get { return visibleItems; }
			set
			{
				OnPropertyChanged(() => VisibleItems, ref visibleItems, value);
			}
		}
		/// <summary>
		/// Unlike the Guid overload, this adds the loan to the visible list without checking the
		/// filter.
		/// </summary>
		public void AddLoan(PortfolioLoan loan)
		{
			Loan loanItem = new Loan(loan);
			Loans.Set(loan.LoanID, loanItem);
			VisibleLoans.Add(loanItem);
			VisibleLoans = VisibleLoans;
		}
		public void ReverseLoanOrder(int newLoanOrder)
		{
			// Choosing the current column again flips the direction; a new column starts
			// ascending.
			if (LoanOrder == newLoanOrder)
				LoanOrderInverted = !LoanOrderInverted;
			else
			{
				LoanOrderInverted = false;
				LoanOrder = newLoanOrder;
			}
			VisibleLoans = VisibleLoans;
		}
		private void UpdateLoanOrder()
		{
			if (MoneylenderInterface.Common.Settings.Columns.Length < LoanOrder)
			{
				LoanOrderInverted = false;
				LoanOrder = 0;
			}
			int compareRow = 0;
			if (LoanOrder == 0)
				compareRow = MoneylenderInterface.Common.currentSettings.GetColumnIndex("LoanAccountNumber");
			else
				compareRow = MoneylenderInterface.Common.currentSettings.GetColumnIndex(MoneylenderInterface.Common.Settings.VisibleColumns.Split(';')[LoanOrder - 1]);
			// Falls back to the account-number column when the chosen column name is not found.
			if (compareRow < 0)
				compareRow = MoneylenderInterface.Common.currentSettings.GetColumnIndex("LoanAccountNumber");

			if (LoanOrderInverted)
				visibleLoans = VisibleLoans.OrderByDescending(L => L.Summary.SortValues[compareRow]).ToList();
			else
				visibleLoans = VisibleLoans.OrderBy(L => L.Summary.SortValues[compareRow]).ToList();
		}

		public bool ZeroLoans { get { return zeroLoans; } set { OnPropertyChanged(() => ZeroLoans, ref zeroLoans, value); } }
		/// <summary>
		/// Derives SelectedLoan from the row's DataContext; a row bound to anything other than a
		/// Loan gives null.
		/// </summary>
		public LoanListItem SelectedItem { get { return selectedItem; } set { OnPropertyChanged(() => SelectedItem, ref selectedItem, value); if (SelectedItem == null) { SelectedLoan = null; return; } SelectedLoan = (SelectedItem.DataContext as Loan); } }
		public Loan SelectedLoan { get { return selectedLoan; } set { OnPropertyChanged(() => SelectedLoan, ref selectedLoan, value); } }

		public System.Collections.ObjectModel.ObservableCollection<Loan> SelectedLoans { get; set; } = new ObservableCollection<Loan>();
		public void SelectLoan(System.Guid loanID)
		{
			// An ID that is not in the visible list clears the selection.
			SelectedItem = VisibleLoans.FirstOrDefault(L => L.LoanID == loanID)?.Control;
		}

		/// <summary>
		/// No loan stays selected.
		/// </summary>
		public void ClearSelection()
		{
			// Clear raises a Reset rather than a Remove, so CollectionChange would not reset the
			// flags; they are reset here first.
			foreach (Loan loan in SelectedLoans)
				loan.IsSelected = false;
			SelectedLoans.Clear();
		}

		/// <summary>
		/// Shows the loans flagged IsSelected as selected (the list is drawn again).
		/// </summary>
		public void UpdateSelection(bool render) => RenderVisibleLoans(render);

		public void AddSelectedLoan(Loan loan)
		{
			// Keeps SelectedLoans free of duplicates.
			if (!SelectedLoans.Contains(loan))
				SelectedLoans.Add(loan);
		}

		public void FirePortfolioClosed()
		{
			if (PortfolioClosed != null)
				PortfolioClosed(this, System.EventArgs.Empty);
		}
		public void FireSelectedLoan(Loan loan)
		{
			if (SelectedLoanChanged != null)
				SelectedLoanChanged(loan);
		}

		private bool FilterItem(Loan loan)
		{
			// A selected loan counts as shown only if its own control is among the current rows.
			return (VisibleItems.Contains(loan.Control));
		}
	}
}
