/*
 * Reads live addresses and saves one address per repository instance. GetAddresses returns an
 * untracked query that skips soft-deleted rows. Save either copies values onto the tracked row
 * found by key or inserts a new row, then commits and disposes the context.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.Linq;
using Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories
{
    /// <summary>
    /// Reads and saves addresses.
    /// </summary>
    public class SqlAddressRepository
    {
        #region data members

        /// <summary>
        /// Shared with the caller when passed in, yet Save disposes it even then.
        /// </summary>
        PalSistContext dc;

        #endregion

        #region constructors

        public SqlAddressRepository(PalSistContext palSistContext)
        {
            dc = palSistContext;
        }

        public SqlAddressRepository()
        {
            dc = new PalSistContext();
        }

        #endregion

        #region methods
        public IQueryable<Address> GetAddresses()
        {
            // Untracked results are saved through Save, which copies their values onto a tracked
            // row instead of attaching them.
            return dc.Addresses.AsNoTracking().Where(add => !add.IsDeleted);
        }

        /// <summary>
        /// Disposes dc, so the repository can only save once.
        /// </summary>
        public int Save(Address address)
        {
            using (dc)
            {
                try
                {
                    // PostcodeKey is always overwritten with Postcode, whatever it held before.
                    address.PostcodeKey = address.Postcode;
                    // A zero AddressID means the database has not assigned a key yet, so the row
                    // is inserted.
                    if (address.AddressID != 0)
                    {
                        Address _address = dc.Addresses.Find(address.AddressID);
                        // SetValues copies scalar properties only, so a changed Country reference
                        // is not applied here.
                        dc.Entry(_address).CurrentValues.SetValues(address);
                    }
                    else
                    {

                        dc.Entry(address).State = System.Data.Entity.EntityState.Added;

                        if (address.Country != null)
                        {
                            // Keeps EF from inserting the referenced country again.
                            dc.Entry(address.Country).State = System.Data.Entity.EntityState.Unchanged;
                        }
                    }
                    // Returns the number of state entries written.
                    return dc.SaveChanges();
                }
                catch (Exception ex)
                {

                    // Only the inner exception is kept as the cause, and the caught exception
                    // itself is dropped.
                    throw new NotImplementedException(ex.Message, ex.InnerException);
                }
            }
        }

        #endregion
    }
}
