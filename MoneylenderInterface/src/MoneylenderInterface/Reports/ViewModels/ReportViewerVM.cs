using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using PdfSharp.Pdf;
using Forms = System.Windows.Forms;

namespace MoneylenderInterface.Reports.ViewModels
{
    /// <summary>
    /// Shows one report (one of 005's reports, or a user report made in the report manager) run on
    /// the open portfolio: a loan report for the one selected loan, any other report for the whole
    /// portfolio. Print sends it to a printer, Save writes it as a PDF file.
    /// </summary>
    public class ReportViewerVM : ViewModelBase
    {
        private readonly ReportTemplate template;
        private ReportDisplay display;
        private object document;
        private RelayCommand doSomething;

        public ReportViewerVM(IPortfolioAccess data, ReportTemplate template, List<Loan> loans)
        {
            this.template = template;
            display = ReportDisplay.StartReport(template, data);
            if (loans != null && loans.Count == 1 && !ReportTemplate.ValidReports.Contains(template.ReportType))
                display.CurrentLoan = loans[0].LoanID;
        }

        public string Title => template.ReportName;

        /// <summary>
        /// The report's rows and totals.
        /// </summary>
        public ReportRun Results => display?.Results;

        /// <summary>
        /// The report as a WPF flow document, made on first use.
        /// </summary>
        public object Document => document ?? (document = MakeDocument());

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(parameter =>
        {
            switch ((string)parameter)
            {
                case "Print": Print(); break;
                case "Save": Save(); break;
            }
        }));

        private object MakeDocument()
        {
            display.InitializeReportControl(null, false);
            display.InitializeReportDocument(null, null);
            display.MakeReportDocument();
            return display.ReportDocument;
        }

        private void Print()
        {
            var dialog = new System.Windows.Controls.PrintDialog();
            if (dialog.ShowDialog() == true)
                dialog.PrintDocument(((System.Windows.Documents.IDocumentPaginatorSource)Document).DocumentPaginator, Title);
        }

        private void Save()
        {
            var dialog = new Forms.SaveFileDialog { Filter = "PDF Files (*.pdf)|*.pdf", FileName = Title + ".pdf", Title = "Save Report" };
            if (dialog.ShowDialog() == Forms.DialogResult.OK)
                SavePdf(dialog.FileName);
        }

        /// <summary>
        /// Writes the report as a PDF file.
        /// </summary>
        public void SavePdf(string fileName)
        {
            using (var pdf = new PdfDocument())
            {
                pdf.Info.Title = Title ?? "";
                display.PrintPDFReport(pdf, null);
                pdf.Save(fileName);
            }
        }

        /// <summary>
        /// The viewer is closing: the report is let go.
        /// </summary>
        public void Close()
        {
            display = null;
            document = null;
        }
    }
}
