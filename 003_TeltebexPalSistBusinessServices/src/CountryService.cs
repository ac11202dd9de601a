namespace Teltebex.PalSist.Business.Services
{
    using System.Collections.Generic;
    using System.Linq;

    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Data.DataAccess;
    using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;

    public class CountryService
    {
        private PalSistContext dc;

        public CountryService(bool lazyLoading)
        {
            dc = new PalSistContext();
            dc.Configuration.LazyLoadingEnabled = lazyLoading;
        }

        public IEnumerable<Country> GetCountry()
        {
            return new SqlCountryRepository(dc).GetCountry().ToList();
        }
    }
}
