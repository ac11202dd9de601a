using System.ComponentModel;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// Stored in Address.AddressType as a short. The UI parses the first word of a description,
    /// so Billing and Delivery are the same values under the names the screens show.
    /// </summary>
    public enum AddressType : short
    {
        Unknown = 0,
        [Description("Account Address")]
        AccountAddress = 1,
        Billing = 1,
        [Description("Collection Address")]
        CollectionAddress = 2,
        [Description("Delivery Address")]
        DeliveryAddress = 3,
        Delivery = 3,
        Customer = 4
    }

    /// <summary>
    /// Stored as a short in ServiceSurcharge.ServiceStatus; its name is stored in
    /// Consignment.Service.
    /// </summary>
    public enum ServiceStatus : short
    {
        NotProcessed = 0,
        NotAvailable = 1,
        TNT = 2
    }

    public enum Region : short
    {
        Domestic = 1
    }

    public enum ConsignmentType : short
    {
        Collect = 3
    }

    public enum WeekDays : short
    {
        [Description("Any Day")]
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
        Sunday = 7
    }

    public enum FTPFileProtocol : short
    {
        FTP = 0,
        SFTP = 1
    }

    public enum FTPEncryption : short
    {
        None = 0,
        Explicit = 1,
        Implicit = 2
    }

    /// <summary>
    /// Company.DeleteHistoryDays holds the number of days itself.
    /// </summary>
    public enum DeleteHistoryDays
    {
        [Description("Never")]
        None = 0,
        [Description("30 Days")]
        Days30 = 30,
        [Description("60 Days")]
        Days60 = 60,
        [Description("90 Days")]
        Days90 = 90
    }

    /// <summary>
    /// The built-in service surcharges whose ID decides the timed and dated delivery pages.
    /// </summary>
    public enum ServiceType
    {
        DaySpecific = 4,
        TimeSpecific = 5,
        TimeSpecificGuaranteed = 11,
        DaySpecificGuaranteed = 12
    }

    public enum Currency : short
    {
        GBP = 1,
        EUR = 2
    }

    /// <summary>
    /// One member for each Country row (IDs 1-34).
    /// </summary>
    public enum CountryName : short
    {
        Austria = 1, Belgium, Bulgaria, Cyprus, CzechRepublic, Denmark, Estonia, Finland, France,
        Germany, Greece, Hungary, Ireland, Italy, Latvia, Lithuania, Luxembourg, Malta, Netherlands,
        Poland, Portugal, Romania, Slovakia, Slovenia, Spain, Sweden, Switzerland, England, Scotland,
        Wales, NorthernIreland, IsleOfMan, ChannelIslands, UK
    }

    public enum ConItemDefType : short
    {
        Pallet = 1,
        Parcel = 2
    }
}
