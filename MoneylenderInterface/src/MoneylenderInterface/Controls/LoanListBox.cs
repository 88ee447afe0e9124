using System.Collections;
using System.Linq;
using System.Windows.Controls;
using Row = Moneylender3.Admin.Loan;

namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// The list of loans (its items are LoanListItem rows). The rows selected in it are the list's
    /// SelectedLoans; rows still selected keep their selection when the list is filled again.
    /// </summary>
    public class LoanListBox : ListBox
    {
        private bool refilling;

        public LoanListBox()
        {
            SelectionMode = SelectionMode.Extended;
            SelectionChanged += OnSelectionChanged;
        }

        private LoanVMList List => (DataContext as MainVM)?.ListVM;

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            refilling = true;
            base.OnItemsSourceChanged(oldValue, newValue);
            if (List != null && newValue != null)
                foreach (LoanListItem item in newValue)
                    if (((Row)item.DataContext).IsSelected)
                        SelectedItems.Add(item);
            refilling = false;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (refilling || List == null)
                return;
            foreach (LoanListItem item in e.RemovedItems)
                List.SelectedLoans.Remove((Row)item.DataContext);
            foreach (LoanListItem item in e.AddedItems.Cast<LoanListItem>().Where(item => !List.SelectedLoans.Contains((Row)item.DataContext)))
            {
                ((Row)item.DataContext).IsSelected = true;
                List.SelectedLoans.Add((Row)item.DataContext);
            }
        }

        /// <summary>
        /// Draws every row again, in the standard colours and the saved column widths.
        /// </summary>
        public void RefreshTheme()
        {
            LoanListItem.ResetStandardBrushes();
            foreach (LoanListItem item in Items)
                item.Render();
        }
    }
}
