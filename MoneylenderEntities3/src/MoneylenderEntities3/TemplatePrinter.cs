/*
 * Turns one template into output for loans: an e-mail with an optional PDF, an on-screen preview,
 * a printed document, a standalone PDF, or a request per loan. Rendering is left to a
 * PrinterHeader built once in the constructor from the template, portfolio, date and expiration.
 * The methods here wrap it with SMTP, the WPF print dialog and portfolio storage. Portfolio
 * settings decide whether the sender gets a BCC and whether a copy of the output is saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Printing;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Statements;
using Evlatia;
using MineDex;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PrintPreview = MoneylenderEntities3.Statements.PrintPreview;

namespace MoneylenderEntities3
{
    public class TemplatePrinter
    {
        private IPortfolioAccess Portfolio;
        private Records.Template Item;
        private PrinterHeader ReceiptHeader;
        public object AdditionalPrintData
        {
            // Passes through to the header; with no header the getter gives null and the setter
            // does nothing.
            get => ReceiptHeader?.AdditionalPrintData;
            set
            {
                if (ReceiptHeader == null)
                    return;

                ReceiptHeader.AdditionalPrintData = value;
            }
        }

        public TemplatePrinter(Template t, IPortfolioAccess portfolio, DateTime d, DateTime? expiration = null)
        {
            // A null expiration is passed on as DateTime.MaxValue.
            ReceiptHeader = new PrinterHeader(t, portfolio, d, expiration ?? DateTime.MaxValue);
            Portfolio = portfolio;
            Item = t;
        }

        /// <summary>
        /// Returns false with errmsg set instead of throwing. Any exception while building or
        /// sending the message reaches the outer catch, and its message becomes errmsg.
        /// </summary>
        public bool SendEmail(string lendername, string borroweremail, string lenderemail, Loan l, string password, SmtpEmailParameters p, out string errmsg)
        {
            try
            {
                errmsg = "";
                MailAddress from;
                // The SMTP account address is the default sender. SendEmailFromLender swaps in the
                // lender's address with the same display name.
                from = new MailAddress(p.SmtpEmailAddress, lendername);
                if (p.SendEmailFromLender)
                {
                    /* no error checking. we know we have an email */
                    from = new MailAddress(lenderemail, lendername);
                }

                var msg = new System.Net.Mail.MailMessage();
                msg.From = from;
                var success = false;
                foreach (var e in borroweremail.Split(',', ';'))
                {
                    if (e != null && e.Length > 0 && e.Contains('@') && e.Contains('.'))
                    {
                        try
                        {
                            var address = new MailAddress(e.Trim());
                            msg.To.Add(address);
                            success = true;
                        }
                        catch { }
                    }
                }

                if (!success)
                {
                    errmsg = "No valid address in the borrower email.";
                    return false;
                }

                if (Portfolio.PortfolioSettings.CCSender)
                    msg.Bcc.Add(p.SmtpEmailAddress);
                msg.IsBodyHtml = Item.IsEmailHtml;

                TemplateSubstitutions substitutions;
                // The PDF is rendered before subject and body because this call also fills the
                // substitutions applied to them.
                var b = ReceiptHeader.GetPortfolioPdf(l, out substitutions, password);
                msg.Subject = substitutions.ReplaceStringsWith(Item.EmailSubject);
                msg.Body = substitutions.ReplaceStringsWith(Item.EmailBody);
                // Replies go to the lender only when the lender address has both '@' and '.';
                // otherwise the default reply target applies.
                if (!string.IsNullOrEmpty(lenderemail) && lenderemail.Contains("@") && lenderemail.Contains("."))
                {
                    msg.ReplyToList.Clear();
                    msg.ReplyToList.Add(new MailAddress(lenderemail));
                }

                if (Item.AttachPdf)
                {
                    var mem = new MemoryStream(b);
                    msg.Attachments.Add(new System.Net.Mail.Attachment(mem, Item.Title + ".pdf", "application/pdf"));
                }
                var smtp = new System.Net.Mail.SmtpClient(
                        p.SmtpServer,
                        p.SmtpPort);
                smtp.EnableSsl = p.SmtpEncrypted;
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = new System.Net.NetworkCredential(p.SmtpAccount, p.SmtpPassword);
                smtp.Send(msg);
                if (Portfolio.PortfolioSettings.SaveTemplateCopy)
                {
                    // When a password was used, the saved copy is rendered again with a null
                    // password; otherwise the bytes that were sent are stored.
                    if (!string.IsNullOrEmpty(password))
                        b = ReceiptHeader.GetPortfolioPdf(l, out substitutions, null);
                    /* save it */
                    var att = new Records.Attachment
                    {
                        AttachmentDate = DateTime.Today,
                        FileDate = DateTime.Today,
                        FileName = Item.Title + ".pdf",
                        Data = b,
                        LoanID = l.LoanID
                    };
                    // The record is written first, then its binary data in a separate step.
                    Portfolio.Write(att);
                    att.WriteRecordBinaries(Portfolio);
                }
                return true;
            }
            catch (Exception ex)
            {
                errmsg = ex.Message;
                return false;
            }

        }

        public void PrintPreview(List<Loan> allloans, int papersize = 0)
        {
            if (Item == null)
                return;
            // A preview never saves a copy: it passes false where Print passes the
            // SaveTemplateCopy setting.
            FixedDocument doc = ReceiptHeader.GenerateFixedDocument(allloans, false, 0);
            var view = new PrintPreview();
            view.DataContext = doc;
            // Owned by the main window, so the modal preview stays in front of it.
            view.Owner = System.Windows.Application.Current.MainWindow;
            view.ShowDialog();
        }

        public bool Print(List<Loan> loans, int target = 0)
        {
            if (Item == null)
                return false;
            System.Windows.Controls.PrintDialog pdialog = new System.Windows.Controls.PrintDialog();
            // The ticket is set before the dialog opens, so these are the defaults the user sees
            // and may change.
            pdialog.PrintTicket.PageOrientation = Item.PortraitLayout ? PageOrientation.Portrait : PageOrientation.Landscape;
            pdialog.PrintTicket.OutputQuality = OutputQuality.High;
            pdialog.PrintTicket.PageResolution = new PageResolution(300, 300);
            pdialog.PrintTicket.OutputColor = OutputColor.Color;
            // Cancelling the dialog returns false before anything is rendered.
            if (pdialog.ShowDialog() != true)
                return false;
            var printed = false;
            var doc = ReceiptHeader.GenerateFixedDocument(loans, Portfolio.PortfolioSettings.SaveTemplateCopy, 0);
            // A document with no pages is not sent to the printer, and the method returns false.
            if (doc.Pages.Count >= 1)
            {
                pdialog.PrintDocument(doc.DocumentPaginator, Item.Title);
                printed = true;
            }
            // Runs whether or not anything was printed, and only after the document has been
            // handed to the printer.
            PrinterHeader.FreeTextStreams();

            return printed;
        }

        public byte[] PrintToPdf(Loan l)
        {
            TemplateSubstitutions header;
            header = new TemplateSubstitutions(Item.TemplateType, Portfolio.PortfolioSettings);
            ReceiptHeader.SetAdditionalDataValues(l, header);
            return ReceiptHeader.GetPortfolioPdf(l);
        }

        public void CreateRequest(List<Loan> loans)
        {
            if (Item == null)
                return;
            foreach (var l in loans)
            {
                ReceiptHeader.CreateRequest(l);
            }
        }
        /// <summary>
        /// Connection and sender settings for SendEmail; SendEmailFromLender switches the From
        /// address to the lender's.
        /// </summary>
        public class SmtpEmailParameters
        {
            private string _smtphost;
            private int _smtpport;
            private bool _smtpencrypted;
            private string _smtpaccount;
            private string _smtppassword;
            private string _smtpemail;
            private bool _letborrowerreply;

            public string SmtpServer
            {
                get => _smtphost;
                set => _smtphost = value;
            }
            public int SmtpPort
            {
                get => _smtpport;
                set => _smtpport = value;
            }
            public bool SmtpEncrypted
            {
                get => _smtpencrypted;
                set => _smtpencrypted = value;
            }
            public string SmtpAccount
            {
                get => _smtpaccount;
                set => _smtpaccount = value;
            }
            public string SmtpPassword
            {
                get => _smtppassword;
                set => _smtppassword = value;
            }
            public string SmtpEmailAddress
            {
                get => _smtpemail;
                set => _smtpemail = value;
            }
            public bool SendEmailFromLender
            {
                get => _letborrowerreply;
                set => _letborrowerreply = value;
            }

        }
    }
}
