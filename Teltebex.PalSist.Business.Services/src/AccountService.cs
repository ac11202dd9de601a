/*
 * Gives screens account data through a thin layer over SqlAccountRepository. Each method builds a
 * fresh repository on the dc context inherited from ServiceBase, so every query and save made
 * through one service instance shares one context. Lists are wrapped in ObservableCollection so
 * they can be bound directly.
 */
namespace Teltebex.PalSist.Business.Services
{
    using System.Collections.ObjectModel;
    using System.Data.Entity;
    using System.Linq;

    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Data.DataAccess;
    using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;

    /// <summary>
    /// Accounts with their addresses, and the trailer and consignment number sequences.
    /// </summary>
    public class AccountService : ServiceBase
    {
        /// <summary>
        /// lazyLoading goes to ServiceBase.
        /// </summary>
        public AccountService(bool lazyLoading) : base(lazyLoading)
        {
        }

        /// <summary>
        /// Reuses a context the caller already holds, so this service's saves join that caller's
        /// work.
        /// </summary>
        public AccountService(PalSistContext palSistContext) : base(palSistContext)
        {
        }

        /// <summary>
        /// The live accounts by name, each with its addresses.
        /// </summary>
        public ObservableCollection<Account> GetAccounts()
        {
            return new ObservableCollection<Account>(new SqlAccountRepository(dc).GetAccounts().Include(a => a.Addresses));
        }

        public ObservableCollection<Account> GetAccountsWithCompletedManifests()
        {
            // Sorted here by Name.
            return new ObservableCollection<Account>(new SqlAccountRepository(dc).GetAccountsWithCompletedManifests().OrderBy(a => a.Name));
        }

        public ObservableCollection<Account> GetAccountsWithUnCompletedManifests()
        {
            return new ObservableCollection<Account>(new SqlAccountRepository(dc).GetAccountsWithUnCompletedManifests().OrderBy(a => a.Name));
        }

        public Account GetAccount(int accountID)
        {
            // SingleOrDefault gives null when no account has the ID, and throws if more than one
            // does.
            return new SqlAccountRepository(dc).GetAccounts().Include(a => a.Addresses).SingleOrDefault(a => a.AccountID == accountID);
        }

        /// <summary>
        /// Returns the account's ID, which a new account gets from the database.
        /// </summary>
        public int Save(Account account)
        {
            new SqlAccountRepository(dc).Save(account);
            return account.AccountID;
        }

        public void AddTrailerIDSequenceIfNotExists(Account account)
        {
            // The repository decides whether a sequence is already present, so repeated calls add
            // at most one.
            new SqlAccountRepository(dc).AddTrailerIDSequenceIfNotExists(account);
        }

        public void AddNumberSequenceIfNotExists(Account account)
        {
            new SqlAccountRepository(dc).AddNumberSequenceIfNotExists(account);
        }
    }
}
