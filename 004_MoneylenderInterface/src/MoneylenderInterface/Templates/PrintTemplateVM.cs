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

        public PrintTemplateVM(IPortfolioAccess portfolio, List<Loan> loans)
        {
            this.portfolio = portfolio;
            Tasks = loans.Select(loan => new StatementTasksVM { Loan = loan, Borrower = new LoanData(portfolio, loan).ServicingBorrower, DisplayLabel = loan.AccountNumber }).ToList();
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

        public List<StatementTasksVM> Tasks { get; }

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
