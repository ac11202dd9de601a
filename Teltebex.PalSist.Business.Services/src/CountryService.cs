/*
 * Lists the countries through SqlCountryRepository on the inherited context; ToList runs the query
 * at once, so callers get a finished list rather than a live query.
 */
namespace Teltebex.PalSist.Business.Services
{
    using System.Collections.Generic;
    using System.Linq;

    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;

    public class CountryService : ServiceBase
    {
        public CountryService(bool lazyLoading) : base(lazyLoading)
        {
        }

        public IEnumerable<Country> GetCountry()
        {
            return new SqlCountryRepository(dc).GetCountry().ToList();
        }
    }
}
