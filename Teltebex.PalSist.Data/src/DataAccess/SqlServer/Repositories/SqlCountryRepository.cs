/*
 * Supplies the country list from an Entity Framework context, as an untracked query sorted by
 * Description that runs only when enumerated.
 */
using System.Data;
using System.Data.Entity;
using System.Linq;
using Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories
{
    public class SqlCountryRepository
    {
        #region data members

        /// <summary>
        /// Either given by the caller or created by the parameterless constructor.
        /// </summary>
        PalSistContext dc;



        #endregion

        #region constructors

        public SqlCountryRepository(PalSistContext palSistContext)
        {
            dc = palSistContext;
        }

        public SqlCountryRepository()
        {
            dc = new PalSistContext();
        }

        #endregion

        #region methods
        public IQueryable<Country> GetCountry()
        {
            return dc.Country.AsNoTracking().OrderBy(c => c.Description);
        }
        #endregion
    }
}
