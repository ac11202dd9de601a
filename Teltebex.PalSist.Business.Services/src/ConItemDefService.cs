/*
 * Gives screens the consignment item definitions through SqlConItemDefRepository on the inherited
 * dc context. The pallet and parcel lists differ only in the ConItemDefType passed, and both are
 * wrapped for binding.
 */
namespace Teltebex.PalSist.Business.Services
{
    using System.Collections.ObjectModel;

    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;

    /// <summary>
    /// Pallet and parcel definitions. The lists hold deleted ones too; the screens filter them.
    /// </summary>
    public class ConItemDefService : ServiceBase
    {
        /// <summary>
        /// The parameterless form turns lazy loading on.
        /// </summary>
        public ConItemDefService() : this(true)
        {
        }

        public ConItemDefService(bool lazyLoading) : base(lazyLoading)
        {
        }

        public ObservableCollection<ConItemDef> GetPalletDefs()
        {
            return new ObservableCollection<ConItemDef>(new SqlConItemDefRepository(dc).GetConItemDefs(ConItemDefType.Pallet, true));
        }

        public ObservableCollection<ConItemDef> GetParcelDefs()
        {
            return new ObservableCollection<ConItemDef>(new SqlConItemDefRepository(dc).GetConItemDefs(ConItemDefType.Parcel, true));
        }

        public bool CheckForDuplicates(ConItemDef conItemDef)
        {
            // The repository decides what counts as a duplicate.
            return new SqlConItemDefRepository(dc).DuplicatesExist(conItemDef);
        }

        public int Save(ConItemDef conItemDef)
        {
            new SqlConItemDefRepository(dc).Save(conItemDef);
            // Reads the ID back from the object after the repository has saved it.
            return conItemDef.ConItemDefID;
        }
    }
}
