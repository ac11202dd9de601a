/*
 * Checks three service outputs without a database: CSV export from the report base, the inbound
 * receipt page built from a manifest, and address look-ups over HTTP against a local
 * AddressLookupServer. The CSV test feeds its output back through the same split the import uses.
 * The look-up test points the shared look-up URL setting at a free local port and puts the old
 * value back in finally.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AddressLookupService;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.UI.PalSist.Properties;
using Xunit;

namespace PalSist.Tests
{
    /// <summary>
    /// What the services produce without a database: the CSV, the receipt and the address
    /// look-up against its stand-in.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Exists only to reach the protected ProduceCSV and capture its output as a string.
        /// </summary>
        private class Csv : ReportBase
        {
            public string Write(DataTable table, bool includeHeader)
            {
                var text = new StringWriter();
                ProduceCSV(table, text, includeHeader);
                return text.ToString();
            }
        }

        [Fact]
        public void CsvQuotesEveryFieldAndReadsBackAsTheImportSplitsIt()
        {
            var table = new DataTable();
            table.Columns.Add("UniqueConID");
            table.Columns.Add("CarrierName");
            table.Columns.Add("Number");
            // A field holding both quotes and a comma shows that every field is quoted and inner
            // quotes are doubled.
            table.Rows.Add("U1", "Say \"hi\", Ltd", "C0001");

            string csv = new Csv().Write(table, false);
            Assert.Equal("\"U1\",\"Say \"\"hi\"\", Ltd\",\"C0001\"" + Environment.NewLine, csv);
            Assert.StartsWith("\"UniqueConID\",\"CarrierName\",\"Number\"" + Environment.NewLine, new Csv().Write(table, true));

            // Splitting on '","' and then stripping quotes only from the first value leaves the
            // closing quote on the last value, and SiriusCSV keeps that value as given.
            string[] values = csv.TrimEnd().Split(new string[] { "\",\"" }, StringSplitOptions.None);
            values[0] = values[0].Replace("\"", string.Empty);
            var row = new SiriusCSV(values);
            Assert.Equal("U1", row.UniqueConID);
            Assert.Equal("C0001\"", row.Number);
        }

        [Fact]
        public void ReceiptListsTheLiveConsignmentsOfTheManifest()
        {
            // ArrivalTime 37800 seconds is 10.5 hours, shown as 10:30; the markup in the trailer
            // ID and in the note must come out escaped.
            var manifest = new Manifest { TrailerID = "TR<01>", Receipt = new DateTime(2026, 12, 14), ArrivalTime = 37800,
                                          PaperWorkReceived = true, Notes = "One pallet wet",
                                          Account = new Account { Code = "ACC1", Name = "Avon" } };
            manifest.Consignments.Add(new Consignment { Number = "C1", Lifts = 2, Weight = 800, Full = 1, CustPrice = 12.5m, Delivery = new Address { CompanyName = "Canal Freight", Postcode = "B1 1AA" } });
            manifest.Consignments.Add(new Consignment { Number = "C2", Lifts = 1, Weight = 100, Quarter = 1 });
            // A deleted consignment is left out of both the rows and the totals: 2 + 1 lifts and
            // 800 + 100 weight give 3 and 900.
            manifest.Consignments.Add(new Consignment { Number = "GONE", Lifts = 9, IsDeleted = true });
            // DOCFileLocate is the folder the receipt file is written to.
            var company = new Company { CompanyName = "Depot", DOCFileLocate = Path.GetTempPath() };

            string path = new EmailService().CreateInboundReceipt(manifest, true, null, "Received & checked", company);
            string html = File.ReadAllText(path);
            // The file is read and deleted at once, so the temp folder is left as it was.
            File.Delete(path);

            Assert.StartsWith(Path.GetTempPath(), path);
            Assert.Contains("Inbound Receipt", html);
            Assert.Contains("TR&lt;01&gt;", html);
            Assert.Contains("Received &amp; checked", html);
            Assert.Contains("10:30", html);
            Assert.Contains("<td>C1</td>", html);
            Assert.Contains("Canal Freight", html);
            Assert.DoesNotContain("GONE", html);
            Assert.Contains("<th colspan=\"5\">Total</th><td>3</td><td>900</td>", html);
            Assert.Contains("<tr><th>Paperwork received</th><td>Yes</td></tr>", html);
            Assert.Contains("<tr><th>Conforms to manifest</th><td>No</td></tr>", html);
            Assert.Contains("One pallet wet", html);
            // With the second argument true, prices appear with two decimals.
            Assert.Contains("<td>0</td><td>12.50</td></tr>", html);
            // With the second argument false the page is titled 'Manifest' and carries no prices.
            string sent = EmailService.ReceiptHtml(manifest, false, null, null, company);
            Assert.Contains("<h1>Manifest</h1>", sent);
            Assert.DoesNotContain("12.50", sent);
        }

        [Fact]
        public void AddressLookupAgainstTheStandIn()
        {
            // Port 0 lets the system pick a free port, which is released at once for the server to
            // bind.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            // addresses.csv sits next to the server's assembly.
            string file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(AddressLookupServer).Assembly.CodeBase).LocalPath), "addresses.csv");
            string saved = Settings.Default.AddressLookupUrl;

            // 'PREMISES' is the key passed as the accepted one; the tests further down show
            // another key getting empty answers.
            using (var server = new AddressLookupServer(url, file, new[] { "PREMISES" }, 10))
            {
                server.Start();
                Settings.Default.AddressLookupUrl = url;
                try
                {
                    var service = new PostcodeAnywhereAddressService();
                    // A lower-case postcode without a space still finds the three entries, each
                    // returned in spaced upper-case form.
                    var found = service.ReturnAddressUKFind("PREMISES", "cv227qt", false);
                    Assert.Equal(3, found.Count);
                    Assert.All(found, f => Assert.Equal("CV22 7QT", f.PostalCode));
                    Assert.Empty(service.ReturnAddressUKFind("PREMISES", "ZZ9 9ZZ", false));

                    Address address = service.ReturnUKRetrieveById("PREMISES", found.First(f => f.Id == "1001").Id, false);
                    Assert.Equal("Avon Pallets Ltd", address.CompanyName);
                    Assert.Equal("Rugby", address.Town);

                    // An international search by country code and postcode finds one street, and
                    // that street's ID lists its two buildings.
                    var streets = service.ReturnAddressIntByPostalCodeResults("PREMISES", "DE", "10115", -1, false);
                    Assert.Equal("Invalidenstrasse", streets.Single().StreetAddress);
                    Assert.Equal(2, service.ReturnAddressIntListBuildings("PREMISES", streets.Single().Id, false).Count);

                    var balance = service.ReturnCreditBalance("PREMISES", false, true);
                    Assert.Equal(5, balance.Balance);
                    // Balance and percentage come back as 5 and 0.5 for this key.
                    Assert.Equal(0.5, balance.Percentage);

                    // A key the service refuses gives no answers rather than an error.
                    Assert.Empty(service.ReturnAddressUKFind("OTHER", "CV22 7QT", false));
                    Assert.Equal(0, service.ReturnCreditBalance("OTHER", false, true).Balance);
                    Assert.Equal(string.Empty, service.ReturnUKRetrieveById("OTHER", "1001", false).Udprn);
                }
                finally
                {
                    // Restored in finally so a failed assertion does not leave later tests pointed
                    // at a closed port.
                    Settings.Default.AddressLookupUrl = saved;
                }
            }
        }
    }
}
