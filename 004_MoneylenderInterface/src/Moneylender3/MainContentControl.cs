using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface;
using MoneylenderInterface.LoanRecords;
using MoneylenderInterface.OtherRecords;
using MoneylenderInterface.Templates;
using MoneylenderInterface.VariableInterest;
using MoneylenderInterface.Views.OtherRecords;
using MoneylenderInterface.ViewModels.OtherRecords;
using Moneylender2;
using MoneylenderInterface.Borrowers;
using MoneylenderInterface.Inventory;
using Evlatia.Scheduling;
using MoneylenderInterface.NewLoan.Custom;
using MoneylenderInterface.PayoffClosing;
using MoneylenderInterface.ViewModels.Wizards;

namespace Moneylender3
{
    public partial class MainContentControl
    {
        #region Loan actions

        void ShowPayoffCalculator()
        {
            if (!IsOneLoanSelected) return;
            var calcVM = new PayoffCalculatorVM(data, data.Read<Loan>(ListVM.SelectedLoan.LoanID));
            var calcWindow = new PayoffCalculator
            {
                DataContext = calcVM,
                Owner = mainView
            };
            if (calcWindow.ShowDialog() != true) return;

            if (calcVM.FollowUpAction == PayoffCalculatorVM.Actions.SendQuote)
            {
                var loanDetails = new LoanDetails(data, ListVM.SelectedLoan.LoanID);
                // Each balance comes from the last transaction on or before the target payoff
                // date. An account with no such transaction is quoted as 0.
                var principal = loanDetails.GetTransactions(AccountType.Principal).LastOrDefault(tt => tt.Date <= calcVM.TargetPayoffDate);
                calcVM.PayoffQuote.PrincipalBalance = principal == null ? 0d : principal.Balance;
                var interest = loanDetails.GetTransactions(AccountType.Interest).LastOrDefault(tt => tt.Date <= calcVM.TargetPayoffDate);
                calcVM.PayoffQuote.InterestBalance = interest == null ? 0d : interest.Balance;
                var fees = loanDetails.GetTransactions(AccountType.Fees).LastOrDefault(tt => tt.Date <= calcVM.TargetPayoffDate);
                calcVM.PayoffQuote.FeesBalance = fees == null ? 0d : fees.Balance;

                var printWindow = new PrintTemplate
                {
                    DataContext = new PrintTemplateVM(data, loanDetails.Loan, calcVM.PayoffQuote),
                    Owner = mainView
                };
                printWindow.ShowDialog();
            }
            else if (calcVM.FollowUpAction == PayoffCalculatorVM.Actions.Payoff)
            {
                var payment = new Payment
                {
                    Amount = calcVM.PayoffQuote.TotalPayoff,
                    Description = "Payoff Payment",
                    LoanID = ListVM.SelectedLoan.LoanID,
                    Date = calcVM.TargetPayoffDate,
                    PaymentType = PaymentTypes.Payoff,
                    IsScheduled = false
                };
                var paymentVM = new PaymentDialogVM(payment, data);
                var paymentWindow = new PaymentDialog
                {
                    DataContext = paymentVM,
                    Owner = mainView
                };
                if (paymentWindow.ShowDialog() == true)
                {
                    data.Write(payment);
                    // Custom values are saved after the payment is written and are keyed on its
                    // PaymentID.
                    paymentVM.Customs.Save(payment.PaymentID);
                    // The loan is recalculated from the payoff date so later entries reflect the
                    // payment.
                    data.calculateLoan(ListVM.SelectedLoan.LoanID, payment.Date);
                    RefreshSelectedLoan();
                }
            }
        }

        void ShowRefinanceCalculator()
        {
            // Only SelectedLoan is checked here, unlike the other loan actions, which need exactly
            // one selection.
            if (ListVM.SelectedLoan == null) return;
            var refiVM = new RefinanceCalculatorVM(new LoanDetails(data, ListVM.SelectedLoan.LoanID));
            var refiWindow = new RefinanceCalculator
            {
                DataContext = refiVM,
                Owner = mainView
            };
            if (refiWindow.ShowDialog() == true)
            {
                AddNewLoanToList(refiVM.NewLoanID);
            }
        }

        /// <summary>
        /// The new row is added and selected before the loan is noted as new.
        /// </summary>
        void AddNewLoanToList(Guid loanId)
        {
            var row = new LoanRow();
            row.Details = new LoanDetails(data, data.Read<Loan>(loanId));
            ListVM.AddLoan(row);
            ListVM.SelectLoan(loanId);
            data.NoteNewLoan(loanId);
        }

        void DeleteSelectedLoans()
        {
            if (!IsOneOrMoreLoanSelected) return;
            string question;
            if (IsOneLoanSelected)
            {
                var loan = data.Read<Loan>(ListVM.SelectedLoan.LoanID);
                // A loan connected to AutoPay is never deleted here. It can only be closed as a
                // denied application, and the method returns whether or not the user agrees.
                if (loan.IsAutoPayConnected)
                {
                    if (Common.Confirm("The loan is connected to the AutoPay service and cannot be deleted.  Would you like to close this loan as a denied application instead?", "Confirm Delete"))
                    {
                        loan.ClosedStatus = LoanClosedStatuses.Denied;
                        data.Write(loan);
                        data.calculateLoan(loan.LoanID);
                    }
                    return;
                }
                question = "Are you sure you want to permanently delete the loan " + loan.LoanName + " and ALL of it's corresponding settings?";
            }
            else
            {
                question = "Are you sure you want to permanently delete these " + ListVM.SelectedLoans.Count + " loans and ALL corresponding settings?";
            }
            if (!Common.Confirm(question, "Confirm Delete")) return;

            // The IDs are copied into a list before any deletion, so SelectedLoans is not
            // enumerated while loans are removed.
            foreach (var loanId in ListVM.SelectedLoans.Select(ll => ll.LoanID).ToList())
            {
                data.deleteLoan(loanId);
            }
        }

        void ManageCustomLoanTemplates()
        {
            var vm = new CustomLoanTemplatesVM(data);
            var win = new CustomLoanTemplates
            {
                DataContext = vm,
                Owner = mainView
            };
            win.ShowDialog();
            // Templates are refreshed whether or not the dialog was confirmed.
            RefreshCustomLoanTemplates();
        }

        void ReinstateLoan()
        {
            if (!IsOneLoanSelected) return;
            var loan = data.Read<Loan>(ListVM.SelectedLoan.LoanID);
            var dueDate = loan.CurrentDueDate;
            if (!Common.Confirm("Clear the past due amount on the loan prior to the current due date (" + dueDate.ToShortDateString() + ")?", "Confirm Delete")) return;

            var pastDue = new LoanDetails(data, loan).GetTransactions(AccountType.PastDue).LastOrDefault(tt => tt.Date < dueDate);
            // The loan is left unchanged when there is no past-due entry before the due date or
            // when its balance is negative. Otherwise the adjustment cancels that balance exactly.
            if (pastDue == null || pastDue.Balance < 0d) return;

            var adjustment = new LoanAdjustment
            {
                Account = AccountType.PastDue,
                Date = dueDate.AddDays(-1),
                Amount = -pastDue.Balance,
                Description = "Loan Reinstated",
                LoanID = loan.LoanID
            };
            data.Write(adjustment);
            // Recalculation starts at the adjustment date.
            data.calculateLoan(adjustment.LoanID, adjustment.Date);
        }

        void DeferAndExtendLoan()
        {
            if (!IsOneLoanSelected) return;
            var loanDetails = new LoanDetails(data, ListVM.SelectedLoan.LoanID);
            // This is -1 when there are no due dates or when NextDueDate is not one of the
            // scheduled dates.
            int dueIndex = loanDetails.DueDates.IndexOf(loanDetails.Loan.NextDueDate);
            if (dueIndex == -1)
            {
                Common.ShowMessage("This loan cannot be extended automatically because it has no due dates or is due for a date that is not a scheduled due date.  Please adjust the settings on the Settings tab to extend the loan as needed.");
                return;
            }
            var deferredDate = loanDetails.Loan.NextDueDate;
            // When the deferred date is the last scheduled one, the payment moves one period later,
            // where the extended schedule puts its new last date.
            var newDueDate = dueIndex + 1 < loanDetails.DueDates.Count ? loanDetails.DueDates[dueIndex + 1] : Evlatia.Scheduling.ScheduleManager.GetOccurrences(new Evlatia.Scheduling.Schedule { FirstInstance = deferredDate, ScheduleType = loanDetails.PaymentSettings.Last().ScheduleType, NoEnd = Evlatia.Scheduling.ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 2 })[1];
            if (!Common.Confirm("Push the payment on " + deferredDate.ToShortDateString() + " back to " + newDueDate.ToShortDateString() + " and extend the loan by one payment?", "Confirm Delete")) return;

            var paymentSetting = loanDetails.PaymentSettings.Last();
            // A count already at int.MaxValue is left as it is, because adding one would wrap it
            // to a negative number. Otherwise the last payment setting gains one occurrence, so
            // the schedule runs one payment longer.
            if (paymentSetting.OccurrenceCount < int.MaxValue)
            {
                paymentSetting.OccurrenceCount++;
            }
            data.Write(paymentSetting);

            // This skips the payment on the next due date, defers its interest and moves the due
            // date to the following scheduled date.
            var specialSetting = new LoanSpecialSetting
            {
                EscrowHandling = SpecialEscrowHandling.Normal,
                SkipPayment = true,
                Date = loanDetails.Loan.NextDueDate,
                InterestHandling = SpecialInterestHandling.Defer,
                MoveDueDate = true,
                NewDueDate = newDueDate,
                LoanID = loanDetails.Loan.LoanID
            };
            data.Write(specialSetting);

            double deferredFees = 0d;
            foreach (var fee in loanDetails.OtherFeeSettings)
            {
                // Only a recurring fee that has more than one occurrence and falls on the deferred
                // date is counted. Fees with no schedule, with a schedule type stored as 255, or
                // with a count of 1 or less add nothing.
                if (fee.ScheduleType != ScheduleTypes.None && (int)fee.ScheduleType != 255 && fee.OccurrenceCount > 1 && ScheduleManager.GetDates(fee).Contains(deferredDate))
                {
                    // The total is rounded after each addition. For example, fees of 25 and 15
                    // both due on the deferred date give 40, which becomes a -40 Fees adjustment.
                    deferredFees = Common.RoundCurrency(deferredFees + fee.Amount);
                    // A fee whose count is already int.MaxValue still adds to the deferred total,
                    // but it is not written back.
                    if (fee.OccurrenceCount < int.MaxValue)
                    {
                        fee.OccurrenceCount++;
                        data.Write(fee);
                    }
                }
            }

            // The Fees adjustment is written only when the summed total is above zero.
            if (deferredFees > 0d)
            {
                var adjustment = new LoanAdjustment
                {
                    Account = AccountType.Fees,
                    Date = deferredDate,
                    Amount = -deferredFees,
                    Description = "Loan Deferred and Extended",
                    LoanID = loanDetails.Loan.LoanID
                };
                data.Write(adjustment);
            }
            // No start date is passed, because the payment, fee and special settings were all
            // changed.
            data.calculateLoan(loanDetails.Loan.LoanID);
        }

        #endregion

        #region Template support

        void BuildTemplateMenuItems()
        {
            var items = new List<FrameworkElement>();
            // Without a connected portfolio, or without the Templates permission, the menu is set
            // to an empty list.
            if (data != null && data.ConnectionState == PortfolioConnectionStates.Connected)
            {
                if (!data.CurrentPermissions.HasFlag(UserPermissions.Templates))
                {
                    TemplateMenuItems = items;
                    return;
                }

                // Templates flagged for the menu appear in MenuOrder ahead of the fixed entries.
                foreach (var template in data.Matches<Template>(rr => rr.ShowOnMenu == true).OrderBy(rr => rr.MenuOrder).ToList())
                {
                    var item = new MenuItem
                    {
                        Command = DoTemplateCommand,
                        CommandParameter = template.TemplateID.ToString(),
                        Header = template.Name,
                        ToolTip = template.Description
                    };
                    // Template entries are enabled only while at least one loan is selected.
                    // "Manage Templates..." has no such binding.
                    item.SetBinding(UIElement.IsEnabledProperty, "IsOneOrMoreLoanSelected");
                    items.Add(item);
                }

                items.Add(new Separator());
                var anyItem = new MenuItem
                {
                    Header = "Print Any Template...",
                    ToolTip = "Opens the template printer so you can choose the template you want to print.",
                    Command = DoTemplateCommand,
                    CommandParameter = "any"
                };
                anyItem.SetBinding(UIElement.IsEnabledProperty, "IsOneOrMoreLoanSelected");
                items.Add(anyItem);
                var manageItem = new MenuItem
                {
                    Header = "Manage Templates...",
                    ToolTip = "Open the template manager to create and edit the templates in your portfolio.",
                    Command = DoTemplateCommand,
                    CommandParameter = "Manage"
                };
                items.Add(manageItem);
            }
            TemplateMenuItems = items;
        }

        public List<FrameworkElement> TemplateMenuItems { get => TBLMKDGSVLKJKXVDTQHQ; set => SetProperty(() => TemplateMenuItems, ref TBLMKDGSVLKJKXVDTQHQ, value); }


        public RelayCommand DoTemplateCommand { get => GHMNQSZTZTNLJKBVWPGX ?? (GHMNQSZTZTNLJKBVWPGX = new RelayCommand(DoTemplate)); }
        
        /// <summary>
        /// The parameter is "Manage", "any" or a template ID string, and the match is
        /// case-sensitive. Any other string does nothing.
        /// </summary>
        void DoTemplate(object parameter)
        {
            var groupName = (string)parameter;
            if (groupName == "Manage")
            {
                ManageTemplates();
            }
            else if (groupName == "any")
            {
                ShowPrintTemplate(Guid.Empty);
            }
            else if (Guid.TryParse(groupName, out Guid tempId))
            {
                ShowPrintTemplate(tempId);
            }
        }


        void ShowPrintTemplate(Guid templateId)
        {
            var tempVM = new PrintTemplateVM(data, ListVM.SelectedLoans.Select(xx => data.Read<Loan>(xx.LoanID)).ToList());
            var window = new PrintTemplate
            {
                Owner = mainView,
                DataContext = tempVM
            };
            // SelectedTemplate stays null when no template has this ID. SingleOrDefault throws if
            // two templates share the ID.
            tempVM.SelectedTemplate = tempVM.Templates.SingleOrDefault(tt => tt.TemplateID == templateId);
            
            window.ShowDialog();
        }

        #endregion

    }
}
