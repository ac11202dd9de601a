namespace Teltebex.PalSist.Business.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;

    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;

    /// <summary>
    /// Saved addresses of all accounts.
    /// </summary>
    public class AddressService : ServiceBase
    {
        public AddressService(bool lazyLoading) : base(lazyLoading)
        {
        }

        /// <summary>
        /// The account's first live address of that type, or null.
        /// </summary>
        public Address GetAddress(int accountID, AddressType addressType)
        {
            short type = (short)addressType;
            return new SqlAddressRepository(dc).GetAddresses().Include(a => a.Country)
                .Where(a => a.AccountID == accountID && a.AddressType == type)
                .OrderBy(a => a.AddressID).FirstOrDefault();
        }

        /// <summary>
        /// The live addresses, read into memory so callers may filter them with any code.
        /// </summary>
        public IEnumerable<Address> GetAddresses()
        {
            return new SqlAddressRepository(dc).GetAddresses().Include(a => a.Country).ToList();
        }

        /// <summary>
        /// The saved address of the same account and type at the same postcode (spaces ignored)
        /// and first line, or null.
        /// </summary>
        public Address GetLocalAddressIfExists(Address address)
        {
            string postcode = (address.Postcode ?? String.Empty).Replace(" ", String.Empty);
            return GetAddresses().FirstOrDefault(a => a.AccountID == address.AccountID &&
                                                      a.AddressType == address.AddressType &&
                                                      (a.Postcode ?? String.Empty).Replace(" ", String.Empty).Equals(postcode, StringComparison.OrdinalIgnoreCase) &&
                                                      String.Equals(a.AddressLine1, address.AddressLine1, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the address's ID.
        /// </summary>
        public int Save(Address address)
        {
            new SqlAddressRepository(dc).Save(address);
            return address.AddressID;
        }
    }
}
