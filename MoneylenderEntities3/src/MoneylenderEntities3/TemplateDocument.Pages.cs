using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3
{
    public partial class TemplateDocument
    {
        static TemplateDocument()
        {
            PdfFontResolver.Install();
        }

        /// <summary>
        /// The other names under which the template printer calls the document.
        /// </summary>
        public byte[] GetPortfolioPdf(Loan loan) => ToPDF(loan);
        public byte[] GetPortfolioPdf(Loan loan, out GraphicsDocumentFormat substitutions, string password) => ToPDF(loan, out substitutions, password);
        public FixedDocument GenerateFixedDocument(List<Loan> loans, bool saveCopy, int offset) => ToFXD(loans, saveCopy, offset);
        public void SetAdditionalDataValues(Loan loan, GraphicsDocumentFormat substitutions) => PrintToGraphics(loan, substitutions);
        public void CreateRequest(Loan loan) => SaveTemplateAsLoanDocument(loan);
        public static void FreeTextStreams() => ClearTempCreatedReports();

        /// <summary>
        /// A payment voucher: one coupon for each of the loan's due dates from the document's start
        /// to its end, numbered as in the loan's schedule, for the regular payment due then. Each
        /// coupon takes the template's next grid cell.
        /// </summary>
        private void PrintCoupon(DocumentOutput Document, Loan Loan, out GraphicsDocumentFormat DocOut)
        {
            DocOut = null;
            var data = new LoanData(PortfolioAccess, Loan);
            List<DateTime> dueDates = data.DueDates;
            for (int i = 0; i < dueDates.Count; i++)
            {
                if (dueDates[i] < StartTime || dueDates[i] > EndTime)
                    continue;
                LoanPaymentSetting setting = data.RegularPayments.LastOrDefault(p => p.FirstInstance <= dueDates[i]);
                var coupon = new DueDateEntry
                {
                    Number = i + 1,
                    DueDate = dueDates[i],
                    Amount = setting == null ? 0 : setting.PaymentAmount + setting.FixedAdditional
                };
                DocOut = new GraphicsDocumentFormat(Template.TemplateType, PortfolioAccess.PortfolioSettings);
                DocOut.DrawCoupon(coupon, Loan, PortfolioAccess);
                PrintToGraphics(Loan, DocOut);
                PrintTemplate(DocOut, Document);
            }
        }

        /// <summary>
        /// Adds the item's WPF drawing to the current fixed page (XPS output).
        /// </summary>
        private void AddToFixedPage(DocumentOutput Doc, ITemplateItem tt)
        {
            Doc.currentFixedPageTemplate.Children.Add(tt.Draw(Doc.CurrentStartGridPoint));
        }

        /// <summary>
        /// Starts a new fixed page of the template's paper size (XPS output).
        /// </summary>
        private void CreateEmptyFixedPage(DocumentOutput grDoc)
        {
                grDoc.currentFixedPageTemplate = new FixedPage();
                grDoc.currentFixedPageTemplate.Width = Template.PaperWidth * PixRes;
                grDoc.currentFixedPageTemplate.Height = Template.PaperHeight * PixRes;
                // In layout mode the page is only kept as the current page; otherwise it is
                // appended to the output document.
                if (!grDoc.AddToLayout)
                {
                    PageContent pc = new PageContent();
                    pc.Child = grDoc.currentFixedPageTemplate;
                    grDoc.FixedDocument.Pages.Add(pc);
                }
        }

        /// <summary>
        /// Appends a chained report's pages to the fixed document (XPS output).
        /// </summary>
        private void PrintReportToFixedDocument(ReportDisplay rd, ReportTitlePages rp, ReportTemplate childreport, DocumentOutput Document)
        {
                                        rd.InitializeReportControl(rp, true);
                                        rd.InitializeReportDocument(null, null);
                                        rd.MakeReportDocument();
                                        IDocumentPaginatorSource source = rd.ReportDocument;
                                        DocumentPaginator docPag = source.DocumentPaginator;
                                        bool Landscape;
                                        SizeF pl = ReportDisplay.GetPageSize(childreport.DefaultPrintSettings, out Landscape);
                                        // The report's page size comes from its own print
                                        // settings, not from the template paper, and is scaled by
                                        // this template's PixRes.
                                        docPag.PageSize = new System.Windows.Size(pl.Width * PixRes, pl.Height * PixRes);
                                        rd.ReportDocument.ColumnWidth = docPag.PageSize.Width;
                                        Package pk = Package.Open(new MemoryStream(), FileMode.Create,
                                        FileAccess.ReadWrite);
                                        Guid DocId = Guid.NewGuid();
                                        // Each temporary report package gets its own Guid in its
                                        // URI so that several reports can be registered in
                                        // PackageStore at once.
                                        Uri DocPackageURI = new Uri("pack://mlp3_temp_report" + DocId.ToString() + ".xps");
                                        PackageStore.AddPackage(DocPackageURI, pk);
                                        XpsDocument xDoc = new XpsDocument(pk, CompressionOption.NotCompressed, DocPackageURI.ToString());
                                        XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(xDoc);
                                        xw.Write(docPag);
                                        FixedDocument docout = xDoc.GetFixedDocumentSequence().References[0].GetDocument(true);
                                        // The package stays registered so its pages can still be
                                        // loaded; ClearTempCreatedReports removes it later by this
                                        // same id.
                                        TempReportsToClear.Add(DocId);
                                        foreach (PageContent cnt in docout.Pages)
                                        {
                                            // Each page is copied into a new PageContent that
                                            // points at the same source and base URI, because a
                                            // PageContent can belong to only one FixedDocument.
                                            PageContent clone = new PageContent();
                                            clone.Source = cnt.Source;
                                            ((IUriContext)clone).BaseUri = ((IUriContext)cnt).BaseUri;
                                            FixedPage fxp = clone.GetPageRoot(true);
                                            // The page size is set on both the clone and its root
                                            // page so the report pages match the report's page
                                            // size in the combined document.
                                            clone.Width = fxp.Width = docPag.PageSize.Width;
                                            clone.Height = fxp.Height = docPag.PageSize.Height;
                                            Document.FixedDocument.Pages.Add(clone);
                                        }
        }
    }
}
