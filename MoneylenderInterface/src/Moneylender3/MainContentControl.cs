/*
 * Builds the template menu items, routes their commands to the print and template-manager dialogs,
 * and opens the custom loan template manager. BuildTemplateMenuItems produces an empty list when
 * no portfolio is open or the user lacks the GenerateStatements permission. Otherwise it lists the
 * menu-flagged templates in MenuOrder, then a separator, a print-any item and a manage item. Every
 * item shares DoTemplateCommand and is told apart only by its CommandParameter string, which
 * DoTemplate maps back to an action. Print dialogs receive the loans currently selected in ListVM.
 */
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
using MoneylenderInterface.Templates;
using MoneylenderInterface.VariableInterest;
using MoneylenderInterface.Views.OtherRecords;
using MoneylenderInterface.ViewModels.OtherRecords;
using Moneylender2;
using MoneylenderInterface.Inventory;
using Evlatia.Scheduling;
using MoneylenderInterface.NewLoan.Custom;
using MoneylenderInterface.PayoffClosing;
using MoneylenderInterface.ViewModels.Wizards;

namespace MoneylenderInterface
{
    public partial class MainVM
    {
        private List<FrameworkElement> templateMenuItems;
        private RelayCommand doTemplateCommand;

        #region Loan actions

        void ManageCustomLoanTemplates()
        {
            var vm = new CustomLoanTemplatesVM(data);
            var win = new CustomLoanTemplates
            {
                DataContext = vm,
                Owner = mainView
            };
            win.ShowDialog();
            // Runs only after the modal dialog has closed, so edits made there are picked up.
            getCustomLoanOptions();
        }

        #endregion

        #region Template support

        void BuildTemplateMenuItems()
        {
            var items = new List<FrameworkElement>();
            if (data != null && data.ConnectionState == PortfolioConnectionStates.Open)
            {
                if (!data.CurrentPermissions.HasFlag(UserPermissions.GenerateStatements))
                {
                    // Assigning the empty list replaces any items built earlier, so a user without
                    // the permission sees no template entries.
                    TemplateMenuItems = items;
                    return;
                }

                // Only templates with ShowOnMenu exactly true are listed; the ID is sent as a
                // string so it can share the parameter channel with "any" and "Manage".
                foreach (var template in data.Matches<Template>(rr => rr.ShowOnMenu == true).OrderBy(rr => rr.MenuOrder).ToList())
                {
                    var item = new MenuItem
                    {
                        Command = DoTemplateCommand,
                        CommandParameter = template.TemplateID.ToString(),
                        Header = template.Title,
                        ToolTip = template.Description
                    };
                    // The path resolves against the DataContext the item inherits once placed in
                    // the menu; the manage item has no such binding, so it stays enabled with no
                    // loan selected.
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

        public List<FrameworkElement> TemplateMenuItems { get => templateMenuItems; set => SetProperty(() => TemplateMenuItems, ref templateMenuItems, value); }


        /// <summary>
        /// Created on first access and reused by every menu item.
        /// </summary>
        public RelayCommand DoTemplateCommand { get => doTemplateCommand ?? (doTemplateCommand = new RelayCommand(DoTemplate)); }
        
        void DoTemplate(object parameter)
        {
            var groupName = (string)parameter;
            if (groupName == "Manage")
            {
                ManageTemplates();
            }
            else if (groupName == "any")
            {
                // Guid.Empty stands for no preselected template.
                ShowPrintTemplate(Guid.Empty);
            }
            else if (Guid.TryParse(groupName, out Guid tempId))
            {
                // Strings that are neither keyword nor a valid Guid fall through and do nothing.
                ShowPrintTemplate(tempId);
            }
        }


        void ShowPrintTemplate(Guid templateId)
        {
            // Each selected loan is read again from data by its LoanID.
            var tempVM = new PrintTemplateVM(data, ListVM.SelectedLoans.Select(xx => data.Read<Loan>(xx.LoanID)).ToList());
            var window = new PrintTemplate
            {
                Owner = mainView,
                DataContext = tempVM
            };
            // With Guid.Empty this finds no match unless a template has that ID, so nothing is
            // preselected; two templates sharing an ID would make SingleOrDefault throw.
            tempVM.SelectedTemplate = tempVM.Templates.SingleOrDefault(tt => tt.TemplateID == templateId);
            
            window.ShowDialog();
        }

        #endregion

    }
}
