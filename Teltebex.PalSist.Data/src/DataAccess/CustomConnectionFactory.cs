/*
 * Builds the SQL Server connections Entity Framework uses. The database name comes from the
 * context name, and the static ServerName chooses between a LocalDB instance with an attached file
 * under Windows authentication and a named instance using SQL authentication.
 */
namespace Teltebex.PalSist.Data.DataAccess
{
    using System;
    using System.Data.Common;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Principal;

    public class CustomConnectionFactory : IDbConnectionFactory
    {
        /// <summary>
        /// Public, static and writable, so any caller can change it before connections are made;
        /// only the exact text "(LocalDb)" selects the LocalDB branch, and any other value is
        /// joined with the instance name.
        /// </summary>
        public static string ServerName = @".\";
        private const string instanceName = "SQLPalSist";

        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            // Takes the text after the last dot and removes every "Context" in it, not just a
            // trailing one: "Data.PalSistContext" becomes "PalSist".
            var databaseName = nameOrConnectionString.Split('.').Last().Replace("Context", string.Empty);

            if (ServerName == "(LocalDb)")
            {
                const string LocalDbDatabaseFile = @"SQLPalSist.mdf";
                // The attached file path is fixed, so every context name maps onto the same file.
                string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"PalSist\Data"), LocalDbDatabaseFile);

                var sqlConnectionString = new SqlConnectionStringBuilder
                    {
                        DataSource = Path.Combine(ServerName, @"v11.0"),
                        InitialCatalog = databaseName,
                        IntegratedSecurity = true,
                        MultipleActiveResultSets = true,
                        AttachDBFilename = path
                    };

                return new SqlConnection(sqlConnectionString.ToString());
            }
            
            // Uses a SQL login rather than Windows authentication; multiple active result sets are
            // on in both branches.
            var sqlConnectionStringNonlocalDB = new SqlConnectionStringBuilder
            {
                DataSource = Path.Combine(ServerName, instanceName),
                InitialCatalog = databaseName,
                IntegratedSecurity = false,
                UserID = "PalSistUser",
                Password = "<db-password>",

                MultipleActiveResultSets = true
            };

            return new SqlConnection(sqlConnectionStringNonlocalDB.ToString());
        }
    }
}
