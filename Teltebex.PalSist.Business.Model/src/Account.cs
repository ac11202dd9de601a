/*
 * Holds one customer account as an entity with change notification and validation for data-bound
 * editing. Every property except AccountID, the navigation collections and the NotMapped members
 * follows one pattern: a private backing field, and a setter that stores the value and calls
 * NotifyPropertyChanged only when the new value differs. NotifyPropertyChanged raises
 * PropertyChanged and sets HasChanges, but only while a handler is attached, so values set before
 * binding leave the record unchanged. The IDataErrorInfo members check Code and Name through
 * requiredError, and Error runs every check at once by passing a null property name. MaxLength
 * attributes cap column widths, and NotMapped keeps computed and UI-only members out of the table.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// A customer account with its addresses, manifest prefixes and POD and FTP settings.
    /// </summary>
    public class Account : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Shared error text for an over-long Code or Name; it does not name the field, so when
        /// both are too long Error shows this same line twice.
        /// </summary>
        public const string Maximum20Characters = "20 characters max.";

        /// <summary>
        /// Runs before anyone can subscribe to PropertyChanged, so setting FTPPortNumber through
        /// its setter here leaves HasChanges false; a new account therefore starts with port 21 and
        /// an empty address list but still counts as unchanged.
        /// </summary>
        public Account()
        {
            // Addresses gets an empty collection so items can be added at once; Manifests is given
            // nothing here.
            Addresses = new ObservableCollection<Address>();
            FTPPortNumber = 21;
        }

        /// <summary>
        /// A plain auto-property: setting it raises no PropertyChanged and does not set HasChanges.
        /// </summary>
        public int AccountID { get; set; }

        private string codeValue;
        public string Code
        {
            get { return codeValue; }
            set
            {
                // Each setter compares before storing; strings compare by content, so assigning
                // equal text in a new string instance raises nothing, while null and the empty
                // string count as different values and do raise an event.
                if (value != codeValue)
                {
                    codeValue = value;
                    NotifyPropertyChanged("Code");
                }
            }
        }

        private string nameValue;
        public string Name
        {
            get { return nameValue; }
            set
            {
                if (value != nameValue)
                {
                    nameValue = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        private string trackTraceIDValue;
        public string TrackTraceID
        {
            get { return trackTraceIDValue; }
            set
            {
                if (value != trackTraceIDValue)
                {
                    trackTraceIDValue = value;
                    NotifyPropertyChanged("TrackTraceID");
                }
            }
        }

        private string passwordValue;
        public string Password
        {
            get { return passwordValue; }
            set
            {
                if (value != passwordValue)
                {
                    passwordValue = value;
                    NotifyPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// Decimal comparison ignores scale, so setting 1.50m when 1.5m is stored raises no event
        /// and keeps the stored 1.5m with its single decimal place.
        /// </summary>
        private decimal fuelSurchargeValue;
        public decimal FuelSurcharge
        {
            get { return fuelSurchargeValue; }
            set
            {
                if (value != fuelSurchargeValue)
                {
                    fuelSurchargeValue = value;
                    NotifyPropertyChanged("FuelSurcharge");
                }
            }
        }

        private decimal insuranceValue;
        public decimal Insurance
        {
            get { return insuranceValue; }
            set
            {
                if (value != insuranceValue)
                {
                    insuranceValue = value;
                    NotifyPropertyChanged("Insurance");
                }
            }
        }

        private bool useAsCollectionAddressValue;
        public bool UseAsCollectionAddress
        {
            get { return useAsCollectionAddressValue; }
            set
            {
                if (value != useAsCollectionAddressValue)
                {
                    useAsCollectionAddressValue = value;
                    NotifyPropertyChanged("UseAsCollectionAddress");
                }
            }
        }

        /// <summary>
        /// A flag only: setting it removes nothing, and the IDataErrorInfo checks still apply to an
        /// account marked deleted.
        /// </summary>
        private bool isDeletedValue;
        public bool IsDeleted
        {
            get { return isDeletedValue; }
            set
            {
                if (value != isDeletedValue)
                {
                    isDeletedValue = value;
                    NotifyPropertyChanged("IsDeleted");
                }
            }
        }

        private string trailerIDPrefixValue;
        /// <summary>
        /// MaxLength(4) shapes the stored column only; the indexer below does not check it, so a
        /// longer prefix is not reported as an error by this class.
        /// </summary>
        [MaxLength(4)]
        public string TrailerIDPrefix
        {
            get { return trailerIDPrefixValue; }
            set
            {
                if (value != trailerIDPrefixValue)
                {
                    trailerIDPrefixValue = value;
                    NotifyPropertyChanged("TrailerIDPrefix");
                }
            }
        }

        private string numberPrefixValue;
        /// <summary>
        /// NumberPrefix has the same four-character column limit, equally unchecked by the indexer.
        /// </summary>
        [MaxLength(4)]
        public string NumberPrefix
        {
            get { return numberPrefixValue; }
            set
            {
                if (value != numberPrefixValue)
                {
                    numberPrefixValue = value;
                    NotifyPropertyChanged("NumberPrefix");
                }
            }
        }

        private bool autoGenTrailerIDValue;
        public bool AutoGenTrailerID
        {
            get { return autoGenTrailerIDValue; }
            set
            {
                if (value != autoGenTrailerIDValue)
                {
                    autoGenTrailerIDValue = value;
                    NotifyPropertyChanged("AutoGenTrailerID");
                }
            }
        }

        private bool autoGenNumberValue;
        public bool AutoGenNumber
        {
            get { return autoGenNumberValue; }
            set
            {
                if (value != autoGenNumberValue)
                {
                    autoGenNumberValue = value;
                    NotifyPropertyChanged("AutoGenNumber");
                }
            }
        }

        /// <summary>
        /// Held as a bare int with no navigation property or ForeignKey attribute in this class; it
        /// starts at 0 until set.
        /// </summary>
        private int defaultServiceSurchargeIDValue;
        public int DefaultServiceSurchargeID
        {
            get { return defaultServiceSurchargeIDValue; }
            set
            {
                if (value != defaultServiceSurchargeIDValue)
                {
                    defaultServiceSurchargeIDValue = value;
                    NotifyPropertyChanged("DefaultServiceSurchargeID");
                }
            }
        }

        /// <summary>
        /// HubNumber, DepotNumber, SurchargeType and Currency are stored as short, so assigning an
        /// int needs an explicit cast and values outside -32768 to 32767 cannot be held.
        /// </summary>
        private short hubNumberValue;
        public short HubNumber
        {
            get { return hubNumberValue; }
            set
            {
                if (value != hubNumberValue)
                {
                    hubNumberValue = value;
                    NotifyPropertyChanged("HubNumber");
                }
            }
        }

        private short depotNumberValue;
        public short DepotNumber
        {
            get { return depotNumberValue; }
            set
            {
                if (value != depotNumberValue)
                {
                    depotNumberValue = value;
                    NotifyPropertyChanged("DepotNumber");
                }
            }
        }

        private short surchargeTypeValue;
        public short SurchargeType
        {
            get { return surchargeTypeValue; }
            set
            {
                if (value != surchargeTypeValue)
                {
                    surchargeTypeValue = value;
                    NotifyPropertyChanged("SurchargeType");
                }
            }
        }

        private short currencyValue;
        public short Currency
        {
            get { return currencyValue; }
            set
            {
                if (value != currencyValue)
                {
                    currencyValue = value;
                    NotifyPropertyChanged("Currency");
                }
            }
        }

        private bool bookedInWithEnableValue;
        public bool BookedInWithEnable
        {
            get { return bookedInWithEnableValue; }
            set
            {
                if (value != bookedInWithEnableValue)
                {
                    bookedInWithEnableValue = value;
                    NotifyPropertyChanged("BookedInWithEnable");
                }
            }
        }

        private bool pODDeliveryValue;
        public bool PODDelivery
        {
            get { return pODDeliveryValue; }
            set
            {
                if (value != pODDeliveryValue)
                {
                    pODDeliveryValue = value;
                    NotifyPropertyChanged("PODDelivery");
                }
            }
        }

        private bool pODTrackingEmailValue;
        public bool PODTrackingEmail
        {
            get { return pODTrackingEmailValue; }
            set
            {
                if (value != pODTrackingEmailValue)
                {
                    pODTrackingEmailValue = value;
                    NotifyPropertyChanged("PODTrackingEmail");
                }
            }
        }

        private bool trackingValue;
        public bool Tracking
        {
            get { return trackingValue; }
            set
            {
                if (value != trackingValue)
                {
                    trackingValue = value;
                    NotifyPropertyChanged("Tracking");
                }
            }
        }

        private string pODSistEmailValue;
        /// <summary>
        /// The 60-character limit on PODSistEmail is a column limit only; no format or length check
        /// runs here.
        /// </summary>
        [MaxLength(60)]
        public string PODSistEmail
        {
            get { return pODSistEmailValue; }
            set
            {
                if (value != pODSistEmailValue)
                {
                    pODSistEmailValue = value;
                    NotifyPropertyChanged("PODSistEmail");
                }
            }
        }

        private bool cCTrackingEmailValue;
        public bool CCTrackingEmail
        {
            get { return cCTrackingEmailValue; }
            set
            {
                if (value != cCTrackingEmailValue)
                {
                    cCTrackingEmailValue = value;
                    NotifyPropertyChanged("CCTrackingEmail");
                }
            }
        }

        private string pODFolderValue;
        public string PODFolder
        {
            get { return pODFolderValue; }
            set
            {
                if (value != pODFolderValue)
                {
                    pODFolderValue = value;
                    NotifyPropertyChanged("PODFolder");
                }
            }
        }

        private bool includeManifestFolderValue;
        public bool IncludeManifestFolder
        {
            get { return includeManifestFolderValue; }
            set
            {
                if (value != includeManifestFolderValue)
                {
                    includeManifestFolderValue = value;
                    NotifyPropertyChanged("IncludeManifestFolder");
                }
            }
        }

        private bool includePODNotFoundValue;
        public bool IncludePODNotFound
        {
            get { return includePODNotFoundValue; }
            set
            {
                if (value != includePODNotFoundValue)
                {
                    includePODNotFoundValue = value;
                    NotifyPropertyChanged("IncludePODNotFound");
                }
            }
        }

        private bool consignmentTrackingValue;
        public bool ConsignmentTracking
        {
            get { return consignmentTrackingValue; }
            set
            {
                if (value != consignmentTrackingValue)
                {
                    consignmentTrackingValue = value;
                    NotifyPropertyChanged("ConsignmentTracking");
                }
            }
        }

        private string notesValue;
        public string Notes
        {
            get { return notesValue; }
            set
            {
                if (value != notesValue)
                {
                    notesValue = value;
                    NotifyPropertyChanged("Notes");
                }
            }
        }

        /// <summary>
        /// TMSAPIKeyVerified below is independent of this key: assigning a new key does not clear
        /// the flag in this class.
        /// </summary>
        private string tMSAPIKeyValue;
        public string TMSAPIKey
        {
            get { return tMSAPIKeyValue; }
            set
            {
                if (value != tMSAPIKeyValue)
                {
                    tMSAPIKeyValue = value;
                    NotifyPropertyChanged("TMSAPIKey");
                }
            }
        }

        private bool tMSAPIKeyVerifiedValue;
        public bool TMSAPIKeyVerified
        {
            get { return tMSAPIKeyVerifiedValue; }
            set
            {
                if (value != tMSAPIKeyVerifiedValue)
                {
                    tMSAPIKeyVerifiedValue = value;
                    NotifyPropertyChanged("TMSAPIKeyVerified");
                }
            }
        }

        private bool fTPUploadValue;
        public bool FTPUpload
        {
            get { return fTPUploadValue; }
            set
            {
                if (value != fTPUploadValue)
                {
                    fTPUploadValue = value;
                    NotifyPropertyChanged("FTPUpload");
                }
            }
        }

        /// <summary>
        /// Stored as a short, not as the FTPFileProtocol enum that FTPFileProtocols lists, so a
        /// binding between them converts between enum and number; any short is accepted, including
        /// ones with no enum member.
        /// </summary>
        private short fTPFileProtocolValue;
        public short FTPFileProtocol
        {
            get { return fTPFileProtocolValue; }
            set
            {
                if (value != fTPFileProtocolValue)
                {
                    fTPFileProtocolValue = value;
                    NotifyPropertyChanged("FTPFileProtocol");
                }
            }
        }

        private short fTPEncryptionValue;
        public short FTPEncryption
        {
            get { return fTPEncryptionValue; }
            set
            {
                if (value != fTPEncryptionValue)
                {
                    fTPEncryptionValue = value;
                    NotifyPropertyChanged("FTPEncryption");
                }
            }
        }

        /// <summary>
        /// Starts at 21 from the constructor; the setter does no range check, so 0 or a negative
        /// port is stored as given.
        /// </summary>
        private int fTPPortNumberValue;
        public int FTPPortNumber
        {
            get { return fTPPortNumberValue; }
            set
            {
                if (value != fTPPortNumberValue)
                {
                    fTPPortNumberValue = value;
                    NotifyPropertyChanged("FTPPortNumber");
                }
            }
        }

        private string fTPHostNameValue;
        public string FTPHostName
        {
            get { return fTPHostNameValue; }
            set
            {
                if (value != fTPHostNameValue)
                {
                    fTPHostNameValue = value;
                    NotifyPropertyChanged("FTPHostName");
                }
            }
        }

        private string fTPUserNameValue;
        public string FTPUserName
        {
            get { return fTPUserNameValue; }
            set
            {
                if (value != fTPUserNameValue)
                {
                    fTPUserNameValue = value;
                    NotifyPropertyChanged("FTPUserName");
                }
            }
        }

        private string fTPPasswordValue;
        public string FTPPassword
        {
            get { return fTPPasswordValue; }
            set
            {
                if (value != fTPPasswordValue)
                {
                    fTPPasswordValue = value;
                    NotifyPropertyChanged("FTPPassword");
                }
            }
        }

        /// <summary>
        /// Changing FTPHostName, FTPUserName, FTPPassword or FTPPortNumber does not reset
        /// FTPVerified in this class; it keeps whatever was last assigned.
        /// </summary>
        private bool fTPVerifiedValue;
        public bool FTPVerified
        {
            get { return fTPVerifiedValue; }
            set
            {
                if (value != fTPVerifiedValue)
                {
                    fTPVerifiedValue = value;
                    NotifyPropertyChanged("FTPVerified");
                }
            }
        }

        /// <summary>
        /// Virtual, as Entity Framework navigation properties are, so a lazy-loading proxy can
        /// supply it. Adding or removing addresses raises the collection's own events but not this
        /// account's PropertyChanged, so it does not set HasChanges; replacing the whole collection
        /// through the setter raises nothing either.
        /// </summary>
        public virtual ObservableCollection<Address> Addresses { get; set; }

        /// <summary>
        /// The account's manifests; Manifest's check for an existing trailer ID reads them.
        /// </summary>
        public virtual ICollection<Manifest> Manifests { get; set; }

        /// <summary>
        /// Set true by NotifyPropertyChanged; nothing in this class clears it, so whoever owns the
        /// record must reset it to track later edits afresh.
        /// </summary>
        [NotMapped]
        public bool HasChanges { get; set; }

        /// <summary>
        /// The choices FTPEdit lists for FTPFileProtocol and FTPEncryption.
        /// </summary>
        [NotMapped]
        public Array FTPFileProtocols { get { return Enum.GetValues(typeof(FTPFileProtocol)); } }

        /// <summary>
        /// Like FTPFileProtocols, builds a new array of the enum's values on every read; NotMapped
        /// keeps both out of the table.
        /// </summary>
        [NotMapped]
        public Array FTPEncryptions { get { return Enum.GetValues(typeof(FTPEncryption)); } }

        #region IDataErrorInfo
        /// <summary>
        /// Passing null makes the indexer run every check, giving all messages for the record
        /// joined by new lines, or an empty string when it is valid.
        /// </summary>
        public string Error { get { return this[null]; } }

        /// <summary>
        /// Code and Name are required and take at most 20 characters.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                // Messages are appended one per check, each ending in Environment.NewLine; a name
                // other than Code, Name or empty matches no check and yields an empty string.
                string result = String.Empty;
                // Null becomes empty so that Error's null call and a request for an empty name
                // both mean all properties.
                propertyName = propertyName ?? String.Empty;

                if (propertyName == String.Empty || propertyName == "Code")
                    result += requiredError("Code", Code);
                if (propertyName == String.Empty || propertyName == "Name")
                    result += requiredError("Name", Name);

                // Only the trailing line break is cut off, leaving the breaks between messages:
                // with Code blank and Name 25 characters long the result is "Code required.", a
                // new line, then "20 characters max.".
                return result.TrimEnd(new char[] { '\r', '\n' });
            }
        }

        /// <summary>
        /// Returns one message with a trailing new line, or an empty string. Whitespace-only text
        /// counts as missing. Length is measured on the untrimmed value, so 20 characters pass and
        /// 21 fail, spaces included.
        /// </summary>
        private static string requiredError(string label, string value)
        {
            if (String.IsNullOrWhiteSpace(value))
                return label + " required." + Environment.NewLine;
            if (value.Length > 20)
                return Maximum20Characters + Environment.NewLine;
            return String.Empty;
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// As in Pallet, a change marks the record changed only while someone is subscribed, so
        /// loading it does not.
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                // HasChanges is set before the handlers run, so a handler that reads it already
                // sees true.
                HasChanges = true;
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
