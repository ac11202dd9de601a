/*
 * Loads consignments for proof-of-delivery work and writes changes back through one Entity
 * Framework context. GetPODConsignments builds an untracked query, and Update copies values onto a
 * tracked row. Save() then commits what Update staged and disposes the context.
 */
using Teltebex.PalSist.Business.Model;
using System;
using System.Linq;

namespace Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories
{
    public class SqlConsignmentRepository
    {
        #region data members

        private PalSistContext dc;

        #endregion

        #region constructors

        public SqlConsignmentRepository(PalSistContext palSistContext)
        {
            dc = palSistContext;
        }

        public SqlConsignmentRepository()
        {
            dc = new PalSistContext();
        }

        #endregion

        #region methods

        public IQueryable<Consignment> GetPODConsignments()
        {
            // Local time minus 30 days; only consignments whose manifest Receipt is later than
            // this pass.
            DateTime last30Days = DateTime.Now.AddDays(-30);
            
            dc.Configuration.LazyLoadingEnabled = false;
            // Keeps live consignments whose manifest's account has PODDelivery, PODTrackingEmail
            // or Tracking set. In the SQL, a null Receipt does not match the date test.
            var cons = dc.Consignments.AsNoTracking().Where(c => !c.IsDeleted && c.Manifest.Receipt.Value > last30Days && (c.Manifest.Account.PODDelivery || c.Manifest.Account.PODTrackingEmail || c.Manifest.Account.Tracking));
            // Sets lazy loading to true whatever it was before. The query has not run yet, so
            // enumeration sees true, not false.
            dc.Configuration.LazyLoadingEnabled = true;

            return cons;
        }

        public void Update(Consignment consignment)
        { 
            try
            {
                Consignment _consignment = dc.Consignments.Find(consignment.ConsignmentID);
                dc.Entry(_consignment).CurrentValues.SetValues(consignment);
            }
            catch (Exception ex)
            {

                throw new NotImplementedException(ex.Message, ex.InnerException);
            }
        }

        public void Save()
        {
            using (dc)
            {
                try
                {
                    dc.SaveChanges();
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
