namespace Teltebex.PalSist.Business.Services
{
    using System.Linq;

    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;

    /// <summary>
    /// The company's own details.
    /// </summary>
    public class CompanyService : ServiceBase
    {
        public CompanyService(bool lazyLoading) : base(lazyLoading)
        {
        }

        /// <summary>
        /// The one company row, or a new company when none is saved yet.
        /// </summary>
        public Company GetCompany()
        {
            return new SqlCompanyRepository(dc).GetCompany().FirstOrDefault() ?? new Company();
        }

        /// <summary>
        /// Returns the company's ID.
        /// </summary>
        public int Save(Company company)
        {
            new SqlCompanyRepository(dc).Save(company);
            return company.CompanyID;
        }
    }
}
