/*
 * Gives user screens the users through SqlUserRepository on the inherited dc context. Every call
 * builds a fresh repository on that one context, and lists are wrapped for binding.
 */
namespace Teltebex.PalSist.Business.Services
{
    using System.Collections.ObjectModel;

    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;

    public class UserService : ServiceBase
    {
        public UserService(bool lazyLoading) : base(lazyLoading)
        {
        }

        /// <summary>
        /// The live users, or all of them when showAllRecords is set.
        /// </summary>
        public ObservableCollection<User> GetUsers(bool showAllRecords)
        {
            return new ObservableCollection<User>(new SqlUserRepository(dc).GetUsers(showAllRecords));
        }

        public bool CheckForDuplicates(User user)
        {
            // The repository decides what makes two users duplicates.
            return new SqlUserRepository(dc).DuplicatesExist(user);
        }

        public void Delete(User user)
        {
            new SqlUserRepository(dc).Delete(user);
        }

        public int Save(User user)
        {
            // Returns whatever the repository's Save returns, rather than reading the ID off the
            // user.
            return new SqlUserRepository(dc).Save(user);
        }
    }
}
