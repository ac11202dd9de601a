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
        /// The definitions of one type, ordered by description: the live ones, or all of them
        /// when showAllRecords is set.
        /// </summary>
        public IQueryable<ConItemDef> GetConItemDefs(ConItemDefType type, bool showAllRecords)
        {
            short conItemDefType = (short)type;

            return dc.ConItemDefs.AsNoTracking()
                .Where(c => c.ConItemDefType == conItemDefType && (showAllRecords || !c.IsDeleted))
                .OrderBy(c => c.Description);
        }

        /// <summary>
        /// True when another live definition of the same type has the same description.
        /// </summary>
        public bool DuplicatesExist(ConItemDef conItemDef)
        {
            return dc.ConItemDefs.AsNoTracking().Any(c => c.ConItemDefType == conItemDef.ConItemDefType &&
                                                          c.Description == conItemDef.Description &&
                                                          !c.IsDeleted &&
                                                          c.ConItemDefID != conItemDef.ConItemDefID);
        }

        public int Save(ConItemDef conItemDef)
        {
            using (dc)
            {
                try
                {
                    // New rows are marked Added; an existing one has its values copied onto the
                    // tracked row found by key.
                    if (conItemDef.ConItemDefID == 0)
                    {
                        dc.Entry(conItemDef).State = System.Data.Entity.EntityState.Added;
                    }
                    else
                    {
                        ConItemDef _conItemDef = dc.ConItemDefs.Find(conItemDef.ConItemDefID);
                        dc.Entry(_conItemDef).CurrentValues.SetValues(conItemDef);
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
