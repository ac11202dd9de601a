namespace Teltebex.PalSist.Business.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Xml.Linq;

    using Teltebex.PalSist.Business.Model;

    /// <summary>
    /// A place the address look-up found: a premises (UK) or a street with its buildings
    /// (elsewhere). SearchType is 1 for a saved local address, 2 for a web result.
    /// </summary>
    public class AddressFind
    {
        public string Id { get; set; }
        public string Place { get; set; }
        public int SearchType { get; set; }
        public string StreetAddress { get; set; }
        public string PostalCode { get; set; }
        public string Street { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public List<IntList> Buildings { get; set; }
    }

    /// <summary>
    /// A street or a building in a list.
    /// </summary>
    public class IntList
    {
        public string StreetAddress { get; set; }
    }

    /// <summary>
    /// The look-up credit left on a key; Percentage is the fraction of the full credit.
    /// </summary>
    public class CreditBalance
    {
        public double Balance { get; set; }
        public double Percentage { get; set; }
    }

    /// <summary>
    /// Client of the address look-up web service at the AddressLookupUrl setting. The keys are
    /// the company's StreetLevelKey and PremisesLevelKey. When the service refuses a call or can't
    /// be reached, the finds are empty, the retrieve is an empty address and the balance is zero.
    /// </summary>
    public class PostcodeAnywhereAddressService
    {
        private CreditBalance lastBalance;

        public List<AddressFind> ReturnAddressUKFind(string key, string postcode, bool debug)
        {
            return Places(Call("find", debug, "key", key, "postcode", postcode));
        }

        public List<AddressFind> ReturnAddressIntByPostalCodeResults(string key, string iso2, string postcode, int maxResults, bool debug)
        {
            return Limit(Places(Call("findbypostcode", debug, "key", key, "country", iso2, "postcode", postcode)), maxResults);
        }

        public List<IntList> ReturnAddressIntListStreets(string key, string iso2, string text, bool debug)
        {
            return Lists(Call("streets", debug, "key", key, "country", iso2, "text", text));
        }

        public List<AddressFind> ReturnAddressIntRetrieveByStreet(string key, string iso2, string street, int maxResults, bool debug)
        {
            return Limit(Places(Call("retrievebystreet", debug, "key", key, "country", iso2, "street", street)), maxResults);
        }

        public List<IntList> ReturnAddressIntListBuildings(string key, string id, bool debug)
        {
            return Lists(Call("buildings", debug, "key", key, "id", id));
        }

        public Address ReturnUKRetrieveById(string key, string id, bool debug)
        {
            XElement found = Call("retrieve", debug, "key", key, "id", id);
            if (!found.HasAttributes)
                return new Address();
            return new Address
            {
                Udprn = (string)found.Attribute("Id"),
                CompanyName = (string)found.Attribute("CompanyName"),
                AddressLine1 = (string)found.Attribute("AddressLine1"),
                AddressLine2 = (string)found.Attribute("AddressLine2"),
                Town = (string)found.Attribute("Town"),
                County = (string)found.Attribute("County"),
                Postcode = (string)found.Attribute("Postcode"),
                PostcodeKey = (string)found.Attribute("Postcode")
            };
        }

        /// <summary>
        /// The key's credit; without refresh, the balance read last time is given again.
        /// </summary>
        public CreditBalance ReturnCreditBalance(string key, bool debug, bool refresh)
        {
            if (lastBalance == null || refresh)
            {
                XElement balance = Call("balance", debug, "key", key);
                lastBalance = new CreditBalance
                {
                    Balance = (double?)balance.Attribute("Balance") ?? 0,
                    Percentage = (double?)balance.Attribute("Percentage") ?? 0
                };
            }
            return lastBalance;
        }

        private static XElement Call(string call, bool debug, params string[] query)
        {
            string url = Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.AddressLookupUrl.TrimEnd('/') + "/" + call + "?" +
                String.Join("&", Enumerable.Range(0, query.Length / 2).Select(i => query[2 * i] + "=" + Uri.EscapeDataString(query[2 * i + 1] ?? String.Empty)));
            if (debug)
                System.Diagnostics.Debug.WriteLine("Address look-up: " + url);
            try
            {
                using (WebClient client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
                    return XElement.Parse(client.DownloadString(url));
            }
            catch (WebException ex)
            {
                if (debug)
                    System.Diagnostics.Debug.WriteLine("Address look-up failed: " + ex.Message);
                return new XElement("Error");
            }
        }

        private static List<AddressFind> Places(XElement results)
        {
            return results.Elements("Item").Select(i => new AddressFind
            {
                Id = (string)i.Attribute("Id"),
                Place = (string)i.Attribute("Place"),
                SearchType = 2,
                StreetAddress = (string)i.Attribute("StreetAddress"),
                PostalCode = (string)i.Attribute("PostalCode"),
                Street = (string)i.Attribute("Street"),
                District = (string)i.Attribute("District"),
                City = (string)i.Attribute("City")
            }).ToList();
        }

        private static List<IntList> Lists(XElement results)
        {
            return results.Elements("Item").Select(i => new IntList { StreetAddress = (string)i.Attribute("StreetAddress") }).ToList();
        }

        /// <summary>
        /// -1 means no limit.
        /// </summary>
        private static List<AddressFind> Limit(List<AddressFind> finds, int maxResults)
        {
            return maxResults < 0 ? finds : finds.Take(maxResults).ToList();
        }
    }
}
