/*
 * Renders a stored template for a loan into a PDF document or a WPF fixed document. The
 * constructor loads the template's text, image and shape items and takes the page count from their
 * highest page number. RecursivePrintTemplates fills a GraphicsDocumentFormat for the loan through
 * PrintToGraphics. PrintTemplate then places each page on a grid slot of the output and draws the
 * page's items in Z order. Finally the TemplateChain children are walked in order, printing child
 * templates and reports into the same output. The static ExportedTemplates list, reset by each
 * entry point, stops a template from being printed twice in one chain, and DocumentOutput carries
 * the shared target, page, graphics and grid offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineDex;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using System.Drawing;
using System.Drawing.Imaging;
using System.Printing;
using System.Windows.Xps;
using System.Linq.Expressions;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using MoneylenderEntities3.Records;
using System.Windows.Xps.Packaging;
using System.IO.Packaging;
using System.Windows.Markup;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;

namespace MoneylenderEntities3
{
    public partial class TemplateDocument
    {
        private IPortfolioAccess PortfolioAccess;
        private DateTime StartTime;
        private DateTime EndTime;
        private Template Template;
        private List<ITemplateItem> Objects;
        /// <summary>
        /// Highest PageNumber among the loaded items. Pages are numbered from 1, and the value is 0
        /// when there are no items or no template.
        /// </summary>
        private int NumPages;
        /// <summary>
        /// Multiplier from template units to 96-DPI pixels: about 3.78 pixels per millimetre for
        /// metric paper, otherwise 96 pixels per inch.
        /// </summary>
        private double PixRes;
        /// <summary>
        /// Static, so child TemplateDocument instances created during recursion read and append to
        /// the same list as their parent.
        /// </summary>
        private static List<Guid> ExportedTemplates;

        /// <summary>
        /// Guids of temporary XPS packages that ClearTempCreatedReports removes from the
        /// PackageStore.
        /// </summary>
        private static List<Guid> TempReportsToClear = new List<Guid>();
        private object pAdditionalPrintData;

        /// <summary>
        /// Type-specific payload that PrintToGraphics casts according to Template.TemplateType. It
        /// is also copied to every child template in the chain.
        /// </summary>
        public object AdditionalPrintData
        {
            get { return pAdditionalPrintData; }
            set { pAdditionalPrintData = value; }
        }

        public Template Template1;

        public List<ITemplateItem> Objects1;

        public GraphicsDocumentFormat Document1;

        public TemplateDocument(Template template, IPortfolioAccess IPortfolioAccess, DateTime startTime, DateTime endTime)
        {
            Template = template;
            PortfolioAccess = IPortfolioAccess;
            StartTime = startTime;
            EndTime = endTime;
            // For example, metric paper with a 10 mm offset becomes 10 × 96 / 25.4 ≈ 37.8 pixels.
            PixRes = template.PaperMetric ? 96d / 25.4 : 96d;
            LoadTemplateObjects();
        }

        private void LoadTemplateObjects()
        {
            //Exit if there are no templates in the database
            if (Template == null)
            {
                return;
            }

            //load text and images
            Objects = new List<ITemplateItem>();
            // Each text item refreshes its chain data from storage before it is added to the item
            // list.
            TemplateText[] texts = PortfolioAccess.Matches<TemplateText>(tt => tt.TemplateID == Template.TemplateID);
            foreach (var text in texts)
            {
                text.UpdateCorresponingChain(PortfolioAccess);
            }

            Objects.AddRange(texts);
            TemplateImage[] images = PortfolioAccess.Matches<TemplateImage>(tt => tt.TemplateID == Template.TemplateID);
            foreach (var image in images)
            {
                // Image data is read in at load time, so drawing does not need to access storage
                // again.
                image.ReadImageFromFile(PortfolioAccess);
            }
            Objects.AddRange(images);

            Objects.AddRange(PortfolioAccess.Matches<TemplateShape>(tt => tt.TemplateID == Template.TemplateID));

            if (Objects.Count > 0)
            {
                // A template whose items all sit on page 3 still yields three pages, because
                // PrintTemplate loops from page 1. Pages 1 and 2 then get only their grid slot and
                // no items.
                NumPages = Objects.Max(tt => tt.PageNumber);
            }
            else
            {
                NumPages = 0;
            }
        }
        /// <summary>
        /// Draws the loan data for the template type into Document. AdditionalPrintData must hold
        /// the payload that matches the type, and for Form 1098 the dictionary must contain an
        /// entry for this loan's LoanID.
        /// </summary>
        public void PrintToGraphics(Loan Loan, GraphicsDocumentFormat Document)
        {
            if (Template == null)
            {
                return;
            }

            switch (Template.TemplateType)
            {
                case TemplateType.PayoffQuote:
                    Document.DrawPayoffquote((PayoffQuoteReport)AdditionalPrintData, Loan, PortfolioAccess);
                    break;
                case TemplateType.Check:
                    Document.DrawCheck((CheckReportDetail)AdditionalPrintData, Loan, PortfolioAccess);
                    break;
                case TemplateType.USAForm1098:
                    Document.DrawUSAForm1098(((Dictionary<Guid, Form1098>)AdditionalPrintData)[Loan.LoanID], Loan, PortfolioAccess, DateTime.Today);
                    break;
                case TemplateType.USAForm1096:
                    Document.DrawUSAForm1096((Form1096TransmissionInformation)AdditionalPrintData, Loan, PortfolioAccess, DateTime.Today);

                    break;
                case TemplateType.Escrow:
                    // An escrow template with no payload returns here, before the string-map step
                    // below.
                    if (AdditionalPrintData == null)
                        return;
                    Document.DrawEscrowStatement((EscrowStatementInformation)AdditionalPrintData, Loan, PortfolioAccess);
                    break;
                default:
                    Document.DrawLoanDefaultMessage(Loan, PortfolioAccess, DateTime.Today);
                    break;
            }
            // When the payload is a string-to-string dictionary, its entries are drawn as well,
            // after the type-specific drawing.
            Dictionary<string, string> map = AdditionalPrintData as Dictionary<string, string>;
            if (map != null)
            {
                Document.DrawDictionaryOfStrings(map);
            }
        }

        /// <summary>
        /// Convenience overload with no password that discards the graphics document of the top
        /// template.
        /// </summary>
        public byte[] ToPDF(Loan Loan)
        {
            ExportedTemplates = new List<Guid>();
            GraphicsDocumentFormat grDoc;
            return ToPDF(Loan, out grDoc, null);
        }
        /// <summary>
        /// Builds a fresh PDF output, prints this template and its whole chain into it, and returns
        /// the saved bytes. Document receives only the top template's GraphicsDocumentFormat.
        /// </summary>
        public byte[] ToPDF(Loan Loan, out GraphicsDocumentFormat Document, string password)
        {
            ExportedTemplates = new List<Guid>();
            DocumentOutput output = new DocumentOutput(true);
            RecursivePrintTemplates(Loan, output, out Document);
            return WritePDF(output, password);
        }

        private byte[] WritePDF(DocumentOutput Doc, string password)
        {
            byte[] returnData;
            using (var MS = new MemoryStream())
            {
                // A null or empty password saves the PDF without security settings. Otherwise the
                // same password is used as both owner and user password.
                if (!string.IsNullOrEmpty(password))
                {
                    var securitySettings = Doc.PDFDocument.SecuritySettings;
                    securitySettings.OwnerPassword = password;
                    securitySettings.UserPassword = password;
                }
                Doc.PDFDocument.Save(MS);
                returnData = MS.ToArray();
            }
            return returnData;
        }
        /// <summary>
        /// Draws this template's items onto an existing PDF graphics surface. CurrentPDFPageLoaded
        /// stops PrintTemplate from creating pages or moving grid slots, so every page draws at the
        /// default start point.
        /// </summary>
        public void DrawBackgroundTemplatesOnPDF(GraphicsDocumentFormat Document, XGraphics graph)
        {
            DocumentOutput Doc = new DocumentOutput(isPDF: true) { graphics = graph, CurrentPDFPageLoaded = true };
            PrintTemplate(Document, Doc);
        }

        /// <summary>
        /// Returns the fixed page
        /// </summary>
        /// <returns></returns>
        public FixedPage ToFXPG(GraphicsDocumentFormat Document)
        {
            // Lays the items out in fixed-page mode and returns whatever page the layout step left
            // in currentFixedPageTemplate.
            DocumentOutput Doc = new DocumentOutput(isPDF: false) { AddToLayout = true };
            PrintTemplate(Document, Doc);
            return Doc.currentFixedPageTemplate;
        }

        public FixedDocument ToFXD(List<Loan> PrintList, bool xpsSaveActivityTemplates, int offset = 0)
        {
            // One output is shared by all loans, so the grid offset carries over from one loan to
            // the next. The offset argument chooses the grid slot where the first loan starts.
            DocumentOutput Doc = new DocumentOutput(isPDF: false) { XPSGridStartOffset = offset };
            foreach (Loan loan in PrintList)
            {
                // Reset for each loan so that every loan prints the full template chain.
                ExportedTemplates = new List<Guid>();
                RecursivePrintTemplates(loan, Doc);
                if (xpsSaveActivityTemplates)
                {
                    // This call runs ToPDF, which builds a separate PDF and resets
                    // ExportedTemplates. It comes after the loan's fixed-document printing has
                    // finished.
                    SaveTemplateAsLoanDocument(loan);
                }
            }
            return Doc.FixedDocument;
        }

        public void SaveTemplateAsLoanDocument(Loan loan)
        {
            // Nothing is saved when there is no template or no items to print.
            if (Template == null || Objects == null || Objects.Count < 1)
            {
                return;
            }
            try
            {
                byte[] bytes = ToPDF(loan);
                // The PDF is stored as a loan attachment named after the template title, with
                // today's date as both the attachment and file date.
                Attachment atta1 = new Attachment() { AttachmentDate = DateTime.Today, FileDate = DateTime.Today, FileName = Template.Title + ".pdf", Data = bytes, LoanID = loan.LoanID };
                PortfolioAccess.Write(atta1);
                // The record is written first, then its binary data.
                atta1.WriteRecordBinaries(PortfolioAccess);
            }
            catch (Exception ex)
            {
                // Only the empty-PDF case is reported to the user. Any other exception is thrown
                // again.
                if (ex.Message.Contains("PDF document with no pages"))
                {
                    MessageBox.Show("When trying to generate the PDF for this template, the template appears to have no pages.  There may be a problem with the template you are trying to print.  Please check your settings and try again.");
                }
                else
                    throw ex;
            }
        }

        private void RecursivePrintTemplates(Loan Loan, DocumentOutput Document)
        {
            GraphicsDocumentFormat DocOut1;
            RecursivePrintTemplates(Loan, Document, out DocOut1);
        }
        //goes into all the templates and all the child templates
        private void RecursivePrintTemplates(Loan Loan, DocumentOutput Document, out GraphicsDocumentFormat DocOut)
        {
            // Coupon templates go through PrintCoupon, and all other types through
            // PrintLoanTemplate. Both set DocOut.
            if (Template.TemplateType == TemplateType.Coupon)
            {
                PrintCoupon(Document, Loan, out DocOut);
            }
            else
            {
                PrintLoanTemplate(Loan, Document, out DocOut);
            }



            // The template is marked after its own items are drawn but before its children. A
            // chain that leads back to this template therefore skips it.
            ExportedTemplates.Add(Template.TemplateID); //Add template with already printed objects to be marked as printed for recursive purposes

            //also print child templates
            RecursiveTemplatePrintChildren(Loan, Document);
        }



        private void RecursiveTemplatePrintChildren(Loan Loan, DocumentOutput Document)
        {
            // Children are visited in ascending Order. Each child ID is marked before it is
            // printed, so a repeated or circular link is printed only once per run.
            foreach (TemplateChain tc in PortfolioAccess.Matches<TemplateChain>(cc => cc.TemplateID == Template.TemplateID).OrderBy(cc => cc.Order))
            {
                if (ExportedTemplates.Contains(tc.ChildID) == false)
                {
                    ExportedTemplates.Add(tc.ChildID);
                    switch (tc.ChainType)
                    {
                        default:
                            break;
                        case TemplateChain.ChainTypes.Template:
                            Template childtemplate = PortfolioAccess.Read<Template>(tc.ChildID);
                            if (childtemplate != null)
                            {
                                // The child shares the output, dates and payload, and recurses
                                // into its own chain through the same static list.
                                new TemplateDocument(childtemplate, PortfolioAccess, StartTime, EndTime) { AdditionalPrintData = AdditionalPrintData }.RecursivePrintTemplates(Loan, Document);
                            }
                            break;
                        case TemplateChain.ChainTypes.Report:
                            var childreport = PortfolioAccess.Read<ReportTemplate>(tc.ChildID);
                            if (childreport != null)
                            {
                                // A report child is printed only when its type is not in
                                // ValidReports or it is limited to one borrower. Otherwise it is
                                // skipped.
                                if (!ReportTemplate.ValidReports.Contains(childreport.ReportType) || childreport.LimitToOneBorrower)
                                {
                                    ReportDisplay rd = ReportDisplay.StartReport(childreport, PortfolioAccess);
                                    rd.CurrentLoan = Loan.LoanID;
                                    DailyReportDisplayParameters dailyReportDisplayParameters1 = new DailyReportDisplayParameters();
                                    // The report's default date choice is turned into concrete
                                    // start and end dates by ApplyDates, and those dates are
                                    // written back onto the report.
                                    dailyReportDisplayParameters1.FilterDates = childreport.DefaultDates;
                                    ReportTemplate.ApplyDates(dailyReportDisplayParameters1);
                                    childreport.StartDate = dailyReportDisplayParameters1.StartDate;
                                    childreport.EndDate = dailyReportDisplayParameters1.EndDate;
                                    // The title page uses the computed end date as ReportEnd and
                                    // the start date as ReportTarget.
                                    ReportTitlePages rp = new ReportTitlePages() { ReportTitle = childreport.ReportName, ReportDescription = childreport.Description, ReportEnd = dailyReportDisplayParameters1.EndDate, ReportTarget = dailyReportDisplayParameters1.StartDate };
                                    if (Document.isPDF)
                                    {
                                        rd.PrintPDFReport(Document.PDFDocument, rp);
                                    }
                                    else
                                    {
                                        PrintReportToFixedDocument(rd, rp, childreport, Document);

                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }

        private void PrintLoanTemplate(Loan Loan, DocumentOutput Document, out GraphicsDocumentFormat DocOut)
        {
            // A new graphics document is made for each template, using its type and the portfolio
            // settings. It is filled with loan data first and then laid out page by page.
            DocOut = new GraphicsDocumentFormat(Template.TemplateType, PortfolioAccess.PortfolioSettings);
            PrintToGraphics(Loan, DocOut);
            PrintTemplate(DocOut, Document);
        }

        private void PrintTemplate(GraphicsDocumentFormat Doc, DocumentOutput DocOut)
        {
            // Pages run from 1 to NumPages. When NumPages is 0 this loop does nothing, and no page
            // is added to the output.
            for (int Page = 1; Page <= NumPages; Page++)
            {
                if (!DocOut.CurrentPDFPageLoaded)
                {
                    // Skipped when drawing onto an already loaded PDF page, as in
                    // DrawBackgroundTemplatesOnPDF.
                    EvaluatePageSkip(DocOut);
                }
                PrintTemplateItems(Doc, DocOut, Page);
            }
        }

        private void PrintTemplateItems(GraphicsDocumentFormat DocOut, DocumentOutput Doc, int Page)
        {
            DocOut.MapObjectToCell(Page, NumPages);

            // Items are drawn in ascending ZOrder, so items with a higher ZOrder are drawn later
            // and appear on top.
            foreach (ITemplateItem tt in
                Objects.Where(item => item.PageNumber == Page)
                .OrderBy(item => item.ZOrder))
            {
                // The check matches TemplateText exactly, so only those items get the reference to
                // the loan's graphics document.
                if (tt.GetType() == typeof(TemplateText))
                    ((TemplateText)tt).GraphicsDocumentReference = DocOut;

                if (Doc.isPDF)
                {
                    // Every PDF item is drawn relative to the grid point that EvaluateSpacing
                    // chose for this page.
                    tt.DrawPDF(Doc.graphics, Doc.CurrentStartGridPoint);
                }
                else
                {
                    AddToFixedPage(Doc, tt);
                }
            }
        }

        private void EvaluatePageSkip(DocumentOutput currentFixedPageDetails)
        {
            // A new physical page is created only at grid slot 0. Otherwise the template goes into
            // the next free slot of the current sheet.
            if (currentFixedPageDetails.XPSGridStartOffset == 0)
            {
                CreateEmptyPage(currentFixedPageDetails);
            }
            EvaluateSpacing(currentFixedPageDetails);

        }

        private void CreateEmptyPage(DocumentOutput grDoc)
        {
            if (grDoc.isPDF)
            {
                // The page is sized from the template's paper in millimetres or inches. Assigning
                // PPage also creates the XGraphics used for drawing.
                grDoc.PPage = new PdfPage(grDoc.PDFDocument);
                if (Template.PaperMetric)
                {
                    grDoc.PPage.Width = new XUnit(Template.PaperWidth, XGraphicsUnit.Millimeter);
                    grDoc.PPage.Height = new XUnit(Template.PaperHeight, XGraphicsUnit.Millimeter);
                }
                else
                {
                    grDoc.PPage.Width = new XUnit(Template.PaperWidth, XGraphicsUnit.Inch);
                    grDoc.PPage.Height = new XUnit(Template.PaperHeight, XGraphicsUnit.Inch);
                }
                grDoc.PDFDocument.AddPage(grDoc.PPage);
            }
            else
            {
                CreateEmptyFixedPage(grDoc);
            }
        }

        private void EvaluateSpacing(DocumentOutput currentFixedPageDetails)
        {
            // The number of template slots that fit down and across the paper. For example, paper
            // height 11, top offset 0.5, height 2 and spacing 0.5 give floor(10.5 / 2.5) = 4 rows.
            int vnum = (int)Math.Floor((Template.PaperHeight - Template.TopOffset) / (Template.Height + Template.VerticalSpacing));
            int hnum = (int)Math.Floor((Template.PaperWidth - Template.LeftOffset) / (Template.Width + Template.HorizontalSpacing));
            // Each count is at least 1, so a template larger than the paper still takes a single
            // slot.
            if (vnum < 1)
            {
                vnum = 1;
            }

            if (hnum < 1)
            {
                hnum = 1;
            }
            int currentvpage = 0;
            int currenthpage = 0;
            // Slots fill each column from top to bottom. With 4 rows, offset 5 gives row 5 % 4 = 1
            // in column 5 / 4 = 1.
            currentvpage = currentFixedPageDetails.XPSGridStartOffset % vnum;
            currenthpage = currentFixedPageDetails.XPSGridStartOffset / vnum;
            //if at the end this page is full go back to default values (in case pages are a multiple of 2x1 for instance, then there will never the the 4x2=8 grid)
            if (currenthpage + 1 >= hnum && currentvpage + 1 >= vnum)
            {
                currentFixedPageDetails.XPSGridStartOffset = 0;
            }
            else
            {
                currentFixedPageDetails.XPSGridStartOffset++; //advance to the next grid item position for next template
            }

            // The slot origin in template units is scaled to pixels. For example, left offset
            // 0.25, column 1, width 4 and spacing 0.25 give 4.5 inches × 96 = 432 pixels across.
            currentFixedPageDetails.CurrentStartGridPoint = new PointF((float)((Template.LeftOffset + (currenthpage * (Template.Width + Template.HorizontalSpacing))) * PixRes), (float)((Template.TopOffset + (currentvpage * (Template.Height + Template.VerticalSpacing))) * PixRes));
        }

        public static void ClearTempCreatedReports()
        {
            // Packages are removed from the front until the list is empty. A full garbage
            // collection is then forced.
            while (TempReportsToClear.Count > 0)
            {
                PackageStore.RemovePackage(new Uri("pack://mlp3_temp_report" + TempReportsToClear[0].ToString() + ".xps"));
                TempReportsToClear.RemoveAt(0);
            }
            GC.Collect(2);

        }

        /// <summary>
        /// Holds one print target for a whole run. isPDF decides whether a PdfDocument or a
        /// FixedDocument is created, and the class also carries the current page, graphics and grid
        /// state.
        /// </summary>
        private class DocumentOutput
        {
            public bool isPDF;
            public bool AddToLayout;
            /// <summary>
            /// When true, PrintTemplate skips page creation and grid placement and draws on the
            /// current graphics as is.
            /// </summary>
            public bool CurrentPDFPageLoaded;
            public FixedDocument FixedDocument;
            public PdfDocument PDFDocument;
            public FixedPage currentFixedPageTemplate;
            private PdfPage pPage;
            private XGraphics pGraphics;
            /// <summary>
            /// Index of the next grid slot on the current sheet. At 0, a new page is created.
            /// </summary>
            public int XPSGridStartOffset;
            public PointF CurrentStartGridPoint;

            public DocumentOutput(bool isPDF)
            {
                this.isPDF = isPDF;
                InitializeDocument(isPDF);
            }

            private void InitializeDocument(bool isPDF)
            {
                if (isPDF)
                {
                    PDFDocument = new PdfDocument();
                    return;
                }
                FixedDocument = new FixedDocument();
            }

            public void ResetGridOffset()
            {
                XPSGridStartOffset = 0;
            }

            public PdfPage PPage
            {
                get { return pPage; }
                // Assigning a page creates its XGraphics, and assigning null clears the graphics.
                set
                {
                    pPage = value;
                    if (PPage == null)
                    {
                        graphics = null;
                        return;
                    }
                    graphics = XGraphics.FromPdfPage(pPage);
                }
            }

            /// <summary>
            /// Can also be set directly without a page, as DrawBackgroundTemplatesOnPDF does.
            /// </summary>
            public XGraphics graphics
            {
                get { return pGraphics; }
                set { pGraphics = value; }
            }
        }
    }
}
