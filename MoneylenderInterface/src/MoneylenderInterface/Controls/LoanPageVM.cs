using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderInterface.Controls;

namespace MoneylenderInterface
{
  /// <summary>
  /// The loan list of the main view model: which statuses it shows, the search text, the list itself
  /// (ListVM) and its status line, and the details panel of the loan selected in it. The Loan menu,
  /// the new-loan menu and what a selection enables are in LoanPageVM.CustomWizards.cs.
  /// </summary>
  public partial class MainVM
  {
    private bool showOpen = true;
    private bool showApplications = true;
    private bool showClosed;
    private string searchText = "";
    private string statusText = "No Portfolio Open";
    private LoanVMList listVM;
    private long loansOnFileCount;
    private MoneylenderInterface.Controls.LoanDetailsPanelVM detailsPanelVM;

    // Written with the Loan menu (LoanPageVM.CustomWizards.cs).
    partial void loanCommandAction(object param);
    partial void getCustomLoanOptions();
    partial void updateLoanSelection();

    /// <summary>
    /// The Loan menu's choices, by their command parameter ("RefreshLoans", "NewPayment", ...).
    /// </summary>
    public LikeMVVM LoanMenuChoice => _loanMenuChoice;

    public bool ShowOpen { get { return showOpen; } set { if (Set(() => ShowOpen, ref showOpen, value)) Refresh(); } }
    public bool ShowApplications { get { return showApplications; } set { if (Set(() => ShowApplications, ref showApplications, value)) Refresh(); } }
    public bool ShowClosed { get { return showClosed; } set { if (Set(() => ShowClosed, ref showClosed, value)) Refresh(); } }

    /// <summary>
    /// Only loans whose shown values hold every word of the text are listed.
    /// </summary>
    public string SearchText { get { return searchText; } set { if (Set(() => SearchText, ref searchText, value)) Refresh(); } }

    public string StatusText { get { return statusText; } set { Set(() => StatusText, ref statusText, value); } }

    /// <summary>
    /// The list of the open portfolio's loans; its selection decides the details panel.
    /// </summary>
    public LoanVMList ListVM
    {
      get { return listVM; }
      set
      {
        if (listVM != null)
        {
          listVM.SelectedLoans.CollectionChanged -= selectedLoansCollectionChanged;
          listVM.PropertyChanged -= listVM_PropertyChanged;
          Follow(listVM, false);
        }
        Set(() => ListVM, ref listVM, value);
        if (listVM != null)
        {
          listVM.SelectedLoans.CollectionChanged += selectedLoansCollectionChanged;
          listVM.PropertyChanged += listVM_PropertyChanged;
          Follow(listVM, true);
        }
      }
    }

    /// <summary>
    /// The list follows the loans its portfolio recalculates, adds and deletes.
    /// </summary>
    private static void Follow(LoanVMList list, bool follow)
    {
      if (list.PortfolioItem == null)
        return;
      if (follow)
      {
        list.PortfolioItem.LoanRecalculated += list.ReRenderLoan;
        list.PortfolioItem.LoanAdded += list.AddLoan;
        list.PortfolioItem.LoanDeleted += list.DeleteLoan;
      }
      else
      {
        list.PortfolioItem.LoanRecalculated -= list.ReRenderLoan;
        list.PortfolioItem.LoanAdded -= list.AddLoan;
        list.PortfolioItem.LoanDeleted -= list.DeleteLoan;
      }
    }

    void selectedLoansCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      updateLoanSelection();
    }

    void listVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "SelectedLoan")
      {
        updateLoanSelection();
      }
    }

    private MoneylenderInterface.Controls.LoanDetailsPanelVM DetailsVM
    {
      get { return detailsPanelVM; }
      // The old panel's handler is detached before the swap. Without this, replaced panels would
      // keep receiving LoanRecalculated events and stay alive. A null value would throw on the
      // subscribe below.
      set
      {
        if (null != detailsPanelVM && null != data)
          data.LoanRecalculated -= detailsPanelVM.OnLoanRecalculated;
        detailsPanelVM = value;
        if (null != data)
          data.LoanRecalculated += detailsPanelVM.OnLoanRecalculated;
      }
    }

    private void Refresh()
    {
      if (null != data && data.ConnectionState == PortfolioConnectionStates.Open)
      {
        List<LoanClosedStatuses> statuses = new List<LoanClosedStatuses>();
        // Start from every status and remove the hidden groups. The groups overlap:
        // ApplicationDenied goes if either applications or closed loans are hidden, and PaidOff
        // and ChargedOff go if either open or closed loans are hidden. For example, with ShowOpen
        // false and the other two true, Open, PaidOff and ChargedOff are removed, while
        // Application, ApplicationDenied and any status not named here remain.
        statuses.AddRange(Enum.GetValues(typeof(LoanClosedStatuses)).Cast<LoanClosedStatuses>());

        if (!ShowOpen)
        {
          statuses.Remove(LoanClosedStatuses.Open);
          statuses.Remove(LoanClosedStatuses.Satisfied);
          statuses.Remove(LoanClosedStatuses.Unsatisfied);
        }

        if (!ShowApplications)
        {
          statuses.Remove(LoanClosedStatuses.Application);
          statuses.Remove(LoanClosedStatuses.DeniedApplication);
        }

        if (!ShowClosed)
        {
          statuses.Remove(LoanClosedStatuses.DeniedApplication);
          statuses.Remove(LoanClosedStatuses.Satisfied);
          statuses.Remove(LoanClosedStatuses.Unsatisfied);
        }

        // This static setting is copied before the summaries are built, so they pick up the
        // current highlight option.
        LoanSummary.HighlightDueAccounts = Common.Settings.HighlightDueAccounts;
        LoanSummary[] loans = data.GetLoans(statuses.ToArray());
        ListVM.ApplyCollection(loans, Evlatia.TextFunctions.GetSearchTerms(SearchText));

        // This counts every loan on file, regardless of the status filter or the search text.
        loansOnFileCount = data.Count<MoneylenderEntities3.Records.Loan>();
        // With 3 loans passing the filter and 10 on file, this reads "3 Visible / 10 Loans on
        // File". With exactly 1 on file, the word is "Loan".
        StatusText = ListVM.VisibleItems.Count().ToString() + " Visible / " + loansOnFileCount.ToString() + " Loan" + (loansOnFileCount == 1 ? "" : "s") + " on File";
        return;
      }

      // This also covers the case where no portfolio is connected, so the loan list is left as it
      // was.
      StatusText = "No Portfolio Open";
    }
  }
}
