/*
 * Wraps one PalSistContext to query and persist ServiceSurcharge rows. Queries run with
 * AsNoTracking, so the entities they return are detached. Changes to those entities reach the
 * database only through Save, which looks the row up again by its key and copies the values
 * across. Every method of an instance shares the same context, and Save disposes it, so Save must
 * be the last call made on an instance.
 */
using Teltebex.PalSist.Business.Model;
using System;
using System.Linq;

namespace Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories
{
    /// <summary>
    /// Reads and saves service surcharges.
    /// </summary>
    public class SqlServiceSurchargeRepository
    {
        #region data members
        /// <summary>
        /// The one context that every method uses; either constructor sets it, and Save disposes it
        /// at the end.
        /// </summary>
        private PalSistContext dc;
        #endregion

        #region constructors

        /// <summary>
        /// Keeps the caller's context as the shared one, so the Save that follows disposes that
        /// same object.
        /// </summary>
        public SqlServiceSurchargeRepository(PalSistContext palSistContext)
        {
            dc = palSistContext;
        }

        /// <summary>
        /// Creates a context of its own, for callers that have none to pass in.
        /// </summary>
        public SqlServiceSurchargeRepository()
        {
            dc = new PalSistContext();
        }

        #endregion

        #region methods

        /// <summary>
        /// The surcharges of one pallet distributor in list order: the live ones, or all of them
        /// when showAllRecords is set.
        /// </summary>
        public IQueryable<ServiceSurcharge> GetServiceSurcharges(short palletDistributor, bool showAllRecords)
        {
            // Returns the query without running it; it runs when enumerated, and only while dc is
            // still undisposed. With showAllRecords false, a row with IsDeleted set is left out;
            // with it true, the filter reduces to the distributor match. Rows that share a
            // ListOrder fall back to ID order, so the listing order is stable.
            return dc.ServiceSurcharges.AsNoTracking()
                .Where(s => s.PalletDistributor == palletDistributor && (showAllRecords || !s.IsDeleted))
                .OrderBy(s => s.ListOrder).ThenBy(s => s.ServiceSurchargeID);
        }

        /// <summary>
        /// True when another live surcharge of the same distributor has the same region, status,
        /// short text and description.
        /// </summary>
        public bool DuplicatesExist(ServiceSurcharge serviceSurcharge)
        {
            // Leaving out the surcharge's own ID lets an edited row pass the check against itself.
            // For a new surcharge the ID is 0, so the comparison skips only a row whose key is 0.
            // Rows with IsDeleted set never count, so a deleted twin does not block a save.
            return dc.ServiceSurcharges.AsNoTracking().Any(s => s.PalletDistributor == serviceSurcharge.PalletDistributor &&
                                                                s.Region == serviceSurcharge.Region &&
                                                                s.ServiceStatus == serviceSurcharge.ServiceStatus &&
                                                                s.ShortText == serviceSurcharge.ShortText &&
                                                                s.Description == serviceSurcharge.Description &&
                                                                !s.IsDeleted &&
                                                                s.ServiceSurchargeID != serviceSurcharge.ServiceSurchargeID);
        }

        /// <summary>
        /// Disposes dc after one save.
        /// </summary>
        public int Save(ServiceSurcharge serviceSurcharge)
        {
            using (dc)
            {
                try
                {
                    // An ID of 0 marks a new surcharge; any other ID is treated as a row that
                    // already exists.
                    if (serviceSurcharge.ServiceSurchargeID != 0)
                    {
                        // Find loads the stored row into the context and tracks it, and SetValues
                        // then copies the detached input's scalar values onto that tracked row.
                        ServiceSurcharge _serviceSurcharge = dc.ServiceSurcharges.Find(serviceSurcharge.ServiceSurchargeID);
                        dc.Entry(_serviceSurcharge).CurrentValues.SetValues(serviceSurcharge);
                    }
                    else
                    {
                        // Marking the detached entity Added makes SaveChanges insert it as it
                        // stands, with no lookup first.
                        dc.Entry(serviceSurcharge).State = System.Data.Entity.EntityState.Added;
                    }

                    dc.SaveChanges();
                    // After an insert, SaveChanges has written the database-generated identity
                    // back into the entity, so this returns the new key; after an update it
                    // returns the key that was passed in.
                    return serviceSurcharge.ServiceSurchargeID;
                }
                catch (Exception ex)
                {
                    throw new NotImplementedException(ex.Message, ex.InnerException);
                }
            }
        }

        #endregion
    }
}
