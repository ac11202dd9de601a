using Teltebex.PalSist.Business.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories
{
    /// <summary>
    /// Reads and saves manifests with their consignments, addresses and pallets.
    /// </summary>
    public class SqlManifestRepository
    {
        #region data members
        private PalSistContext dc;
        #endregion

        #region constructors

        public SqlManifestRepository(PalSistContext palSistContext)
        {
            dc = palSistContext;
        }

        public SqlManifestRepository()
        {
            dc = new PalSistContext();
        }

        #endregion

        #region methods

        /// <summary>
        /// The account's completed manifests whose receipt has not been mailed yet, with
        /// everything the receipt and the import read.
        /// </summary>
        public IQueryable<Manifest> GetCompletedManifests(int accountID)
        {
            return withConsignments().Where(m => m.AccountID == accountID && m.Completed && !m.EmailSent && !m.IsDeleted)
                                     .OrderBy(m => m.Receipt);
        }

        /// <summary>
        /// The account's manifests whose trailer has not yet been completed.
        /// </summary>
        public IQueryable<Manifest> GetUnCompletedManifests(int accountID)
        {
            return withConsignments().Where(m => m.AccountID == accountID && !m.Completed && !m.IsDeleted)
                                     .OrderBy(m => m.Receipt);
        }

        private IQueryable<Manifest> withConsignments()
        {
            return dc.Manifests.AsNoTracking()
                .Include("Account")
                .Include("Consignments.Pallets")
                .Include("Consignments.ServiceSurcharge")
                .Include("Consignments.Collection.Country")
                .Include("Consignments.Delivery.Country");
        }

        /// <summary>
        /// Saves the manifest and its consignments and pallets: rows with an ID are updated, the
        /// others inserted. The account, the service surcharges and the countries are only
        /// referenced by their keys, and saved addresses are not changed here. Disposes dc.
        /// </summary>
        public int Save(Manifest manifest)
        {
            using (dc)
            {
                var restore = new List<Action>();
                try
                {
                    // References to rows that are not saved here are taken off while the graph is
                    // added, and put back afterwards.
                    var account = manifest.Account;
                    manifest.Account = null;
                    restore.Add(() => manifest.Account = account);

                    var addresses = new Dictionary<int, Address>();
                    foreach (var consignment in manifest.Consignments)
                    {
                        var c = consignment;
                        var serviceSurcharge = c.ServiceSurcharge;
                        c.ServiceSurcharge = null;
                        restore.Add(() => c.ServiceSurcharge = serviceSurcharge);

                        var collection = c.Collection;
                        var delivery = c.Delivery;
                        c.Collection = sharedAddress(collection, addresses, restore);
                        c.Delivery = sharedAddress(delivery, addresses, restore);
                        restore.Add(() => { c.Collection = collection; c.Delivery = delivery; });
                    }

                    // A stored consignment is added holding the addresses it has in the database,
                    // so that its relationships start Unchanged and a move to another address is
                    // saved as a change.
                    int manifestID = manifest.ManifestID;
                    var stored = dc.Consignments.Where(c => c.ManifestID == manifestID)
                        .Select(c => new { c.ConsignmentID, Collection = (int?)c.Collection.AddressID, Delivery = (int?)c.Delivery.AddressID })
                        .ToDictionary(c => c.ConsignmentID);
                    var moves = new List<Action>();
                    foreach (var c in manifest.Consignments.Where(c => stored.ContainsKey(c.ConsignmentID)))
                    {
                        var collection = c.Collection;
                        var delivery = c.Delivery;
                        c.Collection = storedAddress(stored[c.ConsignmentID].Collection, addresses, restore);
                        c.Delivery = storedAddress(stored[c.ConsignmentID].Delivery, addresses, restore);
                        moves.Add(() => { c.Collection = collection; c.Delivery = delivery; });
                    }

                    dc.Manifests.Add(manifest);

                    if (manifest.ManifestID != 0)
                        dc.Entry(manifest).State = EntityState.Modified;
                    foreach (var c in manifest.Consignments)
                    {
                        if (c.ConsignmentID != 0)
                            dc.Entry(c).State = EntityState.Modified;
                        foreach (var p in c.Pallets.Where(p => p.PalletID != 0))
                            dc.Entry(p).State = EntityState.Modified;
                    }
                    foreach (var address in addresses.Values)
                        dc.Entry(address).State = EntityState.Unchanged;
                    var stateManager = ((IObjectContextAdapter)dc).ObjectContext.ObjectStateManager;
                    foreach (var c in manifest.Consignments.Where(c => stored.ContainsKey(c.ConsignmentID)))
                    {
                        if (c.Collection != null)
                            stateManager.ChangeRelationshipState(c, c.Collection, x => x.Collection, EntityState.Unchanged);
                        if (c.Delivery != null)
                            stateManager.ChangeRelationshipState(c, c.Delivery, x => x.Delivery, EntityState.Unchanged);
                    }
                    foreach (var move in moves)
                        move();

                    dc.SaveChanges();

                    return manifest.ManifestID;
                }
                catch (Exception ex)
                {
                    throw new NotImplementedException(ex.Message, ex.InnerException);
                }
                finally
                {
                    foreach (var action in restore)
                        action();
                }
            }
        }

        /// <summary>
        /// A saved address is attached once, so consignments that hold copies of the same row
        /// share one instance; its country is referenced by CountryID alone.
        /// </summary>
        private static Address sharedAddress(Address address, Dictionary<int, Address> addresses, List<Action> restore)
        {
            if (address == null)
                return null;

            if (address.Country != null)
            {
                var country = address.Country;
                address.Country = null;
                restore.Add(() => address.Country = country);
            }

            if (address.AddressID == 0)
                return address;

            Address shared;
            if (!addresses.TryGetValue(address.AddressID, out shared))
            {
                addresses.Add(address.AddressID, address);
                shared = address;
            }
            return shared;
        }

        /// <summary>
        /// The saved address with this ID, as one instance with the others; null for none.
        /// </summary>
        private static Address storedAddress(int? addressID, Dictionary<int, Address> addresses, List<Action> restore)
        {
            return addressID == null ? null : sharedAddress(new Address { AddressID = addressID.Value }, addresses, restore);
        }

        #endregion
    }
}
