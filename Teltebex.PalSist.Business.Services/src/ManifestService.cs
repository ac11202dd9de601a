namespace Teltebex.PalSist.Business.Services
{
    using System.Collections.Generic;
    using System.Linq;

    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;

    /// <summary>
    /// Manifests, and the trailer IDs and consignment numbers that accounts generate from their
    /// sequences ("T" and "C", see SqlAccountRepository).
    /// </summary>
    public class ManifestService : ServiceBase
    {
        public const string NumberFormat = "D6";

        public ManifestService(bool lazyLoading) : base(lazyLoading)
        {
        }

        /// <summary>
        /// The account's completed manifests whose receipt is not mailed yet.
        /// </summary>
        public IEnumerable<Manifest> GetCompletedManifests(Account account)
        {
            return new SqlManifestRepository(dc).GetCompletedManifests(account.AccountID).ToList();
        }

        /// <summary>
        /// The account's manifests whose trailer is not completed yet.
        /// </summary>
        public IEnumerable<Manifest> GetUnCompletedManifests(Account account)
        {
            return new SqlManifestRepository(dc).GetUnCompletedManifests(account.AccountID).ToList();
        }

        /// <summary>
        /// The trailer ID the next saved manifest of the account takes, e.g. "AB000007". Nothing
        /// is taken from the sequence until the manifest is saved.
        /// </summary>
        public string GetCurrentTrailerIDPlus(Account account)
        {
            int current = new SqlAccountRepository(dc).GetCurrentSequenceValue("T", account, account.TrailerIDPrefix);
            return account.TrailerIDPrefix + (current + 1).ToString(NumberFormat);
        }

        /// <summary>
        /// The number of the next consignment, counting those already on the unsaved manifest.
        /// </summary>
        public string GetCurrentNumberPlus(Account account, int alreadyOnManifest)
        {
            int current = new SqlAccountRepository(dc).GetCurrentSequenceValue("C", account, account.NumberPrefix);
            return account.NumberPrefix + (current + 1 + alreadyOnManifest).ToString(NumberFormat);
        }

        /// <summary>
        /// Saves the manifest and returns its ID. For an account that generates them, the trailer
        /// ID of a new manifest and the numbers of new consignments are taken from the sequences.
        /// </summary>
        public int Save(Manifest manifest)
        {
            Account account = manifest.Account;
            bool newManifest = manifest.ManifestID == 0;
            int newConsignments = manifest.Consignments.Count(c => c.ConsignmentID == 0);

            if (account != null)
            {
                var accounts = new SqlAccountRepository(dc);
                if (newManifest && account.AutoGenTrailerID)
                    accounts.NextSequenceValue("T", account, account.TrailerIDPrefix);
                if (account.AutoGenNumber)
                    for (int i = 0; i < newConsignments; i++)
                        accounts.NextSequenceValue("C", account, account.NumberPrefix);
            }

            return new SqlManifestRepository(dc).Save(manifest);
        }
    }
}
