namespace Teltebex.PalSist.Business.Services
{
    using System.Collections.ObjectModel;

    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;

    /// <summary>
    /// The service surcharges of the pallet distributor the settings choose.
    /// </summary>
    public class ServiceSurchargeService : ServiceBase
    {
        public ServiceSurchargeService(bool lazyLoading) : base(lazyLoading)
        {
        }

        /// <summary>
        /// The live surcharges, or all of them, deleted ones included, when showAllRecords is set.
        /// </summary>
        public ObservableCollection<ServiceSurcharge> GetServiceSurcharges(bool showAllRecords)
        {
            short palletDistributor = (short)Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor;
            return new ObservableCollection<ServiceSurcharge>(new SqlServiceSurchargeRepository(dc).GetServiceSurcharges(palletDistributor, showAllRecords));
        }

        /// <summary>
        /// A new surcharge is compared with those of the pallet distributor in use.
        /// </summary>
        public bool CheckForDuplicates(ServiceSurcharge serviceSurcharge)
        {
            if (serviceSurcharge.ServiceSurchargeID == 0)
                serviceSurcharge.PalletDistributor = (short)Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor;
            return new SqlServiceSurchargeRepository(dc).DuplicatesExist(serviceSurcharge);
        }

        /// <summary>
        /// A new surcharge belongs to the pallet distributor in use.
        /// </summary>
        public int Save(ServiceSurcharge serviceSurcharge)
        {
            if (serviceSurcharge.ServiceSurchargeID == 0)
                serviceSurcharge.PalletDistributor = (short)Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor;
            return new SqlServiceSurchargeRepository(dc).Save(serviceSurcharge);
        }
    }
}
