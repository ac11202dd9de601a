/*
 * Reads the company record and saves it through an Entity Framework context, and runs a full SQL
 * Server backup of the PalSist database to a file. GetCompany returns a deferred, untracked query;
 * if building it throws, it rethrows with the nested messages and the server name. Save inserts or
 * updates the company and then disposes the context, so later calls cannot use this repository.
 */
using System;
using System.Linq;
using Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories
{
    public class SqlCompanyRepository
    {
        #region data members

        private PalSistContext dc;



        #endregion

        #region constructors

        public SqlCompanyRepository(PalSistContext palSistContext)
        {
            dc = palSistContext;
        }

        public SqlCompanyRepository()
        {
            dc = new PalSistContext();
        }

        #endregion

        #region methods

        public IQueryable<Company> GetCompany()
        {
            IQueryable<Company> company = null;

            try
            {
                // Select(c => c) is an identity projection, so the result is every company row,
                // untracked.
                company = dc.Company.AsNoTracking().Select(c => c);
            }
            catch (Exception ex)
            {
                // Collects messages from up to three levels (the exception, its inner exception
                // and that one's inner exception), each followed by line breaks.
                string error = ex.Message + Environment.NewLine + Environment.NewLine;
                if (ex.InnerException != null)
                {
                    error += ex.InnerException.Message + Environment.NewLine + Environment.NewLine;

                    if (ex.InnerException.InnerException != null)
                    {
                        error += ex.InnerException.InnerException.Message + Environment.NewLine;
                    }
                }

                // Adds the resolved server, without the connection string's credentials, to the
                // error text to help diagnose connection failures.
                CustomConnectionFactory cnFactory = new CustomConnectionFactory();
                string dataSource = cnFactory.CreateConnection("Teltebex.PalSist.Data.DataAccess.PalSistContext").DataSource;
                error += Environment.NewLine + "Server: " + dataSource + Environment.NewLine;

                throw new NotImplementedException(error);

            }

            return company; 


        }

        public int Save(Company company)
        {
            using (dc)
            {
                try
                {
                    if (company.CompanyID != 0)
                    {
                        Company _company = dc.Company.Find(company.CompanyID);
                        dc.Entry(_company).CurrentValues.SetValues(company);
                    }
                    else
                    {
                        // The new company is marked Added, and the country it points to is then
                        // set Unchanged so no new country row is inserted.
                        dc.Entry(company).State = System.Data.Entity.EntityState.Added;
                        
                        if (company.Country != null)
                        {
                            dc.Entry(company.Country).State = System.Data.Entity.EntityState.Unchanged;
                        }
                    }

                    return dc.SaveChanges(); 
                    
                }
                catch (Exception ex)
                {

                    throw new NotImplementedException(ex.Message, ex.InnerException);
                }
            }

        }

        public bool Backup(string filename)
        {
            bool result = false;

            try
            {
                string sql = string.Empty;

                sql = "BACKUP DATABASE [PalSist] TO  DISK = @p0" +
                              " WITH FORMAT, INIT,  NAME = N'PalSist-Full Database Backup', SKIP, NOREWIND, NOUNLOAD,  STATS = 10";
                // The path goes in as parameter @p0, and a null path becomes empty.
                // DoNotEnsureTransaction is needed because SQL Server does not allow BACKUP inside
                // a user transaction, which ExecuteSqlCommand opens by default.
                dc.Database.ExecuteSqlCommand(
                    System.Data.Entity.TransactionalBehavior.DoNotEnsureTransaction, sql, filename ?? string.Empty);

                // Reached only if the backup command returned without throwing.
                result = true;
            }
            catch (Exception ex)
            {
                throw new NotImplementedException(ex.Message, ex.InnerException);
            }

            return result;
        }

        #endregion
    }
}
