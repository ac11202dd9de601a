/*
 * Holds the depot's settings as one entity record with change notification for data-bound editing.
 * Each setter stores and calls NotifyPropertyChanged only when the value really changes, and
 * NotifyPropertyChanged marks HasChanges and raises events only while a handler is attached. The
 * address fields mirror Address, and FullAddress is built the same way; NotifyPropertyChanged
 * consults Address.FullAddressParts, so both classes must keep those property names identical.
 * Unlike Address and Account, this class offers no IDataErrorInfo validation, and its MaxLength
 * attributes only shape the stored columns.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// The depot's own details: address, file locations, mail (SMTP) settings and look-up keys.
    /// Mapped to the singular "Company" table.
    /// </summary>
    [Table("Company")]
    public class Company : INotifyPropertyChanged
    {
        /// <summary>
        /// Where POD files are kept unless the company names another server directory.
        /// </summary>
        public const string DefaultServerDirectory = @"C:\PalSist\POD";

        /// <summary>
        /// A new company is in England (CountryID 28), as a new Address is.
        /// </summary>
        public Company()
        {
            // Only CountryID gets a value; unlike Address, the text fields start as null, which
            // FullAddress skips just as it skips empty ones. The field is set directly, so no
            // event fires.
            countryIDValue = (int)CountryName.England;
        }

        /// <summary>
        /// A plain auto-property: setting it raises no event and does not set HasChanges.
        /// </summary>
        public int CompanyID { get; set; }

        private string importFileLocateValue;
        /// <summary>
        /// ImportFileLocate, ExportFileLocate and DOCFileLocate are plain strings: the setters do
        /// not check that a path exists or is well formed, and all three are null until set.
        /// </summary>
        public string ImportFileLocate
        {
            get { return importFileLocateValue; }
            set
            {
                if (value != importFileLocateValue)
                {
                    importFileLocateValue = value;
                    NotifyPropertyChanged("ImportFileLocate");
                }
            }
        }

        private string exportFileLocateValue;
        public string ExportFileLocate
        {
            get { return exportFileLocateValue; }
            set
            {
                if (value != exportFileLocateValue)
                {
                    exportFileLocateValue = value;
                    NotifyPropertyChanged("ExportFileLocate");
                }
            }
        }

        private string dOCFileLocateValue;
        public string DOCFileLocate
        {
            get { return dOCFileLocateValue; }
            set
            {
                if (value != dOCFileLocateValue)
                {
                    dOCFileLocateValue = value;
                    NotifyPropertyChanged("DOCFileLocate");
                }
            }
        }

        /// <summary>
        /// The SMTP settings are independent values; changing one does not alter another, and no
        /// check here ties SMTPPort to the SMTPSsl choice.
        /// </summary>
        private string sMTPAddressValue;
        public string SMTPAddress
        {
            get { return sMTPAddressValue; }
            set
            {
                if (value != sMTPAddressValue)
                {
                    sMTPAddressValue = value;
                    NotifyPropertyChanged("SMTPAddress");
                }
            }
        }

        private string sMTPUsernameValue;
        public string SMTPUsername
        {
            get { return sMTPUsernameValue; }
            set
            {
                if (value != sMTPUsernameValue)
                {
                    sMTPUsernameValue = value;
                    NotifyPropertyChanged("SMTPUsername");
                }
            }
        }

        private string sMTPPasswordValue;
        public string SMTPPassword
        {
            get { return sMTPPasswordValue; }
            set
            {
                if (value != sMTPPasswordValue)
                {
                    sMTPPasswordValue = value;
                    NotifyPropertyChanged("SMTPPassword");
                }
            }
        }

        private int sMTPPortValue;
        /// <summary>
        /// Starts at 0, since the constructor gives no default, unlike Account's FTP port of 21;
        /// the setter takes any int.
        /// </summary>
        public int SMTPPort
        {
            get { return sMTPPortValue; }
            set
            {
                if (value != sMTPPortValue)
                {
                    sMTPPortValue = value;
                    NotifyPropertyChanged("SMTPPort");
                }
            }
        }

        private bool sMTPSslValue;
        /// <summary>
        /// A bool, so false until set; a record with no mail settings loaded has port 0 and no SSL.
        /// </summary>
        public bool SMTPSsl
        {
            get { return sMTPSslValue; }
            set
            {
                if (value != sMTPSslValue)
                {
                    sMTPSslValue = value;
                    NotifyPropertyChanged("SMTPSsl");
                }
            }
        }

        private string thirdPartyServiceCodeValue;
        /// <summary>
        /// ThirdPartyServiceCode, TrackTrace and EmailDisclaimer carry no MaxLength attribute,
        /// unlike Postcode, and are stored as given.
        /// </summary>
        public string ThirdPartyServiceCode
        {
            get { return thirdPartyServiceCodeValue; }
            set
            {
                if (value != thirdPartyServiceCodeValue)
                {
                    thirdPartyServiceCodeValue = value;
                    NotifyPropertyChanged("ThirdPartyServiceCode");
                }
            }
        }

        private string trackTraceValue;
        public string TrackTrace
        {
            get { return trackTraceValue; }
            set
            {
                if (value != trackTraceValue)
                {
                    trackTraceValue = value;
                    NotifyPropertyChanged("TrackTrace");
                }
            }
        }

        private string streetLevelKeyValue;
        /// <summary>
        /// A look-up key kept as a plain string; this class neither checks nor uses it, nor
        /// PremisesLevelKey below.
        /// </summary>
        public string StreetLevelKey
        {
            get { return streetLevelKeyValue; }
            set
            {
                if (value != streetLevelKeyValue)
                {
                    streetLevelKeyValue = value;
                    NotifyPropertyChanged("StreetLevelKey");
                }
            }
        }

        private string premisesLevelKeyValue;
        public string PremisesLevelKey
        {
            get { return premisesLevelKeyValue; }
            set
            {
                if (value != premisesLevelKeyValue)
                {
                    premisesLevelKeyValue = value;
                    NotifyPropertyChanged("PremisesLevelKey");
                }
            }
        }

        private string emailDisclaimerValue;
        public string EmailDisclaimer
        {
            get { return emailDisclaimerValue; }
            set
            {
                if (value != emailDisclaimerValue)
                {
                    emailDisclaimerValue = value;
                    NotifyPropertyChanged("EmailDisclaimer");
                }
            }
        }

        private string postcodeKeyValue;
        /// <summary>
        /// The ten-character limits on PostcodeKey and Postcode shape the columns only; nothing in
        /// this class checks Postcode, unlike Address's indexer.
        /// </summary>
        [MaxLength(10)]
        public string PostcodeKey
        {
            get { return postcodeKeyValue; }
            set
            {
                if (value != postcodeKeyValue)
                {
                    postcodeKeyValue = value;
                    NotifyPropertyChanged("PostcodeKey");
                }
            }
        }

        private string postcodeValue;
        [MaxLength(10)]
        public string Postcode
        {
            get { return postcodeValue; }
            set
            {
                if (value != postcodeValue)
                {
                    postcodeValue = value;
                    NotifyPropertyChanged("Postcode");
                }
            }
        }

        private string contactValue;
        /// <summary>
        /// Contact, Email, Telephone, Fax and Notes are outside FullAddress, so changing them
        /// raises only their own event.
        /// </summary>
        public string Contact
        {
            get { return contactValue; }
            set
            {
                if (value != contactValue)
                {
                    contactValue = value;
                    NotifyPropertyChanged("Contact");
                }
            }
        }

        private string companyNameValue;
        /// <summary>
        /// CompanyName, the five address lines, Town, County and Postcode appear in
        /// Address.FullAddressParts, so setting any of them also raises a FullAddress event.
        /// </summary>
        public string CompanyName
        {
            get { return companyNameValue; }
            set
            {
                if (value != companyNameValue)
                {
                    companyNameValue = value;
                    NotifyPropertyChanged("CompanyName");
                }
            }
        }

        private string emailValue;
        public string Email
        {
            get { return emailValue; }
            set
            {
                if (value != emailValue)
                {
                    emailValue = value;
                    NotifyPropertyChanged("Email");
                }
            }
        }

        private string telephoneValue;
        public string Telephone
        {
            get { return telephoneValue; }
            set
            {
                if (value != telephoneValue)
                {
                    telephoneValue = value;
                    NotifyPropertyChanged("Telephone");
                }
            }
        }

        private string faxValue;
        public string Fax
        {
            get { return faxValue; }
            set
            {
                if (value != faxValue)
                {
                    faxValue = value;
                    NotifyPropertyChanged("Fax");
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

        private string addressLine1Value;
        public string AddressLine1
        {
            get { return addressLine1Value; }
            set
            {
                if (value != addressLine1Value)
                {
                    addressLine1Value = value;
                    NotifyPropertyChanged("AddressLine1");
                }
            }
        }

        private string addressLine2Value;
        public string AddressLine2
        {
            get { return addressLine2Value; }
            set
            {
                if (value != addressLine2Value)
                {
                    addressLine2Value = value;
                    NotifyPropertyChanged("AddressLine2");
                }
            }
        }

        private string addressLine3Value;
        public string AddressLine3
        {
            get { return addressLine3Value; }
            set
            {
                if (value != addressLine3Value)
                {
                    addressLine3Value = value;
                    NotifyPropertyChanged("AddressLine3");
                }
            }
        }

        private string addressLine4Value;
        public string AddressLine4
        {
            get { return addressLine4Value; }
            set
            {
                if (value != addressLine4Value)
                {
                    addressLine4Value = value;
                    NotifyPropertyChanged("AddressLine4");
                }
            }
        }

        private string addressLine5Value;
        public string AddressLine5
        {
            get { return addressLine5Value; }
            set
            {
                if (value != addressLine5Value)
                {
                    addressLine5Value = value;
                    NotifyPropertyChanged("AddressLine5");
                }
            }
        }

        private string townValue;
        public string Town
        {
            get { return townValue; }
            set
            {
                if (value != townValue)
                {
                    townValue = value;
                    NotifyPropertyChanged("Town");
                }
            }
        }

        private string countyValue;
        public string County
        {
            get { return countyValue; }
            set
            {
                if (value != countyValue)
                {
                    countyValue = value;
                    NotifyPropertyChanged("County");
                }
            }
        }

        private string udprnValue;
        /// <summary>
        /// Udprn and Web are stored but left out of FullAddress and FullAddressParts.
        /// </summary>
        public string Udprn
        {
            get { return udprnValue; }
            set
            {
                if (value != udprnValue)
                {
                    udprnValue = value;
                    NotifyPropertyChanged("Udprn");
                }
            }
        }

        private string webValue;
        public string Web
        {
            get { return webValue; }
            set
            {
                if (value != webValue)
                {
                    webValue = value;
                    NotifyPropertyChanged("Web");
                }
            }
        }

        private int countryIDValue;
        /// <summary>
        /// Paired with the Country navigation by ForeignKey; it is not one of the FullAddress
        /// parts, so changing it raises only its own event.
        /// </summary>
        [ForeignKey("Country")]
        public int CountryID
        {
            get { return countryIDValue; }
            set
            {
                if (value != countryIDValue)
                {
                    countryIDValue = value;
                    NotifyPropertyChanged("CountryID");
                }
            }
        }

        private bool isDeletedValue;
        /// <summary>
        /// A flag only; nothing in this class acts on it.
        /// </summary>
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

        /// <summary>
        /// Same name as Account.TMSAPIKey but a separate value; nothing here links the depot's key
        /// to an account's.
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
        /// <summary>
        /// Kept apart from TMSAPIKey: assigning a new key leaves this flag as it was.
        /// </summary>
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

        private string serverDirectoryValue;
        /// <summary>
        /// The getter returns what was stored, null included, and does not fall back to
        /// DefaultServerDirectory.
        /// </summary>
        public string ServerDirectory
        {
            get { return serverDirectoryValue; }
            set
            {
                if (value != serverDirectoryValue)
                {
                    serverDirectoryValue = value;
                    NotifyPropertyChanged("ServerDirectory");
                }
            }
        }

        private int deleteHistoryDaysValue;
        /// <summary>
        /// Starts at 0 and accepts any int, negatives included; this class does not interpret it.
        /// </summary>
        public int DeleteHistoryDays
        {
            get { return deleteHistoryDaysValue; }
            set
            {
                if (value != deleteHistoryDaysValue)
                {
                    deleteHistoryDaysValue = value;
                    NotifyPropertyChanged("DeleteHistoryDays");
                }
            }
        }

        /// <summary>
        /// Virtual navigation for Entity Framework; it may be null while CountryID is set, as
        /// nothing here keeps the two in step.
        /// </summary>
        public virtual Country Country { get; set; }

        /// <summary>
        /// Set by NotifyPropertyChanged and never cleared here; an owner that saves the record must
        /// reset it to notice later edits.
        /// </summary>
        [NotMapped]
        public bool HasChanges { get; set; }

        /// <summary>
        /// The company name, address lines, town, county and postcode that are filled, one to a
        /// line, as in Address.
        /// </summary>
        [NotMapped]
        public string FullAddress
        {
            // Computed on each read from the current fields; NotMapped keeps it out of the table,
            // and its only change signal is the extra event raised in NotifyPropertyChanged.
            get
            {
                // Same parts and order as Address.FullAddress, so both classes print an address
                // the same way; changing either list goes with the other and with
                // FullAddressParts.
                string[] lines = { CompanyName, AddressLine1, AddressLine2, AddressLine3, AddressLine4,
                                   AddressLine5, Town, County, Postcode };
                // Null, empty and whitespace parts are dropped and the rest kept untrimmed: with
                // CompanyName "Depot", all lines null and Postcode "LS1 1AA", the result is
                // "Depot", a new line, then "LS1 1AA".
                return String.Join(Environment.NewLine, Array.FindAll(lines, l => !String.IsNullOrWhiteSpace(l)));
            }
        }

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
                // HasChanges turns true before the handlers run, so they see it already set.
                HasChanges = true;
                PropertyChanged(this, new PropertyChangedEventArgs(info));
                // The list is shared with Address, so a name added to Address.FullAddressParts
                // changes both classes; an address property only Company had would need its name
                // there too to refresh FullAddress.
                if (Array.IndexOf(Address.FullAddressParts, info) >= 0)
                    PropertyChanged(this, new PropertyChangedEventArgs("FullAddress"));
            }
        }
        #endregion
    }
}
