/*
 * Wraps one PalSistContext to list, check, save and remove User rows. Queries run without
 * tracking. Save and Delete reload the row by UserID within that same context and then dispose it,
 * so each of them must be the last call made on an instance.
 */
using Teltebex.PalSist.Business.Model;
using System;
using System.Linq;

namespace Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories
{
    /// <summary>
    /// Reads, saves and deletes users.
    /// </summary>
    public class SqlUserRepository
    {
        #region data members
        /// <summary>
        /// Shared by every method of the instance; Save and Delete dispose it when they finish.
        /// </summary>
        private PalSistContext dc;
        #endregion

        #region constructors

        public SqlUserRepository(PalSistContext palSistContext)
        {
            dc = palSistContext;
        }

        public SqlUserRepository()
        {
            dc = new PalSistContext();
        }

        #endregion

        #region methods

        /// <summary>
        /// The live users ordered by name, or all of them when showAllRecords is set.
        /// </summary>
        public IQueryable<User> GetUsers(bool showAllRecords)
        {
            // Returned unexecuted for the caller to enumerate; users who share a last name are
            // ordered by first name.
            return dc.Users.AsNoTracking().Where(u => showAllRecords || !u.IsDeleted)
                .OrderBy(u => u.LastName).ThenBy(u => u.FirstName);
        }

        /// <summary>
        /// True when another live user has the same email.
        /// </summary>
        public bool DuplicatesExist(User user)
        {
            // The user's own row is excluded by UserID, so re-saving an unchanged email is not
            // flagged as a duplicate; the email of a user with IsDeleted set can be used again.
            return dc.Users.AsNoTracking().Any(u => u.Email == user.Email && !u.IsDeleted && u.UserID != user.UserID);
        }

        /// <summary>
        /// Disposes dc after one save.
        /// </summary>
        public int Save(User user)
        {
            using (dc)
            {
                try
                {
                    // A UserID of 0 means an insert; any other value updates the stored row from
                    // the detached input.
                    if (user.UserID != 0)
                    {
                        User _user = dc.Users.Find(user.UserID);
                        dc.Entry(_user).CurrentValues.SetValues(user);
                    }
                    else
                    {
                        dc.Entry(user).State = System.Data.Entity.EntityState.Added;
                    }

                    dc.SaveChanges();
                    // After an insert, user.UserID holds the identity the database generated.
                    return user.UserID;
                }
                catch (Exception ex)
                {
                    throw new NotImplementedException(ex.Message, ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Removes the user's row. Disposes dc.
        /// </summary>
        public void Delete(User user)
        {
            using (dc)
            {
                try
                {
                    // Only the key of the argument is used. When no row has that key there is
                    // nothing to remove, and the method returns without raising an error.
                    User _user = dc.Users.Find(user.UserID);
                    if (_user != null)
                    {
                        // This removes the row itself, unlike the IsDeleted flag that the queries
                        // filter on.
                        dc.Users.Remove(_user);
                        dc.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    throw new NotImplementedException(ex.Message, ex.InnerException);
                }
            }
        }

        #endregion
    }
}
