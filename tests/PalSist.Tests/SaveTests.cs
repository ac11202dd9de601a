/*
 * Runs Entity Framework's real save of accounts and manifests through the repositories, with an
 * interceptor that answers every command and records what was sent. The interceptor reports the
 * connection as open and skips transaction enlistment, so no server is contacted. Reads get fixed
 * rows, or a generated key of 99, and non-queries report one row affected unless they test an
 * address ID for NULL. Each test builds an object graph and lets Run drive the repository save
 * inside a transaction scope. It then asserts on the recorded SQL text and parameter values.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using System.Text.RegularExpressions;
using System.Transactions;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Data.DataAccess;
using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;
using Xunit;

namespace PalSist.Tests
{
    /// <summary>
    /// EF's own save pipeline run against an interceptor that answers in place of SQL Server.
    /// </summary>
    public class SaveTests
    {
        /// <summary>
        /// A database whose stored consignments 7 and 8 collect from address 5 and deliver to 6:
        /// an update that expects no address matches no row.
        /// </summary>
        private class FakeDatabase : IDbConnectionInterceptor, IDbCommandInterceptor
        {
            /// <summary>
            /// Holds every non-query with its parameters and every key-returning command's text, in
            /// the order EF sent them.
            /// </summary>
            public readonly List<string> Commands = new List<string>();

            /// <summary>
            /// Because the connection is reported as already open, EF never opens it.
            /// </summary>
            public void StateGetting(DbConnection c, DbConnectionInterceptionContext<ConnectionState> i) { i.Result = ConnectionState.Open; }
            /// <summary>
            /// Enlistment in the ambient transaction is suppressed because the connection is never
            /// opened.
            /// </summary>
            public void EnlistingTransaction(DbConnection c, EnlistTransactionInterceptionContext i) { i.SuppressExecution(); }
            public void NonQueryExecuting(DbCommand c, DbCommandInterceptionContext<int> i)
            {
                // Parameters are written as name=value joined by commas, which lets assertions
                // match a command by its tail.
                Commands.Add(c.CommandText + " | " + string.Join(",", c.Parameters.Cast<DbParameter>().Select(p => p.ParameterName + "=" + p.Value)));
                // An update whose WHERE checks for a NULL address ID affects no row; every other
                // non-query reports one.
                i.Result = c.CommandText.Contains("AddressID] IS NULL") ? 0 : 1;
            }
            public void ReaderExecuting(DbCommand c, DbCommandInterceptionContext<DbDataReader> i)
            {
                var table = new DataTable();
                if (c.CommandText.Contains("SYS.SEQUENCES"))
                {
                    table.Columns.Add("name");
                    table.Rows.Add("T99");
                }
                else if (c.CommandText.StartsWith("SELECT"))
                {
                    foreach (var column in new[] { "ConsignmentID", "CollectionAddressID", "DeliveryAddressID" })
                        table.Columns.Add(column, typeof(int));
                    table.Rows.Add(7, 5, 6);
                    table.Rows.Add(8, 5, 6);
                }
                else
                {
                    // What is left are commands that read back a generated key, so they are
                    // recorded for the assertions.
                    Commands.Add(c.CommandText);
                    // The key column is named after the first 'SELECT [name]' in the command, and
                    // every new row gets key 99.
                    table.Columns.Add(Regex.Match(c.CommandText, @"SELECT \[(\w+)\]").Groups[1].Value, typeof(int));
                    table.Rows.Add(99);
                }
                // EF reads the in-memory table through this reader as if it came from the server.
                i.Result = table.CreateDataReader();
            }

            /// <summary>
            /// The callbacks from here on do nothing, leaving EF's default behaviour in place.
            /// </summary>
            public void BeganTransaction(DbConnection c, BeginTransactionInterceptionContext i) { }
            public void BeginningTransaction(DbConnection c, BeginTransactionInterceptionContext i) { }
            public void Closed(DbConnection c, DbConnectionInterceptionContext i) { }
            public void Closing(DbConnection c, DbConnectionInterceptionContext i) { }
            public void ConnectionStringGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void ConnectionStringGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void ConnectionStringSetting(DbConnection c, DbConnectionPropertyInterceptionContext<string> i) { }
            public void ConnectionStringSet(DbConnection c, DbConnectionPropertyInterceptionContext<string> i) { }
            public void ConnectionTimeoutGetting(DbConnection c, DbConnectionInterceptionContext<int> i) { }
            public void ConnectionTimeoutGot(DbConnection c, DbConnectionInterceptionContext<int> i) { }
            public void DatabaseGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void DatabaseGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void DataSourceGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void DataSourceGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void Disposing(DbConnection c, DbConnectionInterceptionContext i) { }
            public void Disposed(DbConnection c, DbConnectionInterceptionContext i) { }
            public void EnlistedTransaction(DbConnection c, EnlistTransactionInterceptionContext i) { }
            public void Opening(DbConnection c, DbConnectionInterceptionContext i) { }
            public void Opened(DbConnection c, DbConnectionInterceptionContext i) { }
            public void ServerVersionGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void ServerVersionGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void StateGot(DbConnection c, DbConnectionInterceptionContext<ConnectionState> i) { }
            public void NonQueryExecuted(DbCommand c, DbCommandInterceptionContext<int> i) { }
            public void ReaderExecuted(DbCommand c, DbCommandInterceptionContext<DbDataReader> i) { }
            public void ScalarExecuting(DbCommand c, DbCommandInterceptionContext<object> i) { }
            public void ScalarExecuted(DbCommand c, DbCommandInterceptionContext<object> i) { }
        }

        private static List<string> Run(System.Func<int> save)
        {
            // Forces MigrationTests' static constructor to run first, so its one-time setup is
            // done whichever test class runs first.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MigrationTests).TypeHandle);
            var database = new FakeDatabase();
            // Interceptors are registered for the whole process, so removal sits in finally; one
            // left behind would answer commands in later tests.
            DbInterception.Add(database);
            try
            {
                // The scope is never completed, so it ends without committing when disposed; the
                // save itself still runs in full inside it.
                using (new TransactionScope())
                    save();
            }
            finally
            {
                DbInterception.Remove(database);
            }
            return database.Commands;
        }

        [Fact]
        public void NewAccountUpdatesAnAddressThatAlreadyExists()
        {
            var account = new Account { Code = "AV1", Name = "Avon" };
            // An address with an existing ID and pending changes must become an UPDATE, and its
            // attached Country must not be inserted as a new row.
            account.Addresses.Add(new Address { AddressID = 5, HasChanges = true, Country = new Country { CountryID = 28 } });

            // Each save gets a new context, so EF tracks only the graph passed in.
            var commands = Run(() => new SqlAccountRepository(new PalSistContext()).Save(account));
            Assert.Contains(commands, c => c.StartsWith("INSERT [dbo].[Accounts]"));
            Assert.Contains(commands, c => c.StartsWith("UPDATE [dbo].[Addresses]"));
            Assert.DoesNotContain(commands, c => c.StartsWith("INSERT [dbo].[Addresses]") || c.StartsWith("INSERT [dbo].[Country]"));
        }

        [Fact]
        public void StoredManifestSavesAndAMovedConsignmentKeepsItsNewAddress()
        {
            // Manifest 3 is already stored: C7 keeps addresses 5 and 6, while C8 gets a new
            // collection address with no ID.
            var manifest = new Manifest { ManifestID = 3, AccountID = 1, TrailerID = "T1", Completed = true };
            manifest.Consignments.Add(new Consignment { ConsignmentID = 7, ManifestID = 3, Number = "C7", ServiceSurchargeID = 1,
                                                        Collection = new Address { AddressID = 5, CountryID = 28 }, Delivery = new Address { AddressID = 6, CountryID = 28 } });
            manifest.Consignments.Add(new Consignment { ConsignmentID = 8, ManifestID = 3, Number = "C8", ServiceSurchargeID = 1,
                                                        Collection = new Address { CountryID = 28 }, Delivery = new Address { AddressID = 6, CountryID = 28 } });
            int saved = 0;
            var commands = Run(() => saved = new SqlManifestRepository(new PalSistContext()).Save(manifest));
            // The repository's Save returns 3 for this graph.
            Assert.Equal(3, saved);

            Assert.Contains(commands, c => c.StartsWith("UPDATE [dbo].[Manifests]"));
            // C8's new collection address is inserted, and its key comes back as 99.
            Assert.Contains(commands, c => c.StartsWith("INSERT [dbo].[Addresses]"));
            string moved = commands.Single(c => c.Contains("@0=C8"));
            // C8's update moves the collection to the new key only where the stored collection is
            // still 5, the value read for consignment 8; the parameter numbers follow the update's
            // column count.
            Assert.Contains("[CollectionAddressID] = @38\nWHERE (([ConsignmentID] = @39) AND ([CollectionAddressID] = @40))", moved);
            Assert.EndsWith("@38=99,@39=8,@40=5", moved);
            // C7's addresses are unchanged, so its update writes no address column.
            Assert.DoesNotContain("AddressID", commands.Single(c => c.Contains("@0=C7")));
        }
    }
}
