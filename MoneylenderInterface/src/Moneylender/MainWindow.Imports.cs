using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface;
using MoneylenderInterface.BackplaneProcess;
using MoneylenderInterface.Controls;
using MoneylenderInterface.Interop.Excel;
using MoneylenderInterface.Interop.Excel.Borrowers;
using MoneylenderInterface.Interop.Excel.Loans;
using MoneylenderInterface.Interop.Excel.Payments;
using MoneylenderInterface.Interop.ImportMLP2Wizard;
using MoneylenderInterface.Networking;
using MoneylenderInterface.Views;
using MoneylenderInterface.Views.File;
using MoneylenderInterface.Views.Wizards;
using MineDex;
using Common = MoneylenderInterface.Common;

namespace MoneylenderInterface
{
    /// <summary>
    /// File ▸ Import of the main view model: Moneylender 2 portfolios, and borrowers, payments and
    /// loans from Excel.
    /// </summary>
    public partial class MainVM
    {
        private void UpgradeTemplatesFile()
        {
            using (var templates = new TemplatesPortfolio(Common.DefaultTemplatesFile))
            {
                foreach (var t in templates.Read<Template>())
                    TemplatesPortfolio.CopyOrUpdate(templates, data, t.TemplateID);

                foreach (var t in templates.Read<ReportTemplate>())
                    TemplatesPortfolio.CopyOrUpdate(templates, data, t.ReportTemplateID);
            }
        }

        /// <summary>
        /// Imports a Moneylender 2 portfolio into the current portfolio.
        /// </summary>
        partial void UpgradeMLP2File(string mlp2FilePath)
        {
            if (data?.ConnectionState == PortfolioConnectionStates.Open)
            {
                ImportFromMLP2Wizard(mlp2FilePath);
                return;
            }


            if (!Common.QueryUser("Do you want to upgrade this Moneylender 2 portfolio?", "Upgrade Portfolio"))
                return;

            string defaultMLP3FileName = mlp2FilePath + "3";
            if (File.Exists(defaultMLP3FileName))
            {
                if (Common.QueryUser("You already have a Moneylender 3 portfolio with this name. Erase it and import your loans from Moneylender 2?", "Confirm Delete"))
                    File.Delete(defaultMLP3FileName);
                else
                    return;

            }
            var mlp3 = new FilePortfolio();
            mlp3.Open(defaultMLP3FileName);
            mlp3.OpenActualFileWithPassword(FilePortfolio.DefaultPassword);

            data = mlp3;
            UpgradeTemplatesFile();

            Common.Settings.LastPortfolio = defaultMLP3FileName;
            Common.Settings.Save();

            SetData();
            ImportFromMLP2Wizard(mlp2FilePath);
        }

        partial void ImportFromMLP2Wizard(string importMLP2FileName)
        {
            if (data == null)
                return;

            var importWindow = new MainWizardWindow();
            importWindow.Owner = mainView;
            importWindow.Title = "Import Moneylender 2 Data";
            
            var importVM = new ImportFromMLP2VM(data, importWindow.Dispatcher, importMLP2FileName);
            importWindow.DataContext = importVM;

            importWindow.ShowDialog();
            importVM.Dispose();
            RefreshPortfolio();
            SavePortfolioSettings();
        }

        partial void ImportBorrowersFromExcel()
        {
            using (var importVM = new ImportBorrowersVM(data))
            {
                var importWindow = new MultistepWindow()
                {
                    DataContext = importVM,
                    Owner = mainView,
                    Title = "Import Borrowers from Excel"
                };

                importWindow.ShowDialog();
            }
        }

        partial void ImportPaymentsFromExcel()
        {
            var importVM = new ImportPaymentsVM(data);
            importVM.SelectedLoan = IsOneLoanSelected ? data.Read<Loan>(ListVM.SelectedLoan.LoanID) : null;

            using (var vm = importVM)
            {
                var importWindow = new MultistepWindow()
                {
                    DataContext = vm,
                    Owner = mainView,
                    Title = "Import Payments from Excel"
                };

                importWindow.ShowDialog();
            }
        }

        partial void ImportLoansFromExcel()
        {
            var importVM = new ImportLoanWizardVM();
            importVM.ImportExcelLoans(mainView, data);

            importVM.Dispose();
        }
    }
}
