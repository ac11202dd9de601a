// STAND-IN: the address look-up web service that PostcodeAnywhereAddressService calls. The real
// service can't be had here, so this small HTTP server answers the same calls from an address
// file (addresses.csv: one premises a line) and keeps a credit balance for each key it knows.
// See README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace AddressLookupService
{
    public class AddressLookupServer : IDisposable
    {
        private class Premises
        {
            public string Id, Country, Postcode, CompanyName, AddressLine1, Street, District, Town, County;
        }

        private readonly List<Premises> premises;
        private readonly Dictionary<string, int> credits;
        private readonly int initialCredit;
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Serves prefix (e.g. "http://127.0.0.1:8090/") from the address file; each key starts
        /// with the given credit, and each find or retrieve costs one.
        /// </summary>
        public AddressLookupServer(string prefix, string addressFile, IEnumerable<string> keys, int credit)
        {
            premises = File.ReadAllLines(addressFile).Skip(1).Where(l => l.Trim().Length > 0).Select(l => l.Split(','))
                .Select(f => new Premises { Id = f[0], Country = f[1], Postcode = f[2], CompanyName = f[3], AddressLine1 = f[4],
                                            Street = f[5], District = f[6], Town = f[7], County = f[8] }).ToList();
            credits = keys.ToDictionary(k => k, k => credit);
            initialCredit = credit;
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(Answer, null);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Answer(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Answer, null);
            }
            catch (Exception)
            {
                return; // closed
            }

            int status = 200;
            XElement body;
            try
            {
                body = Query(context.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant(), context.Request.QueryString);
            }
            catch (ArgumentException ex)
            {
                status = 400;
                body = new XElement("Error", ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                status = 403;
                body = new XElement("Error", ex.Message);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private XElement Query(string call, System.Collections.Specialized.NameValueCollection query)
        {
            string key = query["key"] ?? string.Empty;
            if (!credits.ContainsKey(key))
                throw new UnauthorizedAccessException("Unknown key.");

            if (call == "balance")
                return new XElement("Balance", new XAttribute("Balance", credits[key]),
                                    new XAttribute("Percentage", initialCredit == 0 ? 0 : (double)credits[key] / initialCredit));

            if (credits[key] <= 0)
                throw new UnauthorizedAccessException("No credit left.");
            credits[key]--;

            string country = (query["country"] ?? "GB").ToUpperInvariant();
            IEnumerable<Premises> inCountry = premises.Where(p => p.Country == country);
            switch (call)
            {
                case "find":
                    return Places(inCountry.Where(p => SamePostcode(p.Postcode, Required(query, "postcode"))));
                case "findbypostcode":
                    // One place a street, whose buildings are listed by its ID.
                    return Places(inCountry.Where(p => SamePostcode(p.Postcode, Required(query, "postcode")))
                                           .GroupBy(p => p.Street + "|" + p.Postcode).Select(g => g.First()), true);
                case "streets":
                    string text = Required(query, "text");
                    return new XElement("Results", inCountry.Select(p => p.Street).Distinct()
                        .Where(s => s.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(s => s)
                        .Select(s => new XElement("Item", new XAttribute("StreetAddress", s))));
                case "retrievebystreet":
                    string street = Required(query, "street");
                    return Places(inCountry.Where(p => string.Equals(p.Street, street, StringComparison.OrdinalIgnoreCase))
                                           .GroupBy(p => p.Postcode).Select(g => g.First()), true);
                case "buildings":
                    Premises place = ById(Required(query, "id"));
                    return new XElement("Results", premises.Where(p => p.Country == place.Country && p.Postcode == place.Postcode && p.Street == place.Street)
                        .Select(p => new XElement("Item", new XAttribute("StreetAddress", p.AddressLine1))));
                case "retrieve":
                    Premises found = ById(Required(query, "id"));
                    return new XElement("Address",
                        new XAttribute("Id", found.Id), new XAttribute("CompanyName", found.CompanyName),
                        new XAttribute("AddressLine1", found.AddressLine1), new XAttribute("AddressLine2", found.District),
                        new XAttribute("Town", found.Town), new XAttribute("County", found.County),
                        new XAttribute("Postcode", found.Postcode), new XAttribute("Country", found.Country));
                default:
                    throw new ArgumentException("Unknown call: " + call);
            }
        }

        private static string Required(System.Collections.Specialized.NameValueCollection query, string name)
        {
            string value = query[name];
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException(name + " is required.");
            return value;
        }

        private static bool SamePostcode(string a, string b)
        {
            return string.Equals(a.Replace(" ", string.Empty), b.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase);
        }

        private Premises ById(string id)
        {
            Premises found = premises.FirstOrDefault(p => p.Id == id);
            if (found == null)
                throw new ArgumentException("No address " + id + ".");
            return found;
        }

        private static XElement Places(IEnumerable<Premises> places, bool street = false)
        {
            return new XElement("Results", places.Select(p => new XElement("Item",
                new XAttribute("Id", p.Id),
                new XAttribute("Place", p.Town),
                new XAttribute("StreetAddress", street ? p.Street : p.AddressLine1 + ", " + p.Town),
                new XAttribute("PostalCode", p.Postcode),
                new XAttribute("Street", p.Street),
                new XAttribute("District", p.District),
                new XAttribute("City", p.Town))));
        }
    }
}
