/*
 * Handles the main view model's loan commands and builds its "new loan" menu. loanCommandAction
 * takes a string parameter and either runs a creation wizard, opens a dialog, or changes a loan's
 * status. For a status change it writes the loan and then calls calculateLoan on it. The creation
 * paths select the new loan whenever the wizard returns a non-empty ID. getCustomLoanOptions puts
 * the visible saved templates into the menu, and each one runs through CustomNewLoan with its
 * template ID as the parameter. updateLoanSelection reads the selected loan again, rebuilds the
 * details panel when a different single loan is chosen, and recomputes the open, close and
 * application flags that the commands later use and set.
 */
using MineDex;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Controls;
using MoneylenderInterface.ViewModels.Wizards;
using MoneylenderInterface.Views;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace MoneylenderInterface
{
  public partial class MainVM
  {
    /// <summary>
    /// Backing list for NewLoanOptions; getCustomLoanOptions replaces the whole list each time it
    /// runs rather than editing it.
    /// </summary>
    private List<FrameworkElement> newLoanOptions;
    /// <summary>
    /// Backing fields for the selection and status flags. canCloseLoan and canOpenLoan hold the raw
    /// values, and the public getters also apply AllowCloseLoans.
    /// </summary>
    private bool canCloseLoan, canOpenLoan, isLoanApplication, isNotLoanApplication, isOneLoanSelected, isOneOrMoreLoanSelected;
    /// <summary>
    /// The loan the current DetailsVM was built for, or null when the panel is empty.
    /// updateLoanSelection compares its LoanID to decide whether the panel must be rebuilt.
    /// </summary>
    private MoneylenderEntities3.Records.Loan detailsPanelLoan;

    /// <summary>
    /// Dispatches on the command parameter, which is cast to string, so a parameter of any other
    /// type throws. A string that matches no case, and "ExportSelected", do nothing.
    /// </summary>
    partial void loanCommandAction(object param)
    {
      string op = (string)param;
      switch (op)
      {
        case "RefreshLoans":
          Refresh();
          break;
                case "NewAmortizedLoan":
                    NewLoan();
                    break;
                case "NewLineOfCredit":
                    NewLine();
                    break;
                case "NewInformalLoan":
                    NewInformal();
                    break;
                case "NewCashLoan":
                    NewCash();
                    break;
                case "NewScratchLoan":
                    NewScratch();
                    break;
                case "PayoffCalculator":
                    ShowPayoffCalculator();
                    break;
                case "RefinanceCalculator":
                    ShowRefinanceCalculator();
                    break;
                case "RecalculateLoan":
                    // Each selected loan is recalculated by ID, one after another; an empty
                    // selection recalculates nothing.
                    if (IsOneOrMoreLoanSelected)
                    {
                        foreach (var item in ListVM.SelectedLoans)
                        {
                            data.calculateLoan(item.LoanID);
                        }
                    }
                    break;
                case "EditLoan":
                    DetailsVM.EditLoanDetails();
                    break;
                case "CloseLoan":
                    CloseLoan();
                    break;
                case "ReOpenLoan":
                    if (ListVM.SelectedLoan != null)
                    {
                        // The new status is written before recalculation so the calculation sees
                        // an open loan, which is recalculated whole.
                        MoneylenderEntities3.Records.Loan loan = data.Read<MoneylenderEntities3.Records.Loan>(ListVM.SelectedLoan.LoanID);
                        loan.Closed = MoneylenderEntities3.LoanClosedStatuses.Open;
                        data.Write(loan);
                        data.calculateLoan(loan.LoanID);
                        // The flags are set directly here because the list selection does not
                        // change, so updateLoanSelection does not run to recompute them.
                        CanCloseLoan = true;
                        CanOpenLoan = false;
                    }
                    break;
                case "DeleteLoan":
                    DeleteSelectedLoans();
                    break;
                case "NewPayment":
                    DetailsVM.AddPaymentWithDefaults();
                    break;
                case "ChangeRate":
                    DetailsVM.addInterestRate();
                    break;
                case "NewFee":
                    DetailsVM.addFee(null);
                    break;
                case "ChangeRegularPayment":
                    DetailsVM.AddRegularPayment();
                    break;
                case "ExportSelected":
                    break;
                case "NewLoanButton":
                    // The settings' default wizard picks the path. Only the four listed wizard
                    // values do anything; any other value falls to default and opens nothing.
                    MoneylenderEntities3.LoanWizards def = Common.currentSettings.DefaultWizard;
                    switch (def)
                    {
                        default:
                            break;
                        case MoneylenderEntities3.LoanWizards.Amortized:
                            NewLoan();
                            break;
                        case MoneylenderEntities3.LoanWizards.Cash:
                            NewCash();
                            break;
                        case MoneylenderEntities3.LoanWizards.Informal:
                            NewInformal();
                            break;
                        case MoneylenderEntities3.LoanWizards.Revolving:
                            NewLine();
                            break;
                    }
                    break;
                // Approval opens the loan and moves its origination date to today before
                // recalculating. Unlike ReOpenLoan, it leaves CanOpenLoan and CanCloseLoan as they
                // were.
                case "ApproveApplication":
                    if (ListVM.SelectedLoan != null)
                    {
                        MoneylenderEntities3.Records.Loan loan = data.Read<MoneylenderEntities3.Records.Loan>(ListVM.SelectedLoan.LoanID);
                        loan.Closed = MoneylenderEntities3.LoanClosedStatuses.Open;
                        loan.OriginationDate = DateTime.Today;
                        data.Write(loan);
                        data.calculateLoan(loan.LoanID);
                    }
                    break;
                // Denial marks the loan with the denied status and today's closed date, then
                // recalculates it.
                case "DenyApplication":
                    if (ListVM.SelectedLoan != null)
                    {
                        MoneylenderEntities3.Records.Loan loan = data.Read<MoneylenderEntities3.Records.Loan>(ListVM.SelectedLoan.LoanID);
                        loan.Closed = MoneylenderEntities3.LoanClosedStatuses.DeniedApplication;
                        loan.ClosedDate = DateTime.Today;
                        data.Write(loan);
                        data.calculateLoan(loan.LoanID);
                    }
                    break;
                // Reverting sets the status back to application and leaves the origination and
                // closed dates as they are.
                case "RevertApplication":
                    if (ListVM.SelectedLoan != null)
                    {
                        MoneylenderEntities3.Records.Loan loan = data.Read<MoneylenderEntities3.Records.Loan>(ListVM.SelectedLoan.LoanID);
                        loan.Closed = MoneylenderEntities3.LoanClosedStatuses.Application;
                        data.Write(loan);
                        data.calculateLoan(loan.LoanID);
                    }
                    break;
                case "CustomLoanSetups":
                    CustomLoanWizards();
                    break;
                case "MarkCurrent":
                    ReinstateLoan();
                    break;
                case "SelectFirstLoan":
                    // The guard checks VisibleLoans, and the item selected comes from
                    // VisibleItems.
                    if (ListVM != null && ListVM.VisibleLoans != null && ListVM.VisibleLoans.Count > 0)
                    {
                        ListVM.SelectedItem = ListVM.VisibleItems[0];
                    }
                    break;
                case "PushOnePayment":
                    DeferAndExtendLoan();
                    break;
            }
        }

    /// <summary>
    /// Created on first read and cached in customNewLoanCommand, so every template menu item shares
    /// one command instance.
    /// </summary>
    public SmartCommand CustomNewLoan
    {
      get
      {
        if (customNewLoanCommand == null)
          customNewLoanCommand = new SmartCommand(customNewLoanAction);
        return customNewLoanCommand;
      }
    }

    /// <summary>
    /// The parameter is the template's ID as a string, and a malformed string makes Guid.Parse
    /// throw. If the template can't be read, nothing happens. A BaseWizard outside the four cases
    /// leaves loanID empty, so no loan is selected.
    /// </summary>
    void customNewLoanAction(object param)
    {
      Guid row = Guid.Parse((string)param);

      MoneylenderEntities3.Records.NewLoanTemplate template = data.Read<MoneylenderEntities3.Records.NewLoanTemplate>(row);
      if (template == null)
        return;

      Guid loanID = Guid.Empty;
      switch (template.BaseWizard)
      {
        case LoanWizards.Amortized:
          loanID = MoneylenderInterface.ViewModels.Wizards.WizardManager.createStandardLoanApplicationWizard(data, mainView, template);
          break;
        case LoanWizards.Cash:
          loanID = MoneylenderInterface.ViewModels.Wizards.WizardManager.createCashLoan(data, mainView, template);
          break;
        case LoanWizards.Informal:
          loanID = MoneylenderInterface.ViewModels.Wizards.WizardManager.createInformalLoan(data, mainView, template);
          break;
        case LoanWizards.Revolving:
          loanID = MoneylenderInterface.ViewModels.Wizards.WizardManager.createLocLoan(data, mainView, template);
          break;
      }

      if (Guid.Empty != loanID)
      {
        SelectLoan(loanID);
      }
    }

    /// <summary>
    /// Builds the menu in a fixed order: the four built-in loan types, a separator, the visible
    /// templates sorted by Name, a second separator only when at least one template exists, then
    /// manual setup and template management. With no data or a portfolio that is not open, the
    /// template section is skipped.
    /// </summary>
    partial void getCustomLoanOptions()
    {
      List<FrameworkElement> ret = new List<FrameworkElement>();

      MenuItem loan = new MenuItem()
      {
        Command = LoanMenuChoice,
        CommandParameter = "NewAmortizedLoan",
        Header = getMenuHeader("Loan", "Mortgage, personal, auto, hard money, construction, student, interest-only.")
      };
      ret.Add(loan);

      MenuItem loc = new MenuItem()
      {
        Command = LoanMenuChoice,
        CommandParameter = "NewLineOfCredit",
        Header = getMenuHeader("Line of Credit", "Create a loan with recurring interest / payment cycles, and occasional principal disbursals.")
      };
      ret.Add(loc);

      MenuItem cash = new MenuItem()
      {
        Command = LoanMenuChoice,
        CommandParameter = "NewCashLoan",
        Header = getMenuHeader("Cash / Payday / Title Loan", "Payday loans, title loans, cash loans, bail bonds.  Interest might a flat percentage or fixed amount.")
      };
      ret.Add(cash);


      MenuItem informal = new MenuItem()
      {
        Command = LoanMenuChoice,
        CommandParameter = "NewInformalLoan",
        Header = getMenuHeader("Informal Loan", "Money is loaned out with interest, but there is no due dates or amount due.")
      };
      ret.Add(informal);

      ret.Add(new Separator());

      if (null != data && data.ConnectionState == PortfolioConnectionStates.Open)
      {
        // Only templates whose Visible is exactly true are listed; the list is materialised so its
        // Count can decide on the trailing separator.
        var test = data.Matches<NewLoanTemplate>(rr => rr.Visible == true).OrderBy(rr => rr.Name).ToList();
        foreach (NewLoanTemplate item in test)
        {
          MenuItem menuItem = new MenuItem()
          {
            Command = CustomNewLoan,
            CommandParameter = item.NewLoanTemplateID.ToString(),
            Header = getMenuHeader(item.Name, item.Description)
          };
          ret.Add(menuItem);
        }

        if (test.Count > 0)
        {
          ret.Add(new Separator());
        }
      }

      MenuItem scratch = new MenuItem()
      {
        Command = LoanMenuChoice,
        CommandParameter = "NewScratchLoan",
        Header = getMenuHeader("Manual Loan Setup", "Advanced Users Only!!  Create the loan by adding configuration settings separately.")
      };
      ret.Add(scratch);

      MenuItem manageDefaults = new MenuItem()
      {
        Command = LoanMenuChoice,
        CommandParameter = "CustomLoanSetups",
        Header = "Manage Custom Loan Types...",
        ToolTip = "Create and edit custom loan types for having mutiple sets of default values in the loan wizard."
      };
      ret.Add(manageDefaults);



      NewLoanOptions = ret;
    }

    /// <summary>
    /// Returns a stack with a size-18 title. The size-10 subtitle is added only when subhead is
    /// non-empty; it wraps at 380 wide and has a 10-unit bottom margin to space the entries apart.
    /// </summary>
    object getMenuHeader(string head, string subhead)
    {
      StackPanel ret = new StackPanel();

      ret.Children.Add(new TextBlock()
      {
        FontSize = 18,
        Text = head
      });

      if (!string.IsNullOrEmpty(subhead))
      {
        ret.Children.Add(new TextBlock()
        {
          FontSize = 10,
          Text = subhead,
          TextWrapping = TextWrapping.Wrap,
          MaxWidth = 380,
          Margin = new Thickness(0, 0, 0, 10)
        });
      }

      return ret;

    }

    /// <summary>
    /// Assigned through SetVal like the other bindable properties in this class.
    /// </summary>
    public List<FrameworkElement> NewLoanOptions
    {
      get { return newLoanOptions; }
      set { SetVal(() => NewLoanOptions, ref newLoanOptions, value); }
    }

    /// <summary>
    /// The stored flag is ANDed with AllowCloseLoans, so a value set true can still read false. For
    /// example, with AllowCloseLoans false and an open loan, canCloseLoan stores true but
    /// CanCloseLoan reads false.
    /// </summary>
    public bool CanCloseLoan
    {
      get { return canCloseLoan && AllowCloseLoans; }
      set { SetVal(() => CanCloseLoan, ref canCloseLoan, value); }
    }

    public bool CanOpenLoan
    {
      get { return canOpenLoan && AllowCloseLoans; }
      set { SetVal(() => CanOpenLoan, ref canOpenLoan, value); }
    }

    public bool IsApplication
    {
      get { return isLoanApplication; }
      set { SetVal(() => IsApplication, ref isLoanApplication, value); }
    }

    public bool IsNotApplication
    {
      get { return isNotLoanApplication; }
      set { SetVal(() => IsNotApplication, ref isNotLoanApplication, value); }
    }


    /// <summary>
    /// Sets the one-selected and any-selected flags from the count of SelectedLoans. Both are false
    /// when ListVM or its selection is null.
    /// </summary>
    partial void updateLoanSelection()
    {
      if (null == ListVM)
      {
        IsOneLoanSelected = false;
        IsOneOrMoreLoanSelected = false;
      }
      else
      {
        IsOneLoanSelected = (ListVM.SelectedLoans != null && ListVM.SelectedLoans.Count == 1);
        IsOneOrMoreLoanSelected = (ListVM.SelectedLoans != null && ListVM.SelectedLoans.Count > 0);
      }

      // The loan is read fresh from data by ID, not taken from the list row, so status flags
      // reflect what is stored.
      MoneylenderEntities3.Records.Loan theLoan = null;
      if (null != ListVM && null != ListVM.SelectedLoan)
      {
        theLoan = data.Read<MoneylenderEntities3.Records.Loan>(ListVM.SelectedLoan.LoanID);
      }



      // The details panel is rebuilt only when exactly one loan is selected and it differs by ID
      // from detailsPanelLoan. Reselecting the same loan keeps the existing panel, and a
      // multi-selection leaves the last single loan's panel in place.
      if (null != theLoan &&
        detailsPanelLoan?.LoanID != theLoan.LoanID &&
        IsOneLoanSelected)
      {
        detailsPanelLoan = theLoan;

        // Keeps the account tab the user had open across the rebuild; it falls back to Principal
        // when there was no previous panel.
        AccountType acct = AccountType.Principal;
        if (null != DetailsVM)
        {
          acct = DetailsVM.SelectedAccount;
        }

        DetailsVM = new MoneylenderInterface.Controls.LoanDetailsPanelVM(data, theLoan, mainView)
        {
          SelectedAccount = acct
        };
        // The view's DataContext is pointed at the new VM here, so the panel shows the newly
        // chosen loan.
        mainView.LoanDetails.DataContext = DetailsVM;

        CanOpenLoan = theLoan.Closed != MoneylenderEntities3.LoanClosedStatuses.Open;
        CanCloseLoan = !CanOpenLoan;

      }
      else if (null == theLoan && null != detailsPanelLoan)
      {
        DetailsVM = new MoneylenderInterface.Controls.LoanDetailsPanelVM();
        mainView.LoanDetails.DataContext = DetailsVM;

        detailsPanelLoan = null;
        CanOpenLoan = CanCloseLoan = false;
      }

      // These flags are recomputed on every call that has a loan, even when the panel was kept, so
      // a status change made since the last selection shows up. An application loan gives
      // IsApplication true and CanOpenLoan true, with canCloseLoan stored false.
      if (null != theLoan)
      {
        IsApplication = theLoan.Closed == MoneylenderEntities3.LoanClosedStatuses.Application ||
          theLoan.Closed == MoneylenderEntities3.LoanClosedStatuses.DeniedApplication;
        IsNotApplication = !IsApplication;

        CanOpenLoan = theLoan.Closed != MoneylenderEntities3.LoanClosedStatuses.Open;
        CanCloseLoan = !CanOpenLoan;
      }
      else
      {
        IsApplication = false;
        IsNotApplication = false;
      }
    }

    public bool IsOneLoanSelected
    {
      get { return isOneLoanSelected; }
      set { SetVal(() => IsOneLoanSelected, ref isOneLoanSelected, value); }
    }

    public bool IsOneOrMoreLoanSelected
    {
      get { return isOneOrMoreLoanSelected; }
      set { SetVal(() => IsOneOrMoreLoanSelected, ref isOneOrMoreLoanSelected, value); }
    }


    /// <summary>
    /// Reads the selected loan and shows the closing dialog owned by the main view. vm.Finish runs
    /// only when the dialog returns true; cancelling or closing the window changes neither the loan
    /// nor the flags.
    /// </summary>
    private void CloseLoan()
    {
      var vm = new MoneylenderInterface.PayoffClosing.LoanClosingVM(data, data.Read<MoneylenderEntities3.Records.Loan>(ListVM.SelectedLoan.LoanID));

      bool? accepted = new MoneylenderInterface.PayoffClosing.LoanClosingWindow()
      {
        DataContext = vm,
        Owner = mainView
      }.ShowDialog();

      if (accepted == true)
      {
        vm.Finish();
        CanOpenLoan = true;
        CanCloseLoan = false;
      }
    }

        /// <summary>
        /// NewLoan, NewLine, NewInformal and NewCash run their wizard with no template. An empty
        /// returned ID leaves the current selection untouched.
        /// </summary>
        private void NewLoan()
        {
            Guid loanID = WizardManager.createStandardLoanApplicationWizard(data, mainView, null);
            if (Guid.Empty != loanID)
            {
                SelectLoan(loanID);
            }
        }
        private void NewLine()
        {
            Guid loanID = WizardManager.createLocLoan(data, mainView, null);
            if (Guid.Empty != loanID)
            {
                SelectLoan(loanID);
            }
        }
        private void NewInformal()
        {
            Guid loanID = WizardManager.createInformalLoan(data, mainView, null);
            if (Guid.Empty != loanID)
            {
                SelectLoan(loanID);
            }
        }
        private void NewCash()
        {
            Guid loanID = WizardManager.createCashLoan(data, mainView, null);
            if (Guid.Empty != loanID)
            {
                SelectLoan(loanID);
            }
        }
        /// <summary>
        /// Builds an open amortized loan in memory, with today as both its origination and closed
        /// dates, and hands it to the wizard VM for editing. It is written and selected only when
        /// the dialog returns true, so cancelling stores nothing.
        /// </summary>
        private void NewScratch()
        {
            MoneylenderEntities3.Records.Loan newLoan = new MoneylenderEntities3.Records.Loan();
            newLoan.Closed = MoneylenderEntities3.LoanClosedStatuses.Open;
            newLoan.DailyInterestModifier = MoneylenderEntities3.DailyInterestModifier.Default;
            newLoan.OriginationDate = DateTime.Today;
            newLoan.ClosedDate = DateTime.Today;
            newLoan.LoanType = MoneylenderEntities3.Records.LoanType.Amortized;
            MoneylenderEntities3.Records.Loan newLoanObj = newLoan;

            MoneylenderInterface.Views.Loan.LoanDialog wiz = new MoneylenderInterface.Views.Loan.LoanDialog()
            {
                DataContext = new MoneylenderInterface.ViewModels.Wizards.NewLoanWizardVM(data, newLoanObj),
                Owner = mainView
            };

            bool? complete = wiz.ShowDialog();

            if (complete == true)
            {
                data.Write(newLoanObj);
                SelectLoan(newLoanObj.LoanID);
            }
        }
  }
}
