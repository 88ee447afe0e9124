/*
 * Builds the main view model's Reports menu and runs the commands behind it and behind the Tools
 * menu. BuildReportsMenu reads the menu-flagged report templates from the open portfolio in data,
 * filters them by the user's permissions and publishes them as MenuItems through
 * ReportsTransaction. Each item is bound to DoReportCommand, with the template ID as its
 * parameter. DoReport either opens a viewer on that template and the selected loans, or opens the
 * report manager and then rebuilds the menu. DoTool dispatches on a string key to maintenance
 * tools that write loans, payments and settings through data and recalculate the loans they
 * change; ReCloseLoans does its work on a separate STA thread while a progress window bound to
 * ProgressVal and ProgressMax is shown.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using Evlatia.Scheduling;
using MineDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using MoneylenderInterface;
using MoneylenderInterface.Views.Tools;
using MoneylenderInterface.Reports.ViewModels;
using MoneylenderInterface.Reports.Views;
using MoneylenderInterface.Tools;
using MoneylenderInterface.PayoffClosing;
using System.Threading;

namespace MoneylenderInterface;

public partial class MainVM
{
    /// <summary>
    /// Rebuilds the whole menu on each call. When data is null or the portfolio isn't open, an
    /// empty list is published, which clears the menu.
    /// </summary>
    private void BuildReportsMenu()
    {
        List<FrameworkElement> items = new List<FrameworkElement>();
        if (data != null && data.ConnectionState == PortfolioConnectionStates.Open)
        {
            // Only templates flagged ShowOnMenu are listed, in SortOrder order, and ToList takes a
            // snapshot before the loop starts.
            foreach (ReportTemplate template in data.Matches<ReportTemplate>(rr => rr.ShowOnMenu == true).OrderBy(rr => rr.SortOrder).ToList())
            {
                // A template counts as a loan report if its type is in this set. It then needs
                // the loan-report permission, and otherwise the portfolio-report permission.
                bool loanReport = _reportTemplateTypes.Contains(template.ReportType);
                if (loanReport && !data.CurrentPermissions.HasFlag(UserPermissions.LoanReports))
                {
                    continue;
                }
                if (!loanReport && !data.CurrentPermissions.HasFlag(UserPermissions.PortfolioReports))
                {
                    continue;
                }
                MenuItem item = new MenuItem();
                item.Command = DoReportCommand;
                // The ID is passed as a string so DoReport can tell it apart from the "Customize"
                // keyword with Guid.TryParse.
                item.CommandParameter = template.ReportTemplateID.ToString();
                item.Header = template.ReportName;
                item.HorizontalContentAlignment = HorizontalAlignment.Left;
                item.VerticalContentAlignment = VerticalAlignment.Center;
                if (!string.IsNullOrEmpty(template.Description))
                {
                    item.ToolTip = template.Description;
                }
                if (loanReport)
                {
                    // Binds enablement to IsOneLoanSelected on the item's data context, so loan
                    // reports follow the current loan selection.
                    item.SetBinding(UIElement.IsEnabledProperty, "IsOneLoanSelected");
                }
                items.Add(item);
            }
            // The separator and the Customize entry appear for a user with either report
            // permission, even when no template passed the filters above.
            if (data.CurrentPermissions.HasFlag(UserPermissions.LoanReports) || data.CurrentPermissions.HasFlag(UserPermissions.PortfolioReports))
            {
                items.Add(new Separator());
                MenuItem customize = new MenuItem() { Header = "Customize...", Command = DoReportCommand, CommandParameter = "Customize" };
                items.Add(customize);
            }
        }
        // Assigning through the setter raises the change notification via SetProperty, so a bound
        // menu picks up the new list.
        ReportsTransaction = items;
    }

    public List<FrameworkElement> ReportsTransaction
    {
        get { return reportsMenuItems; }
        set { SetProperty(() => ReportsTransaction, ref reportsMenuItems, value); }
    }

    /// <summary>
    /// Created lazily on first access and cached in doReportCommand, so every report menu item
    /// shares one command instance.
    /// </summary>
    public RelayCommand DoReportCommand
    {
        get
        {
            if (doReportCommand == null)
            {
                doReportCommand = new RelayCommand(DoReport);
            }
            return doReportCommand;
        }
    }

    /// <summary>
    /// The parameter is the string set as CommandParameter, either "Customize" or a template ID.
    /// Anything that is neither does nothing, and nothing runs while the main view is hidden.
    /// </summary>
    private void DoReport(object parameter)
    {
        if (!mainView.IsVisible)
        {
            return;
        }
        if ((string)parameter == "Customize")
        {
            CustomizeReports();
            return;
        }
        Guid templateID;
        if (Guid.TryParse((string)parameter, out templateID))
        {
            // A template deleted since the menu was built reads back as null; the menu is then
            // rebuilt so the stale entry disappears.
            ReportTemplate stored = data.Read<ReportTemplate>(templateID);
            if (stored == null)
            {
                BuildReportsMenu();
                return;
            }
            // The viewer works on a new ReportTemplate filled from the stored one by
            // CopyProperties, not on the object returned by Read.
            ReportTemplate template = new ReportTemplate();
            Evlatia.Common.CopyProperties(stored, template);
            // The selected loans are passed for every report type, each list item read into a loan
            // through ReadLoan.
            ReportViewerVM viewerVM = new ReportViewerVM(data, template, ListVM.SelectedLoans.Select(ReadLoan).ToList());
            ReportViewer viewer = new ReportViewer();
            viewer.DataContext = viewerVM;
            // Visibility is checked again after the viewer model is built, so no viewer opens over
            // a main window that has since been hidden.
            if (!mainView.IsVisible)
            {
                return;
            }
            viewer.Owner = mainView;
            // Show is modeless, so several report viewers can stay open beside the main window.
            viewer.Show();
        }
    }

    /// <summary>
    /// ShowDialog blocks until the manager closes, and only then is the menu rebuilt to reflect any
    /// added, removed or reordered templates.
    /// </summary>
    private void CustomizeReports()
    {
        ReportManagerVM managerVM = new ReportManagerVM(data);
        new ReportManager() { DataContext = managerVM, Owner = mainView }.ShowDialog();
        BuildReportsMenu();
    }

    public bool DebugTesting
    {
        get { return debugTesting; }
        set { SetProperty(() => DebugTesting, ref debugTesting, value); }
    }

    /// <summary>
    /// Created lazily once and shared by every tool menu entry.
    /// </summary>
    public RelayCommand ToolCommand
    {
        get
        {
            if (toolCommand == null)
            {
                toolCommand = new RelayCommand(DoTool);
            }
            return toolCommand;
        }
    }

    private void DoTool(object parameter)
    {
        // The key is compared case-sensitively, so "cancelRefresh" and "deletePayments" must match
        // exactly; an unknown key does nothing.
        switch ((string)parameter)
        {
            case "GenerateSampleData":
                GenerateSampleData();
                break;
            case "TagTest":
                // Needs a selected loan. It shows the report tags a statement would produce for
                // that loan, for a period starting today.
                if (ListVM.SelectedLoan == null)
                {
                    break;
                }
                StatementData tags = new StatementData(TemplateType.Statement, data.PortfolioSettings);
                tags.AddLoanData(new StatementPeriodData { StartDate = DateTime.Today }, data.Read<Loan>(ListVM.SelectedLoan.LoanID), data);
                Common.ShowMessage(tags.ReportTags());
                break;
            case "ReCloseLoans":
                ReCloseLoans();
                break;
            case "Compress":
                CompressPortfolio();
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
                SelectLoansFromList();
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
                // LastCalculation is moved back to yesterday so it is older than today when
                // StartRefresh runs.
                data.PortfolioSettings.LastCalculation = DateTime.Today.AddDays(-1);
                StartRefresh();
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
                CloseFromSameBorrower();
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

    /// <summary>
    /// Writes one lender. For each of 100 loans it then writes the loan, its lender link,
    /// principal, interest, payment schedule, borrower, borrower link and a payment for each due
    /// date up to today, and finally refreshes.
    /// </summary>
    private void GenerateSampleData()
    {
        if (!Common.AskYesNo("This will add 100 randomly generated loans to your portfolio.  Don't use it on your production portfolio.", "Create 100 test loans?"))
        {
            return;
        }
        Lender lender = new Lender();
        lender.Company = "Exemplar Loans";
        lender.EmailAddress = "invalid@notarealemail.eml";
        lender.MailingAddress = "123 Sample St";
        lender.MailingAddress2 = "Suite 1";
        lender.MailingCity = "Citytown";
        lender.MailingState = "ST";
        lender.MailingPostalCode = "98765";
        lender.MailingCountry = "USA";
        lender.PayableTo = "Exemplar Loans";
        lender.ServicePhone = "203-555-1234";
        data.Write(lender);

        ProgressMax = 100;
        ProgressWindow progress = new ProgressWindow();
        progress.DataContext = this;
        progress.Owner = mainView;
        progress.Show();
        // The loop runs on the calling thread, updating ProgressVal from 0 to 99.
        for (int i = 0; i < ProgressMax; i++)
        {
            ProgressVal = i;
            Loan loan = new Loan();
            loan.AccountNumber = data.nextAccountNumber();
            loan.Closed = LoanClosedStatuses.Open;
            loan.DailyInterestModifier = DailyInterestModifier.Default;
            loan.LoanType = LoanType.Amortized;
            data.Write(loan);

            LoanLenderSetting lenderSetting = new LoanLenderSetting();
            lenderSetting.LenderID = lender.LenderID;
            lenderSetting.LoanID = loan.LoanID;
            // MinValue and MaxValue make the lender link cover any date; the borrower link below
            // uses the same bounds.
            lenderSetting.InterestBegins = DateTime.MinValue;
            lenderSetting.InterestEnds = DateTime.MaxValue;
            lenderSetting.IsServicingLender = true;
            lenderSetting.OwnershipRatio = 1;
            data.Write(lenderSetting);

            // Random.Next excludes its upper bound, so the start date is 31 to 10,000 days before
            // today.
            DateTime startDate = DateTime.Today.AddDays(Evlatia.TextFunctions.Random.Next(-10000, -30));

            LoanPrincipalSetting principal = new LoanPrincipalSetting();
            principal.LoanID = loan.LoanID;
            principal.DatePaid = startDate;
            principal.Description = "Initial Principal Balance";
            // Floor(NextDouble()*90+1) is 1 to 90, so the principal is 55,000 to 500,000 in steps
            // of 5,000; for example 0.5 gives 46, and 46*5000+50000 = 280,000.
            principal.PrincipalAmount = Common.RoundCurrency(Math.Floor(Evlatia.TextFunctions.Random.NextDouble() * 90 + 1) * 5000 + 50000);
            data.Write(principal);

            LoanInterestSetting interest = new LoanInterestSetting();
            interest.FirstInstance = startDate;
            interest.InterestType = LoanInterestTypes.AnnualRate;
            interest.MinVariableRate = 0;
            interest.NoEnd = ScheduleEndTypes.NoEnd;
            interest.LoanID = loan.LoanID;
            // The rate ranges from 5 up to, but not including, 17.
            interest.Rate = 5 + Evlatia.TextFunctions.Random.NextDouble() * 12;
            interest.ScheduleType = ScheduleTypes.Monthly;
            data.Write(interest);

            LoanPaymentSetting payments = new LoanPaymentSetting();
            payments.LoanID = loan.LoanID;
            payments.ScheduleType = ScheduleTypes.Monthly;
            // The first payment falls on day 1 of the month two months after the start month, so a
            // start in month 3 gives day 1 of month 5.
            payments.FirstInstance = new DateTime(startDate.AddMonths(2).Year, startDate.AddMonths(2).Month, 1);
            payments.Description = "Regular Payment Schedule";
            payments.NoEnd = ScheduleEndTypes.OccurrenceCount;
            // Next(30, 60) returns 30 to 59, so there are 180 to 354 payments, always a multiple
            // of 6.
            payments.OccurrenceCount = Evlatia.TextFunctions.Random.Next(30, 60) * 6;
            // The amount comes from the principal, rate, schedule and occurrence count chosen
            // above, so it must be computed after all of them are set.
            payments.PaymentAmount = CalculatorManager.CalculatePaymentAmount(principal.PrincipalAmount, interest.Rate, payments.ScheduleType, payments.OccurrenceCount, loan.DailyInterestModifier, 2, data.PortfolioSettings.InterestModifier);
            data.Write(payments);

            Borrower borrower = new Borrower();
            borrower.FirstName = BorrowerFirstNames[Evlatia.TextFunctions.Random.Next(BorrowerFirstNames.Count)];
            borrower.LastName = BorrowerLastNames[Evlatia.TextFunctions.Random.Next(BorrowerLastNames.Count)];
            borrower.MailingAddress = Evlatia.TextFunctions.Random.Next(10000).ToString() + " Street Dr";
            borrower.MailingCity = "Borrowerville";
            borrower.MailingState = "PL";
            borrower.MailingPostalCode = "12345";
            borrower.SSN = "000-00-0000";
            borrower.IsSSN = true;
            borrower.PhysicalAddress = borrower.MailingAddress;
            borrower.PhysicalCity = borrower.MailingCity;
            borrower.PhysicalState = borrower.MailingState;
            borrower.PhysicalPostalCode = borrower.MailingPostalCode;
            data.Write(borrower);

            LoanBorrowerSetting borrowerSetting = new LoanBorrowerSetting();
            borrowerSetting.LoanID = loan.LoanID;
            borrowerSetting.BorrowerID = borrower.BorrowerID;
            borrowerSetting.DateBeginning = DateTime.MinValue;
            borrowerSetting.DateEnding = DateTime.MaxValue;
            borrowerSetting.IsPrimary = true;
            data.Write(borrowerSetting);

            // The break relies on GetDates returning dates in ascending order. Only due dates up
            // to and including today get a payment.
            List<DateTime> dueDates = ScheduleManager.GetDates(payments);
            for (int j = 0; j < dueDates.Count; j++)
            {
                if (dueDates[j] > DateTime.Today)
                {
                    break;
                }
                Payment payment = new Payment();
                payment.LoanID = loan.LoanID;
                // Payments are numbered from 1 in schedule order.
                payment.Description = "pmt #" + (j + 1).ToString();
                payment.PaymentDate = dueDates[j];
                payment.PaymentType = PaymentTypes.Regular;
                data.Write(payment);
            }
        }
        progress.Close();
        // Refresh runs after all loans are written, so they appear together.
        Refresh();
    }

    /// <summary>
    /// The progress window is shown on the UI thread, and the work then runs on a worker thread so
    /// the window stays responsive. The thread is set to STA because WPF requires it on threads
    /// that create UI objects.
    /// </summary>
    private void ReCloseLoans()
    {
        if (!Common.AskYesNo("This will re-close all unsatisfied loans on their current close dates.  It can set valid charge off numbers for loans that were imported from Moneylender 2 using a version of Moneylender 3 that was released before November 28th, 2017.  Click Yes to automatically reset the chargeoff amounts on closed loans.", "Re-Close Unsatisfied Loans"))
        {
            return;
        }
        ProgressVal = 0;
        ProgressMax = 100;
        toolProgressWindow = new ProgressWindow() { DataContext = this, Owner = mainView };
        toolProgressWindow.Show();
        Thread worker = new Thread(ReCloseLoansWorker);
        worker.SetApartmentState(ApartmentState.STA);
        worker.Start();
    }

    /// <summary>
    /// Each unsatisfied loan is reopened, recalculated and closed again on its previous closed
    /// date.
    /// </summary>
    private void ReCloseLoansWorker()
    {
        Loan[] loans = data.Matches<Loan>(ll => ll.Closed == LoanClosedStatuses.Unsatisfied);
        ProgressMax = loans.Length;
        for (int i = 0; i < loans.Length; i++)
        {
            ProgressVal = i;
            // The closed date is saved before the status change and the recalculation, then reused
            // as the closing date.
            DateTime closedDate = loans[i].ClosedDate;
            loans[i].Closed = LoanClosedStatuses.Open;
            data.Write(loans[i]);
            data.calculateLoan(loans[i].LoanID);
            LoanClosingVM closing = new LoanClosingVM(data, loans[i]);
            closing.ClosingDate = closedDate;
            // Steps through the closing without user input until it reaches Overview, where Finish
            // is called.
            while (closing.CurrentStep != LoanClosingVM.ClosingSteps.Overview)
            {
                closing.NextStep();
            }
            closing.Finish();
        }
        // The progress window belongs to the UI thread, so it is closed through the main view's
        // Dispatcher; Invoke waits until that is done.
        mainView.Dispatcher.Invoke(new Action(CloseProgressWindow));
        toolProgressWindow = null;
        Common.ShowMessage("All unsatisfied loans have been re-closed.");
    }

    private void GeneratePayments()
    {
        if (!IsOneLoanSelected)
        {
            return;
        }
        // The dialog is modal and works on a LoanBundle for the single selected loan.
        AutoGeneratePaymentsVM vm = new AutoGeneratePaymentsVM(data, new LoanBundle(data, ListVM.SelectedLoan.LoanID));
        new AutoGeneratePayments() { DataContext = vm, Owner = mainView }.ShowDialog();
    }

    private void SetAsPrepaidInterest()
    {
        if (!IsOneOrMoreLoanSelected)
        {
            return;
        }
        if (!Common.AskYesNo("Set all payments on the first date a payment was received on this loan as prepaid interest/fee payments?", "Change Payments to Prepaid Interest"))
        {
            return;
        }
        // Loans without payments are skipped. For the others, every payment on the earliest
        // payment date becomes prepaid interest, so two payments on that first day both change.
        foreach (LoanListItemVM item in ListVM.SelectedLoans)
        {
            LoanBundle bundle = new LoanBundle(data, item.LoanID);
            if (bundle.Payments.Count >= 1)
            {
                DateTime firstDate = bundle.Payments.Min(pp => pp.PaymentDate);
                foreach (Payment payment in bundle.Payments.Where(pp => pp.PaymentDate == firstDate))
                {
                    payment.PaymentType = PaymentTypes.PrepaidInterest;
                    data.Write(payment);
                }
                // Recalculation starts from that first date because the changed payments are the
                // loan's earliest.
                data.calculateLoan(bundle.Loan.LoanID, firstDate);
            }
        }
    }

    private void SelectLoansFromList()
    {
        SelectFromListVM vm = new SelectFromListVM();
        bool? result = new SelectFromList() { Owner = mainView, DataContext = vm }.ShowDialog();
        if (result == true)
        {
            // The selection is cleared first, so only loans that match an entry end up selected.
            ListVM.ClearSelection();
            List<LoanListItemVM> selected = new List<LoanListItemVM>();
            foreach (string line in vm.Entries)
            {
                string accountNumber = line.Trim();
                foreach (LoanListItemVM item in ListVM.VisibleLoans)
                {
                    // Matching uses the account-number column, trimmed, against each trimmed entry.
                    // An account number that appears on several visible loans selects all of them,
                    // and entries with no match are ignored.
                    if (item.Summary.DisplayValues[Common.currentSettings.GetColumnIndex("LoanAccountNumber")].Trim() == accountNumber)
                    {
                        item.IsSelected = true;
                        selected.Add(item);
                    }
                }
            }
            // Matches are collected during the scan and added to the selected loans only after
            // UpdateSelection runs.
            ListVM.UpdateSelection(false);
            foreach (LoanListItemVM item in selected)
            {
                ListVM.AddSelectedLoan(item);
            }
        }
    }
}
