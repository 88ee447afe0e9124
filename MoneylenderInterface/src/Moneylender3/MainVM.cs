/*
 * Builds the Reports menu and runs the Tools commands for the main window's view model.
 * RefreshReportsMenu reads the active report templates, drops those the current user lacks
 * permission for, and turns the rest into menu items that send each template's id to
 * DoReportCommand. DoReportAction turns that id back into a template and opens a report viewer
 * over the selected loans, or opens the report manager and rebuilds the menu when it closes.
 * ToolAction sends each tool string to a maintenance routine. Long routines report through
 * ProgressVal and ProgressMax, which a progress window bound to this view model displays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Moneylender3
{
    public partial class MainVM : MoneylenderInterface.Main.MainVM
    {
        #region Database
        private void RefreshReportsMenu()
        {
            // A fresh list is built on each call and assigned at the end, so a missing or
            // disconnected portfolio leaves the Reports menu empty rather than stale.
            var menu = new List<FrameworkElement>();
            if(data != null && data.ConnectionState == MoneylenderEntities3.PortfolioConnectionStates.Connected)
            {
                // Only templates whose Active flag is true are listed, in SortOrder; ToList below
                // runs the query once before the loop starts.
                var ireports = from rr in data.Matches<MoneylenderEntities3.Records.ReportTemplate>(rr => rr.Active == true)
                              orderby rr.SortOrder
                              select rr;
                foreach (var template in ireports.ToList())
                {
                    // A template counts as a one-loan report if its type is in
                    // ReportTemplateTypesFilter or if ReportAllLoans() returns true.
                    bool oneloan = ReportTemplateTypesFilter.Contains(template.Type);
                    if (!oneloan && template.ReportAllLoans())
                        oneloan = true;

                    // One-loan reports need the ExecuteReports permission and all others need
                    // ExecuteBlankLenderReports; a template failing its check gets no menu item.
                    if (oneloan && !data.CurrentPermissions.HasFlag(MoneylenderEntities3.UserPermissions.ExecuteReports))
                        continue;
                    if (!oneloan && !data.CurrentPermissions.HasFlag(MoneylenderEntities3.UserPermissions.ExecuteBlankLenderReports))
                        continue;

                    var menuitem = new MenuItem();
                    menuitem.Command = DoReportCommand;
                    // The template id travels as a string so that DoReportAction can tell it apart
                    // from the "Customize" parameter with Guid.TryParse.
                    menuitem.CommandParameter = template.GetReportTemplateId().ToString();
                    menuitem.Header = template.GetName();
                    menuitem.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    menuitem.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                    if (!string.IsNullOrEmpty(template.GetDescription()))
                        menuitem.ToolTip = template.GetDescription();
                    // The binding path is resolved against the item's DataContext, so one-loan
                    // reports are only enabled while IsOneLoanSelected is true.
                    if (oneloan)
                        menuitem.SetBinding(MenuItem.IsEnabledProperty, "IsOneLoanSelected");

                    menu.Add(menuitem);
                }
                // The Customize entry appears when the user holds either report permission, even
                // if no template passed the filters above.
                if (data.CurrentPermissions.HasFlag(MoneylenderEntities3.UserPermissions.ExecuteReports) || data.CurrentPermissions.HasFlag(MoneylenderEntities3.UserPermissions.ExecuteBlankLenderReports))
                {
                    menu.Add(new Separator());
                    var separator = new MenuItem() { Header = "Customize...", Command = DoReportCommand, CommandParameter = "Customize" };
                    menu.Add(separator);
                }

            }
            ReportsTransaction = menu;
        }

        #endregion Database



        #region Properties

        /// <summary>
        /// Holds the elements the Reports menu shows; RefreshReportsMenu replaces the whole list
        /// and never edits it in place.
        /// </summary>
        public List<FrameworkElement> ReportsTransaction
        {
            get { return _reportstransaction; }
            set { Set(() => ReportsTransaction, ref _reportstransaction, value); }
        }
        /// <summary>
        /// Created on first access and reused afterwards, so every report menu item shares one
        /// command instance.
        /// </summary>
        public SimpleCommand DoReportCommand
        {
            get
            {
                if (_doreportcommand == null)
                    _doreportcommand = new SimpleCommand(DoReportAction);

                return _doreportcommand;
            }
        }

        /// <summary>
        /// The parameter is either "Customize" or a template id string; anything that is not a
        /// valid Guid is ignored.
        /// </summary>
        private void DoReportAction(object report)
        {
            // Nothing opens while the main window is hidden.
            if (!mainView.IsVisible)
                return;

            if ((string)report == "Customize")
            {
                ShowReportManager();
                return;
            }

            if(Guid.TryParse((string)report, out var guid))
            {
                var read = data.Read<MoneylenderEntities3.Records.ReportTemplate>(guid);
                // If the template no longer exists, the menu is rebuilt so the missing entry
                // disappears, and no viewer opens.
                if (read == null)
                {
                    RefreshReportsMenu();
                    return;
                }

                var rt = new MoneylenderEntities3.Records.ReportTemplate();
                // The viewer is handed a new ReportTemplate filled from the stored record through
                // MakeCopy, not the record returned by Read.
                Evlatia.Common.MakeCopy(read, rt);

                // The viewer receives the Loan objects of all loans selected in the list, which
                // may be none for reports that do not need one loan.
                var vm = new MoneylenderInterface.Reports.ViewModels.ReportViewerVM(data, rt, ListVM.SelectedLoans.Select(sl => sl.Loan).ToList());
                var viewer = new MoneylenderInterface.Reports.Views.ReportViewer();
                viewer.DataContext = vm;
                // Visibility is checked again after the view model is built; if the main window is
                // hidden by then, the viewer is never shown.
                if (!mainView.IsVisible)
                    return;

                viewer.Owner = mainView;
                viewer.Show();
            }
        }

        /// <summary>
        /// The report manager is modal, so RefreshReportsMenu only runs after it closes and the
        /// menu then reflects any template changes made there.
        /// </summary>
        private void ShowReportManager()
        {
            var vm = new MoneylenderInterface.Reports.ViewModels.ReportManagerVM(data);
            var view = new MoneylenderInterface.Reports.Views.ReportManager() { DataContext = vm, Owner = mainView };
            view.ShowDialog();

            RefreshReportsMenu();
        }

        public bool DebugTesting
        {
            get { return _debugtesting; }
            set { Set(() => DebugTesting, ref _debugtesting, value); }
        }

        /// <summary>
        /// Created on first access and reused afterwards, so every tool menu item shares one
        /// command instance.
        /// </summary>
        public SimpleCommand ToolCommand
        {
            get
            {
                if (_toolcommand == null)
                    _toolcommand = new SimpleCommand(ToolAction);

                return _toolcommand;
            }
        }

        /// <summary>
        /// Dispatches on the exact, case-sensitive tool string; a string matching no case does
        /// nothing.
        /// </summary>
        private void ToolAction(object opv)
        {
            switch ((string)opv)
            {
                case "GenerateSampleData":
                    GenerateSampleData();
                    break;
                case "TagTest":
                    // TagTest does nothing unless a loan is selected; otherwise it builds a screen
                    // payment transaction for that loan dated today and saves its tag as XML.
                    if (ListVM.SelectedLoan == null)
                        break;

                    var tagtest = new MoneylenderInterface.PaymentTransactions.PaymentTransactionVM(MoneylenderEntities3.TemplateType.Screen);
                    tagtest.CreateAction(data.Read<MoneylenderEntities3.Records.Loan>(ListVM.SelectedLoan.LoanID), data, DateTime.Today);
                    tagtest.SaveTagAsXml();
                    break;
                case "ReCloseLoans":
                    ReCloseLoans();
                    break;
                case "Compress":
                    Compress();
                    break;
                case "GeneratePayments":
                    GeneratePayments();
                    break;
                case "SetAsPrepaidInterest":
                    SetAsPrepaidInterest();
                    break;
                case "ClearEscrowCharges":
                    ClearEscrowCharges();
                    break;
                case "SelectFromList":
                    SelectFromList();
                    break;
                case "BulkRateChange":
                    BulkRateChange();
                    break;
                case "BulkMaturityChange":
                    BulkMaturityChange();
                    break;
                case "BulkEngineChange":
                    BulkEngineChange();
                    break;
                case "BulkLateFeeCopy":
                    BulkLateFeeCopy();
                    break;
                case "StartRefresh":
                    // Portfolio settings are marked as changed with yesterday's date before
                    // RefreshBackup runs.
                    data.PortfolioSettings.PortfolioSettingsMadeChanges(DateTime.Today.AddDays(-1));
                    RefreshBackup();
                    break;
                case "cancelRefresh":
                    CancelRefresh();
                    break;
                case "AutoCloseSelected":
                    AutoCloseSelected();
                    break;
                case "ExportLoans":
                    ExportLoans();
                    break;
                case "ArchiveLoans":
                    ArchiveLoans();
                    break;
                case "CloseFromSameBorrower":
                    AutoCloseLoansToSameBorrower();
                    break;
                case "AutoPayments":
                    AutoPayments();
                    break;
                case "BulkLateFee":
                    BulkLateFee();
                    break;
                case "ClearSystemNotes":
                    ClearSystemNotes();
                    break;
                case "deletePayments":
                    DeletePayments();
                    break;
                case "removeOrphans":
                    RemoveOrphans();
                    break;
            }
        }

        private void GenerateSampleData()
        {
            // Declining the prompt returns before anything is written.
            var dlg = MoneylenderInterface.Common.YesNoMessageBox("This will add 100 randomly generated loans to your portfolio.  Don't use it on your production portfolio.", "Create 100 test loans?");
            if (!dlg)  return;

            // A single lender is written first, and all 100 generated loans point to its id
            // through their lender settings.
            var lender = new MoneylenderEntities3.Records.Lender();
            lender.SetCompanyName("Exemplar Loans");
            lender.SetCompanyEmail("invalid@notarealemail.eml");
            lender.MailingAddress = "123 Sample St";
            lender.MailingAddress2 = "Suite 1";
            lender.MailingCity = "Citytown";
            lender.MailingState = "ST";
            lender.MailingPostalCode = "98765";
            lender.MailingCountry = "USA";
            lender.SetContactName("Exemplar Loans");
            lender.SetContactPhone("203-555-1234");
            data.Write(lender);
            
            ProgressMax = 100;
            var progressWindow = new MoneylenderInterface.Views.Tools.ProgressWindow();
            progressWindow.DataContext = this;
            progressWindow.Owner = mainView;
            progressWindow.Show();

            // ProgressVal runs from 0 to 99 and is set before each loan is built.
            for (int i = 0; i < ProgressMax; i++)
            {
                ProgressVal = i;
                var loan = new MoneylenderEntities3.Records.Loan();
                loan.SetAccount(data.nextAccountNumber());
                loan.SetStatus(MoneylenderEntities3.LoanClosedStatuses.Open);
                loan.SetMultipleBorrowers(false);
                loan.SetDailyInterestMethod(MoneylenderEntities3.DailyInterestModifier.Fair);
                loan.SetType(MoneylenderEntities3.Records.LoanType.Closed);
                loan.SetIsTwin(false);
                data.Write(loan);

                var lenderSetting = new MoneylenderEntities3.Records.LoanLenderSetting();
                lenderSetting.SetLenderId(lender.GetId());
                lenderSetting.SetLoanId(loan.GetId());
                lenderSetting.SetFirst(DateTime.MinValue);
                lenderSetting.SetNoEnd(DateTime.MaxValue);
                lenderSetting.SetActiveFlag(true);
                // The lender setting spans DateTime.MinValue to DateTime.MaxValue with a split of
                // 1, making this lender the loan's only lender at every date.
                lenderSetting.SetSplit(1);
                data.Write(lenderSetting);
                
                {
                    // The start date is a random number of days in the past, between about 10000
                    // and 30 days before today.
                    var start = DateTime.Today.AddDays(Evlatia.TextFunctions.GetInstance().Next(-10000, -30));

                    var pnew = new MoneylenderEntities3.Records.LoanPrincipalSetting();
                    pnew.SetLoan(loan.GetId());
                    pnew.SetFirst(start);
                    pnew.SetCreator("Initial Principal Balance");
                    pnew.SetIsActive(true);
                    // Floor(r*90)+1 gives 1 to 90, so the balance is a multiple of 5000 between
                    // 55000 and 500000; for r = 0.5 it is (45+1)*5000+50000 = 280000.
                    pnew.SetBalance(MoneylenderInterface.Common.Round((double)((Math.Floor(Evlatia.TextFunctions.GetInstance().NextDouble() * 90)+1) * 5000 + 50000)));

                    data.Write(pnew);

                    var inew = new MoneylenderEntities3.Records.LoanInterestSetting();
                    inew.SetAmount(0);
                    inew.FirstInstance = start;
                    inew.SetInterestType(MoneylenderEntities3.Records.LoanInterestTypes.Interest);
                    inew.SetApr(true);
                    inew.SetLatePercent(0);
                    inew.NoEnd = Evlatia.Scheduling.ScheduleEndTypes.Never;
                    inew.SetLoanInterestId(loan.GetId());
                    // The rate is 5 plus up to 12, so it falls between 5 and 17.
                    inew.SetRate(5 + Evlatia.TextFunctions.GetInstance().NextDouble() * 12);
                    inew.ScheduleType = Evlatia.Scheduling.ScheduleTypes.CompoundMonthly;

                    data.Write(inew);

                    var pay = new MoneylenderEntities3.Records.LoanPaymentSetting();
                    pay.SetLoanPaymentId(loan.GetId());
                    pay.ScheduleType = Evlatia.Scheduling.ScheduleTypes.CompoundMonthly;
                    var firstPayment = start.AddMonths(2);
                    // The first payment falls on the 1st of the month two months after the start;
                    // a start on the 15th of month M gives the 1st of month M+2.
                    pay.FirstInstance = new DateTime(firstPayment.Year, firstPayment.Month, 1);
                    pay.SetName("Regular Payment Schedule");
                    pay.NoEnd = Evlatia.Scheduling.ScheduleEndTypes.Occurrences;
                    // The count is always a multiple of 6; a draw of 40 gives 240 payments.
                    pay.OccurrenceCount = Evlatia.TextFunctions.GetInstance().Next(30, 60) * 6;
                    // The payment amount comes from the principal balance, the interest rate at
                    // the schedule's first instance, the schedule type, the occurrence count and
                    // the loan settings, so the interest and principal records above must already
                    // hold their final values.
                    pay.SetAmount(MoneylenderEntities3.Calculator.CalculatorManager.GetTotalPayment(pnew.GetBalance(), inew.GetNext(inew.FirstInstance, data), pay.ScheduleType, pay.OccurrenceCount, loan.GetSettings()));
                    
                    data.Write(pay);
                    
                    // Create a new borrower
                    var b = new MoneylenderEntities3.Records.Borrower();
                    b.SetFirst(BorrowerFirstNames[Evlatia.TextFunctions.GetInstance().Next(BorrowerFirstNames.Count)]);
                    b.SetLast(BorrowerLastNames[Evlatia.TextFunctions.GetInstance().Next(BorrowerLastNames.Count)]);
                    b.MailingAddress = Evlatia.TextFunctions.GetInstance().Next(10000) + " Street Dr";
                    b.MailingCity = "Borrowerville";
                    b.MailingState = "PL";
                    b.MailingPostalCode = "12345";
                    // Each borrower gets a random first and last name from the sample lists and a
                    // random street number, and the physical address is copied from the mailing
                    // address.
                    b.SetSocial("000-00-0000");
                    b.SetIndividual(true);
                    b.PhysicalAddress = b.MailingAddress;
                    b.PhysicalCity = b.MailingCity;
                    b.PhysicalState = b.MailingState;
                    b.PhysicalPostalCode = b.MailingPostalCode;
                    
                    data.Write(b);
                    
                    var borrower = new MoneylenderEntities3.Records.LoanBorrowerSetting();
                    borrower.SetLoanId(loan.GetId());
                    borrower.SetBorrowerId(b.GetId());
                    borrower.SetFirst(DateTime.MinValue);
                    borrower.SetNoEnd(DateTime.MaxValue);
                    borrower.SetActiveFlag(true);
                    // The borrower setting spans the widest DateTime range and is marked primary,
                    // linking this borrower to the loan at every date.
                    borrower.SetPrimaryFlag(true);
                    
                    data.Write(borrower);

                    // auto generate all payments
                    var instances = Evlatia.Scheduling.ScheduleManager.ConstructInstances(pay);
                    // The loop stops at the first instance later than today, so only instances up
                    // to that point become payment records.
                    for(int k=0; k<instances.Count; k++)
                    {
                        if (instances[k] > DateTime.Today)
                            break;
                        var payment = new MoneylenderEntities3.Records.Payment();
                        payment.SetLoan(loan.GetId());
                        payment.SetSchedule(pay.GetId());
                        // Comments are numbered from 1, so the first instance gets "pmt #1".
                        payment.SetComment("pmt #" + (k + 1).ToString());
                        payment.SetEffective(instances[k]);
                        payment.SetPaymentType(MoneylenderEntities3.PaymentTypes.Normal);

                        data.Write(payment);
                    }
                }
            }
            progressWindow.Close();
            // RefreshActions runs once, after all 100 loans and the progress window are done.
            RefreshActions();
        }

        private void ReCloseLoans()
        {
            var dlg = MoneylenderInterface.Common.YesNoMessageBox("This will re-close all unsatisfied loans on their current close dates.  It can set valid charge off numbers for loans that were imported from Moneylender 2 using a version of Moneylender 3 that was released before November 28th, 2017.  Click Yes to automatically reset the chargeoff amounts on closed loans.", "Re-Close Unsatisfied Loans");
            if (!dlg) return;
            ProgressVal = 0;
            ProgressMax = 100;
            // The progress window is kept in the ProgressWindow property; the worker thread
            // updates ProgressVal and ProgressMax and sets the property back to null when it
            // finishes.
            ProgressWindow = new MoneylenderInterface.Views.Tools.ProgressWindow() { DataContext = this, Owner = mainView};
            ProgressWindow.Show();
            var thread = new Thread(ReCloseLoansThread);
            // The worker runs as STA, which WPF requires of any thread that creates UI objects.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private void ReCloseLoansThread()
        {
            // Only loans whose status is Unsatisfied are processed; the comparison is made on the
            // enum values cast to int.
            var loans = from ll in data.Matches<MoneylenderEntities3.Records.Loan>(ll => (int)ll.Status == (int)MoneylenderEntities3.LoanClosedStatuses.Unsatisfied)
                            select ll;
            var survivors = loans.ToList();
            // The initial maximum of 100 is replaced by the real number of loans once the list is
            // known.
            ProgressMax = survivors.Count;
            
            for (int i = 0; i < survivors.Count; i++)
            {
                ProgressVal = i;
                // The close date is read while the loan is still closed, then reused as the
                // closing date after the loan is reopened.
                var date = survivors[i].GetCloseDate();

                survivors[i].SetStatus(MoneylenderEntities3.LoanClosedStatuses.Open);
                data.Write(survivors[i]);
                // Status Open is written and the loan recalculated before the closing view model
                // is built from it.
                data.calculateLoan(survivors[i].GetId());

                var vm = new MoneylenderInterface.PayoffClosing.LoanClosingVM(data, survivors[i]);
                vm.ClosingDate = date;
                // The closing view model is driven step by step until it reaches Overview, and
                // SaveClose then closes the loan again on the saved date.
                while (vm.ClosingStep != MoneylenderInterface.PayoffClosing.LoanClosingVM.ClosingSteps.Overview)
                    vm.PerformNext();
                vm.SaveClose();
            }

            // Save runs once, after every loan has been processed, and before the completion
            // message is shown.
            Dispatcher.CurrentDispatcher.Invoke(new Action(Save));
            ProgressWindow = null;
            MoneylenderInterface.Common.InfoMessageBox("All unsatisfied loans have been re-closed.");
        }
        
        private void GeneratePayments()
        {
            // The tool runs only when exactly one loan is selected; it opens a modal dialog built
            // from that loan's LoanDetails.
            if (!IsOneLoanSelected) return;
            var vm = new MoneylenderInterface.Tools.AutoGeneratePaymentsVM(data, new LoanDetails(data, ListVM.SelectedLoan.LoanID));
            var view = new MoneylenderInterface.Tools.AutoGeneratePayments() { DataContext = vm, Owner = mainView};
            view.ShowDialog();
        }


        #endregion Commands
    }
}
