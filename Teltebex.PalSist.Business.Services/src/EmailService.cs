/*
 * Turns a manifest into an HTML receipt, stores it as a file, and mails that file. ReceiptHtml
 * builds the markup from the manifest, company and optional logo, and CreateInboundReceipt writes
 * it and returns the path. SendInboundReceipt then reads that same path for both the body and the
 * attachment, so it must come after CreateInboundReceipt. Each public call loads the company
 * afresh through CompanyService; the class keeps no state of its own.
 */
namespace Teltebex.PalSist.Business.Services
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Mail;
    using System.Text;

    using Teltebex.PalSist.Business.Model;

    /// <summary>
    /// Builds a manifest's receipt as an HTML file and mails it to the account with the company's
    /// SMTP settings.
    /// </summary>
    public class EmailService
    {
        /// <summary>
        /// Writes the receipt of the manifest's live consignments to an HTML file in the company's
        /// document folder (the temporary folder when none is set) and returns its path.
        /// inboundReceipt is true for a received trailer, false for a manifest that is sent.
        /// </summary>
        public string CreateInboundReceipt(Manifest manifest, bool inboundReceipt, string logoPath, string receiptText)
        {
            // Loads the company for this call only, then hands over to the overload that takes it.
            Company company = new CompanyService(true).GetCompany();
            return CreateInboundReceipt(manifest, inboundReceipt, logoPath, receiptText, company);
        }

        public string CreateInboundReceipt(Manifest manifest, bool inboundReceipt, string logoPath, string receiptText, Company company)
        {
            // An empty or missing DOCFileLocate folder falls back to the user's temporary folder.
            string folder = !String.IsNullOrEmpty(company.DOCFileLocate) && Directory.Exists(company.DOCFileLocate)
                ? company.DOCFileLocate : Path.GetTempPath();
            // Characters that are invalid in a file name are split out and dropped, e.g. TrailerID
            // "TR/01" gives Receipt_TR01_, then the 14-digit local timestamp and .html; a null
            // TrailerID leaves the middle part empty.
            string fileName = (inboundReceipt ? "Receipt_" : "Manifest_") +
                String.Concat((manifest.TrailerID ?? String.Empty).Split(Path.GetInvalidFileNameChars())) + "_" +
                DateTime.Now.ToString("yyyyMMddHHmmss") + ".html";
            string filePath = Path.Combine(folder, fileName);

            // WriteAllText replaces any existing file with the same name.
            File.WriteAllText(filePath, ReceiptHtml(manifest, inboundReceipt, logoPath, receiptText, company), Encoding.UTF8);
            return filePath;
        }

        /// <summary>
        /// Mails the receipt at filePath to the email of the account's own address and returns
        /// that path. SMTP failures are thrown to the caller.
        /// </summary>
        public string SendInboundReceipt(Manifest manifest, bool inboundReceipt, string filePath, string logoPath, string receiptText)
        {
            Company company = new CompanyService(true).GetCompany();
            // Uses the account's billing address, and throws before any SMTP work when it has no
            // email.
            Address accountAddress = new AddressService(true).GetAddress(manifest.AccountID, AddressType.Billing);
            if (accountAddress == null || String.IsNullOrWhiteSpace(accountAddress.Email))
                throw new InvalidOperationException("The account has no email address.");

            using (MailMessage message = new MailMessage())
            using (SmtpClient client = new SmtpClient(company.SMTPAddress, company.SMTPPort))
            {
                // The sender is the company's email, or the SMTP user name when that is empty,
                // shown under the company name.
                message.From = new MailAddress(String.IsNullOrEmpty(company.Email) ? company.SMTPUsername : company.Email, company.CompanyName);
                // As the preview shows it: the first address only, unless several are allowed.
                string[] addresses = accountAddress.Email.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string to in Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.Wiz3MultipleEmailAddresses ? addresses : addresses.Take(1))
                    message.To.Add(to.Trim());
                message.Subject = "Manifest - Trailer ID " + manifest.TrailerID + " - Automated Email";
                message.IsBodyHtml = true;
                // The same HTML file is both the body and the attachment.
                message.Body = File.ReadAllText(filePath);
                message.Attachments.Add(new Attachment(filePath));

                client.EnableSsl = company.SMTPSsl;
                // Credentials are set only when a user name exists; otherwise the client keeps its
                // default credentials.
                if (!String.IsNullOrEmpty(company.SMTPUsername))
                    client.Credentials = new NetworkCredential(company.SMTPUsername, company.SMTPPassword);
                // Any send exception reaches the caller, and the using blocks still dispose the
                // message, its attachment and the client.
                client.Send(message);
            }
            return filePath;
        }

        /// <summary>
        /// The receipt: logo, title, the manifest's details, the receipt text and one table row
        /// a live consignment, then the company's email disclaimer. An inbound receipt adds the
        /// arrival, paperwork, conformity and notes, and each consignment's price.
        /// </summary>
        public static string ReceiptHtml(Manifest manifest, bool inboundReceipt, string logoPath, string receiptText, Company company)
        {
            // Deleted consignments are left out of both the rows and the totals.
            var consignments = manifest.Consignments.Where(c => !c.IsDeleted).ToList();
            var html = new StringBuilder();
            html.AppendLine("<!DOCTYPE html>");
            html.AppendLine("<html><head><meta charset=\"utf-8\"><title>" + encode(manifest.TrailerID) + "</title></head><body>");
            if (!String.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                html.AppendLine("<img src=\"" + encode(new Uri(Path.GetFullPath(logoPath)).AbsoluteUri) + "\" alt=\"logo\">");
            html.AppendLine("<h1>" + (inboundReceipt ? "Inbound Receipt" : "Manifest") + "</h1>");
            html.AppendLine("<p>" + encode(company.CompanyName) + "</p>");
            html.AppendLine("<table>");
            html.AppendLine("<tr><th>Account</th><td>" + encode(manifest.Account == null ? String.Empty : manifest.Account.Code + " " + manifest.Account.Name) + "</td></tr>");
            html.AppendLine("<tr><th>Trailer ID</th><td>" + encode(manifest.TrailerID) + "</td></tr>");
            // The '/' in the format becomes the current culture's date separator, and an empty
            // Receipt shows a blank cell.
            html.AppendLine("<tr><th>Receipt</th><td>" + (manifest.Receipt.HasValue ? manifest.Receipt.Value.ToString("dd/MM/yyyy") : String.Empty) + "</td></tr>");
            if (inboundReceipt)
            {
                html.AppendLine("<tr><th>Arrived</th><td>" + manifest.ArrivalDate.ToString("dd/MM/yyyy") + " " +
                                TimeSpan.FromSeconds(manifest.ArrivalTime).ToString(@"hh\:mm") + "</td></tr>");
                html.AppendLine("<tr><th>Paperwork received</th><td>" + (manifest.PaperWorkReceived ? "Yes" : "No") + "</td></tr>");
                html.AppendLine("<tr><th>Conforms to manifest</th><td>" + (manifest.ConformsToManifest ? "Yes" : "No") + "</td></tr>");
                html.AppendLine("<tr><th>Notes</th><td>" + encode(manifest.Notes) + "</td></tr>");
            }
            html.AppendLine("</table>");
            if (!String.IsNullOrEmpty(receiptText))
                html.AppendLine("<p>" + encode(receiptText) + "</p>");
            html.AppendLine("<table border=\"1\">");
            // Ten columns, or eleven with Price on an inbound receipt.
            html.AppendLine("<tr><th>Number</th><th>Reference</th><th>Delivery</th><th>Postcode</th><th>Service</th><th>Lifts</th><th>Weight</th><th>Full</th><th>Half</th><th>Quarter</th>" +
                            (inboundReceipt ? "<th>Price</th>" : String.Empty) + "</tr>");
            foreach (var c in consignments)
            {
                html.AppendLine("<tr><td>" + encode(c.Number) + "</td><td>" + encode(c.CustReference) + "</td><td>" +
                                encode(c.Delivery == null ? String.Empty : c.Delivery.CompanyName) + "</td><td>" +
                                encode(c.Delivery == null ? String.Empty : c.Delivery.Postcode) + "</td><td>" +
                                encode(c.ServiceSurcharge == null ? c.Service : c.ServiceSurcharge.Description) + "</td><td>" +
                                c.Lifts + "</td><td>" + c.Weight + "</td><td>" + c.Full + "</td><td>" + c.Half + "</td><td>" + c.Quarter + "</td>" +
                                (inboundReceipt ? "<td>" + c.CustPrice.ToString("0.00") + "</td>" : String.Empty) + "</tr>");
            }
            // The Total header spans the first five columns, so the sums line up under Lifts
            // onward; with no live consignments every sum is 0, and a total row is still written.
            html.AppendLine("<tr><th colspan=\"5\">Total</th><td>" + consignments.Sum(c => c.Lifts) + "</td><td>" + consignments.Sum(c => c.Weight) +
                            "</td><td>" + consignments.Sum(c => c.Full) + "</td><td>" + consignments.Sum(c => c.Half) + "</td><td>" + consignments.Sum(c => c.Quarter) + "</td>" +
                            (inboundReceipt ? "<td>" + consignments.Sum(c => c.CustPrice).ToString("0.00") + "</td>" : String.Empty) + "</tr>");
            html.AppendLine("</table>");
            if (!String.IsNullOrEmpty(company.EmailDisclaimer))
                html.AppendLine("<p><small>" + encode(company.EmailDisclaimer) + "</small></p>");
            html.AppendLine("</body></html>");
            return html.ToString();
        }

        private static string encode(string text)
        {
            // Null text becomes empty, and the special HTML characters in it are escaped.
            return WebUtility.HtmlEncode(text ?? String.Empty);
        }
    }
}
