using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Forms = System.Windows.Forms;

namespace MoneylenderInterface.Templates
{
    /// <summary>
    /// Prints one of the portfolio's templates for the chosen loans: print, preview, save as a PDF
    /// file, or e-mail it to each loan's borrowers (005's TemplatePrinter; SMTP settings from the
    /// user's settings). A template printed for one purpose (an escrow analysis, a check, a payoff
    /// quote, a disbursal agreement) gets that purpose's values as the printer's additional data.
    /// Each loan is one statement task: e-mailed where the template is a statement and the
    /// borrower has an address, printed otherwise.
    /// </summary>
    public class PrintTemplateVM : ViewModelBase
    {
        private readonly IPortfolioAccess portfolio;
        private readonly object context;
        private List<Template> templates;
        private Template selectedTemplate;
        private DateTime statementDate = DateTime.Today;
        private RelayCommand doSomething;
        private readonly List<Loan> chosenLoans;
        private List<StatementTasksVM> tasks;
        private BatchWordVM batch;
        private DateTime startDate = DateTime.Today, endDate = DateTime.Today.AddMonths(1);

        public PrintTemplateVM(IPortfolioAccess portfolio, List<Loan> loans)
        {
            this.portfolio = portfolio;
            chosenLoans = loans;
            Batches = Enum.GetValues(typeof(SelectionChoice)).Cast<SelectionChoice>().Select(choice => new BatchWordVM { Choice = choice, Title = choice.ToString(), NeedDates = choice.ToString().EndsWith("BetweenDates") }).ToList();
            Tasks = MakeTasks(loans);
            Templates = portfolio.Read<Template>().OrderBy(t => t.MenuOrder).ThenBy(t => t.Title).ToList();
            SelectedTemplate = Templates.FirstOrDefault();
        }

        public PrintTemplateVM(IPortfolioAccess portfolio, Loan loan, object context)
            : this(portfolio, new List<Loan> { loan })
        {
            this.context = context;
        }

        public List<Template> Templates
        {
            get => templates;
            set => SetProperty(() => Templates, ref templates, value);
        }

        /// <summary>
        /// Choosing a template decides again which loans are e-mailed and which printed.
        /// </summary>
        public Template SelectedTemplate
        {
            get => selectedTemplate;
            set
            {
                SetProperty(() => SelectedTemplate, ref selectedTemplate, value);
                foreach (var task in Tasks)
                {
                    task.WillEmail = value != null && value.TemplateType == TemplateType.Statement && !string.IsNullOrEmpty(task.ContactInfo(portfolio));
                    task.WillPrint = !task.WillEmail;
                }
            }
        }

        /// <summary>
        /// The date the template is drawn as of.
        /// </summary>
        public DateTime StatementDate
        {
            get => statementDate;
            set => SetProperty(() => StatementDate, ref statementDate, value);
        }

        public List<StatementTasksVM> Tasks
        {
            get => tasks;
            set => SetProperty(() => Tasks, ref tasks, value);
        }

        private List<StatementTasksVM> MakeTasks(IEnumerable<Loan> loans) => loans.Select(loan => new StatementTasksVM { Loan = loan, Borrower = new LoanData(portfolio, loan).ServicingBorrower, DisplayLabel = loan.AccountNumber }).ToList();

        /// <summary>
        /// The batches of loans a letter can go to: the selected loans, all, open or closed loans,
        /// loans due, or loans with a payment due, next due, currently due or received between the
        /// start and end dates.
        /// </summary>
        public List<BatchWordVM> Batches { get; }

        public BatchWordVM Batch
        {
            get => batch;
            set
            {
                SetProperty(() => Batch, ref batch, value);
                ChooseLoans();
            }
        }

        public DateTime StartDate
        {
            get => startDate;
            set
            {
                SetProperty(() => StartDate, ref startDate, value);
                ChooseLoans();
            }
        }

        public DateTime EndDate
        {
            get => endDate;
            set
            {
                SetProperty(() => EndDate, ref endDate, value);
                ChooseLoans();
            }
        }

        /// <summary>
        /// Makes the statement tasks of the batch's loans (both dates inclusive).
        /// </summary>
        private void ChooseLoans()
        {
            if (Batch == null)
                return;
            Func<DateTime, bool> between = date => date.Date >= StartDate.Date && date.Date <= EndDate.Date;
            IEnumerable<Loan> loans = Batch.Choice == SelectionChoice.SelectedLoan ? chosenLoans : portfolio.Read<Loan>();
            switch (Batch.Choice)
            {
                case SelectionChoice.OpenLoans: loans = loans.Where(l => l.Closed == LoanClosedStatuses.Open); break;
                case SelectionChoice.ClosedLoans: loans = loans.Where(l => l.Closed == LoanClosedStatuses.Satisfied || l.Closed == LoanClosedStatuses.Unsatisfied); break;
                case SelectionChoice.LoansDue: loans = loans.Where(l => l.Closed == LoanClosedStatuses.Open && l.AmountDue > 0); break;
                case SelectionChoice.PaymentBetweenDates: loans = loans.Where(l => between(l.AmountDueDate)); break;
                case SelectionChoice.NextPaymentBetweenDates: loans = loans.Where(l => between(l.NextPaymentDue)); break;
                case SelectionChoice.CurrentPaymentBetweenDates: loans = loans.Where(l => between(l.CurrentDueDate)); break;
                case SelectionChoice.PaymentsRecievedBetweenDates:
                    var paid = new HashSet<Guid>(portfolio.Read<Payment>().Where(p => between(p.PaymentDate)).Select(p => p.LoanID));
                    loans = loans.Where(l => paid.Contains(l.LoanID));
                    break;
            }
            Tasks = MakeTasks(loans.OrderBy(l => l.AccountNumber));
            SelectedTemplate = SelectedTemplate;
        }

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(Execute));

        private TemplatePrinter Printer() => new TemplatePrinter(SelectedTemplate, portfolio, StatementDate) { AdditionalPrintData = context };

        private List<Loan> Loans(bool printedOnly) => Tasks.Where(t => !printedOnly || t.WillPrint).Select(t => t.Loan).ToList();

        /// <summary>
        /// "Print" sends the loans marked for printing to a printer, "Preview" shows them all,
        /// "Pdf" saves them all in one PDF file, "Email" mails the loans marked for e-mail and shows
        /// how it went; nothing happens while no template is chosen.
        /// </summary>
        private void Execute(object parameter)
        {
            if (SelectedTemplate == null)
                return;
            switch ((string)parameter)
            {
                case "Print":
                    Printer().Print(Loans(true));
                    break;
                case "Preview":
                    Printer().PrintPreview(Loans(false));
                    break;
                case "Pdf":
                    var dialog = new Forms.SaveFileDialog { Filter = "PDF Files (*.pdf)|*.pdf", FileName = SelectedTemplate.Title + ".pdf", Title = "Save as PDF" };
                    if (dialog.ShowDialog() == Forms.DialogResult.OK)
                        SavePdf(dialog.FileName);
                    break;
                case "Email":
                    var results = SendEmails();
                    new MessageDeliveryResults { DataContext = results, Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
                    break;
            }
        }

        /// <summary>
        /// Writes the template drawn for each loan, one after another, into one PDF file.
        /// </summary>
        public void SavePdf(string fileName)
        {
            var printer = Printer();
            using (var combined = new PdfDocument())
            {
                foreach (var loan in Loans(false))
                {
                    using (var part = PdfReader.Open(new MemoryStream(printer.PrintToPdf(loan)), PdfDocumentOpenMode.Import))
                    {
                        foreach (PdfPage page in part.Pages)
                            combined.AddPage(page);
                    }
                }
                combined.Save(fileName);
            }
        }

        /// <summary>
        /// Mails the template to the borrowers of each loan marked for e-mail (the primary borrower
        /// and those always copied on statements), from the servicing lender, with the PDF locked
        /// by the borrower's PDF password where the template asks for one.
        /// </summary>
        public MessageDeliveryResultsVM SendEmails()
        {
            var printer = Printer();
            var failures = new List<string>();
            var tasks = Tasks.Where(t => t.WillEmail).ToList();
            foreach (var task in tasks)
            {
                var loan = new LoanData(portfolio, task.Loan);
                string to = task.ContactInfo(portfolio);
                foreach (var other in loan.BorrowerSettings.Where(b => !b.IsPrimary && b.AlwaysCCBorrowerOnStatements))
                {
                    var borrower = portfolio.Read<Borrower>(other.BorrowerID);
                    if (!string.IsNullOrEmpty(borrower?.EmailAddress))
                        to += ";" + borrower.EmailAddress;
                }
                var lender = loan.ServicingLender;
                string password = SelectedTemplate.PdfPassword ? task.Borrower?.EmailPdfPassword : null;
                bool sent = printer.SendEmail(lender?.Company ?? "", to, lender?.EmailAddress, task.Loan, password, Common.Settings.EmailSettings, out string error);
                task.EmailSuccess = sent;
                task.EmailFailure = !sent;
                if (!sent)
                    failures.Add(task.DisplayLabel + ": " + error);
            }
            return new MessageDeliveryResultsVM
            {
                OverallResults = (tasks.Count - failures.Count) + " of " + tasks.Count + " messages sent.",
                FailureMessages = string.Join(Environment.NewLine, failures)
            };
        }
    }
}
