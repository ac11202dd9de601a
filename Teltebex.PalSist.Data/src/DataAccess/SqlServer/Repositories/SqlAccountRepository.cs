/*
 * Reads and writes accounts through an Entity Framework context and keeps two SQL Server sequences
 * for each account. One is named "T" plus AccountID plus TrailerIDPrefix, and the other "C" plus
 * AccountID plus NumberPrefix. The query methods return deferred, untracked queries that skip
 * soft-deleted rows. Save(Account) inserts or updates an account with its changed addresses, then
 * creates the account's sequences if they are missing, and the sequence methods read or draw
 * values from them. Update only stages changes on the shared context and Save() commits them; both
 * Save methods dispose the context.
 */
using Teltebex.PalSist.Business.Model;
using System;
using System.Linq;

namespace Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories
{
    public class SqlAccountRepository
    {
        #region data members

        /// <summary>
        /// Shared by every method. The parameterless constructor creates its own context; the other
        /// constructor takes the caller's context, which the Save methods still dispose.
        /// </summary>
        private PalSistContext dc;

        #endregion

        #region constructors

        public SqlAccountRepository(PalSistContext palSistContext)
        {
            dc = palSistContext;
        }

        public SqlAccountRepository()
        {
            dc = new PalSistContext();
        }

        #endregion

        #region methods

        /// <summary>
        /// An untracked, deferred query of accounts that are not soft-deleted, sorted by Name; it
        /// runs only when enumerated.
        /// </summary>
        public IQueryable<Account> GetAccounts()
        {
            return dc.Accounts.AsNoTracking().Where(a => !a.IsDeleted).OrderBy(a => a.Name);
        }

        public IQueryable<Account> GetAccounts(bool lazyLoading)
        {
            var previousLazyLoading = dc.Configuration.LazyLoadingEnabled;
            
            dc.Configuration.LazyLoadingEnabled = lazyLoading;

            var query = dc.Accounts.AsNoTracking().Where(a => !a.IsDeleted).OrderBy(a => a.Name);

            // The query is only built here, not run, so lazy loading during enumeration follows
            // the restored setting and not lazyLoading.
            dc.Configuration.LazyLoadingEnabled = previousLazyLoading;

            return query;
        }

        public IQueryable<Account> GetAccountsWithUnCompletedManifests()
        {
            // This is an inner join, so an account with no manifests never appears. An account
            // with three open manifests yields three joined rows, which Distinct collapses to one.
            return dc.Accounts.AsNoTracking().Join(dc.Manifests,
                                                    a => a.AccountID,
                                                    m => m.AccountID,
                                                    (a, m) => new { a, m }).Where(mf => mf.m.Completed == false && mf.m.IsDeleted == false && mf.a.IsDeleted == false)
                                                     .Select(mf => mf.a)
                                                     .Distinct();

        }

        public IQueryable<Account> GetAccountsWithCompletedManifests()
        {
            // Keeps accounts that have at least one live manifest that is completed but whose
            // email has not been sent; Distinct removes the repeats that the join produces.
            return dc.Accounts.AsNoTracking().Join(dc.Manifests,
                                                    a => a.AccountID,
                                                    m => m.AccountID,
                                                    (a, m) => new { a, m }).Where(mf => mf.m.Completed == true && mf.m.EmailSent == false && mf.m.IsDeleted == false && mf.a.IsDeleted == false)
                                                     .Select(mf => mf.a)
                                                     .Distinct();
            
        }

        public void AddTrailerIDSequenceIfNotExists(Account account)
        {
            var query = "SELECT name FROM SYS.SEQUENCES WHERE name = @p0";
            // The lookup passes the sequence name as a parameter, e.g. account 12 with prefix "AB"
            // looks for T12AB.
            var exists = dc.Database.SqlQuery<string>(query, "T" + account.AccountID.ToString() + account.TrailerIDPrefix).Any();
            if (exists == false)
            {
                // The name is concatenated into the DDL because identifiers cannot be passed as
                // parameters. EscapeSequenceName doubles any ] so the prefix stays inside the
                // brackets.
                var sql = "CREATE SEQUENCE [dbo].[T" + account.AccountID.ToString() + EscapeSequenceName(account.TrailerIDPrefix) + "] AS INT START WITH 0 INCREMENT BY 1 NO CACHE";
                dc.Database.ExecuteSqlCommand(sql);

                var nextValueQuery = "SELECT NEXT VALUE FOR [dbo].[T" + account.AccountID.ToString() + EscapeSequenceName(account.TrailerIDPrefix) + "]";
                // Draws the start value 0 at once, so the first NextSequenceValue call on the new
                // sequence returns 1.
                dc.Database.SqlQuery<int>(nextValueQuery).FirstOrDefault();
            }
            
        }

        public void AddNumberSequenceIfNotExists(Account account)
        {
            var query = "SELECT name FROM SYS.SEQUENCES WHERE name = @p0";
            // Same steps as the trailer sequence, for the "C" sequence built from NumberPrefix.
            var exists = dc.Database.SqlQuery<string>(query, "C" + account.AccountID.ToString() + account.NumberPrefix).Any();
            if (exists == false)
            {
                var sql = "CREATE SEQUENCE [dbo].[C" + account.AccountID.ToString() + EscapeSequenceName(account.NumberPrefix) + "] AS INT START WITH 0 INCREMENT BY 1 NO CACHE";
                dc.Database.ExecuteSqlCommand(sql);

                var nextValueQuery = "SELECT NEXT VALUE FOR [dbo].[C" + account.AccountID.ToString() + EscapeSequenceName(account.NumberPrefix) + "]";
                dc.Database.SqlQuery<int>(nextValueQuery).FirstOrDefault();
            }
        }

        /// <summary>
        /// The last value taken from the account's trailer ("T") or consignment number ("C")
        /// sequence.
        /// </summary>
        public int GetCurrentSequenceValue(string sequenceType, Account account, string prefix)
        {
            var query = "SELECT CAST(current_value AS INT) FROM SYS.SEQUENCES WHERE name = @p0";
            // FirstOrDefault gives 0 when no sequence has the name, e.g. sequenceType "C",
            // AccountID 7 and prefix "X" look for C7X.
            return dc.Database.SqlQuery<int>(query, sequenceType + account.AccountID.ToString() + prefix).FirstOrDefault();
        }

        /// <summary>
        /// Takes the next value of the account's trailer ("T") or consignment number ("C")
        /// sequence.
        /// </summary>
        public int NextSequenceValue(string sequenceType, Account account, string prefix)
        {
            var query = "SELECT NEXT VALUE FOR [dbo].[" + sequenceType + account.AccountID.ToString() + EscapeSequenceName(prefix) + "]";
            // Each call consumes a value even if the caller discards it, and SQL Server does not
            // roll sequence values back, so gaps can appear.
            return dc.Database.SqlQuery<int>(query).FirstOrDefault();
        }

        private static string EscapeSequenceName(string namePart)
        {
            // Null becomes an empty part; "A]B" becomes "A]]B".
            return namePart == null ? string.Empty : namePart.Replace("]", "]]");
        }


        #region save methods
        public int Save(Account account)
        {
            // Disposing dc here ends this repository's use of it, including a context that was
            // passed to the constructor.
            using(dc)
            {
                try
                {
                    if (account.AccountID != 0)
                    {
                        //update the account to reflect changes
                        Account _account = dc.Accounts.Find(account.AccountID);
                        // SetValues copies the incoming scalar values onto the tracked row found
                        // by key. Navigation collections such as Addresses are not copied, so the
                        // loop below writes them.
                        dc.Entry(_account).CurrentValues.SetValues(account);
                       
                        //Address Stuff
                        foreach (var address in account.Addresses.Where(f => f.HasChanges))
                        {
                            // Only addresses with HasChanges reach here, and PostcodeKey is set
                            // equal to Postcode on every write.
                            address.PostcodeKey = address.Postcode;
                            //new or existing
                            //existing
                            if (address.AddressID != 0)
                            {
                                Address _address = dc.Addresses.Find(address.AddressID);
                                dc.Entry(_address).CurrentValues.SetValues(address);
                            }
                            else
                            {
                                //new
                                dc.Entry(address).State = System.Data.Entity.EntityState.Added;

                                if (address.Country != null)
                                {
                                    // Marks the referenced country as already stored, so adding
                                    // the address does not also insert a copy of it.
                                    dc.Entry(address.Country).State = System.Data.Entity.EntityState.Unchanged;
                                }

                            }
                        }

                    }
                    else
                    {
                        // Marking the graph Added also marks the addresses it reaches, so the loop
                        // below resets the ones that already exist to an update.
                        dc.Entry(account).State = System.Data.Entity.EntityState.Added;

                        //Address Stuff
                        foreach (var address in account.Addresses.Where(f => f.HasChanges))
                        {
                            address.PostcodeKey = address.Postcode;
                            //new or existing
                            //existing
                            if (address.AddressID != 0)
                            {
                                // An address that already has an ID and is reached from a new
                                // account is updated, not inserted again.
                                dc.Entry(address).State = System.Data.Entity.EntityState.Modified;
                            }
                            else
                            {
                                //new
                                dc.Entry(address).State = System.Data.Entity.EntityState.Added;
                            }

                            if (address.Country != null)
                            {
                                dc.Entry(address.Country).State = System.Data.Entity.EntityState.Unchanged;
                            }
                        }


                    }

                    // SaveChanges returns the number of rows written, and Save returns that
                    // number.
                    var rows = dc.SaveChanges();

                    // Runs after SaveChanges so the sequence names use the AccountID the account
                    // was saved under.
                    AddTrailerIDSequenceIfNotExists(account);
                    AddNumberSequenceIfNotExists(account);

                    return rows; 
                    
                }
                catch (Exception ex )
                {
                    // Rethrown as NotImplementedException, carrying the original message and inner
                    // exception.
                    throw new NotImplementedException(ex.Message, ex.InnerException);   
                }
            }

        }

        public void Update(Account account)
        {
            try
            {
                // Stages the copied values on the tracked row only; nothing reaches the database
                // until Save() runs on this same context.
                Account _account = dc.Accounts.Find(account.AccountID);
                dc.Entry(_account).CurrentValues.SetValues(account);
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

        #endregion

    }
}
