using Teltebex.PalSist.Business.Model;
using System;
using System.Linq;

namespace Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories
{
    /// <summary>
    /// Saves consignment item definitions.
    /// </summary>
    public class SqlConItemDefRepository
    {
        #region data members
        private PalSistContext dc;
        #endregion

        #region constructors

        public SqlConItemDefRepository(PalSistContext palSistContext)
        {
            dc = palSistContext;
        }

        public SqlConItemDefRepository()
        {
            dc = new PalSistContext();
        }

        #endregion

        #region methods

        /// <summary>
        /// Always returns null whatever the arguments.
        /// </summary>
        public IQueryable<ConItemDef> GetConItemDefs(ConItemDefType type, bool showAllRecords)
        {
            IQueryable<ConItemDef> conItemDefs = null;

            return conItemDefs; 
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool DuplicatesExist(ConItemDef _conItemDefs)
        {
            bool duplicatesExist = false;

            return duplicatesExist; 

        }

        public int Save(ConItemDef conItemDef)
        {
            using (dc)
            {
                try
                {
                    // Only new rows are marked Added. An existing definition that is not tracked
                    // by this context is not written.
                    if (conItemDef.ConItemDefID == 0)
                    {
                        dc.Entry(conItemDef).State = System.Data.Entity.EntityState.Added;
                    }

                    return dc.SaveChanges(); 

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
