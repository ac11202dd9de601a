/*
 * Holds one address of an account as an entity with change notification and postcode validation
 * for data-bound forms. Its setters follow the same pattern as Account's: store and notify only on
 * a real change, with HasChanges marked only while a handler is attached. FullAddress joins the
 * filled address parts into lines, and since it has no setter, NotifyPropertyChanged raises a
 * second event for it whenever one of the names in FullAddressParts changes. Company reuses that
 * list for its own FullAddress. Validation goes through the indexer, which hands CountryID and
 * Postcode to PostcodeFormat.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// An address of an account: its own (billing), collection or delivery address, by AddressType.
    /// </summary>
    public class Address : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Defaults for a new address: empty fields in England (CountryID 28).
        /// </summary>
        public Address()
        {
            // The fields are set directly rather than through the setters, so no event is raised;
            // every text field starts as an empty string, not null.
            postcodeKeyValue = String.Empty;
            postcodeValue = String.Empty;
            contactValue = String.Empty;
            companyNameValue = String.Empty;
            emailValue = String.Empty;
            telephoneValue = String.Empty;
            faxValue = String.Empty;
            notesValue = String.Empty;
            addressLine1Value = String.Empty;
            addressLine2Value = String.Empty;
            addressLine3Value = String.Empty;
            addressLine4Value = String.Empty;
            addressLine5Value = String.Empty;
            townValue = String.Empty;
            countyValue = String.Empty;
            udprnValue = String.Empty;
            webValue = String.Empty;
            // CountryID starts at England's value, so postcode validation of a new address uses
            // that country until another is chosen.
            countryIDValue = (int)CountryName.England;
        }

        /// <summary>
        /// A plain auto-property: setting it raises no event and does not set HasChanges.
        /// </summary>
        public int AddressID { get; set; }

        /// <summary>
        /// Stored as a short; this class attaches no meaning to its values and does not check them.
        /// </summary>
        private short addressTypeValue;
        public short AddressType
        {
            get { return addressTypeValue; }
            set
            {
                if (value != addressTypeValue)
                {
                    addressTypeValue = value;
                    NotifyPropertyChanged("AddressType");
                }
            }
        }

        private int accountIDValue;
        /// <summary>
        /// Unlike AddressID, AccountID notifies, so moving an address to another account sets
        /// HasChanges.
        /// </summary>
        public int AccountID
        {
            get { return accountIDValue; }
            set
            {
                if (value != accountIDValue)
                {
                    accountIDValue = value;
                    NotifyPropertyChanged("AccountID");
                }
            }
        }

        private string postcodeKeyValue;
        /// <summary>
        /// PostcodeKey and Postcode share a ten-character column limit that the indexer does not
        /// apply; PostcodeKey is not validated at all.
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
        /// Udprn, Web, Contact, Email, Telephone, Fax and Notes are not address parts: they never
        /// show in FullAddress and changing them raises only their own event.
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
        /// ForeignKey("Country") pairs this id with the Country navigation property below. Changing
        /// CountryID raises no FullAddress event and does not update Country in this class.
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
        /// A flag only; FullAddress and validation ignore it.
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
        /// Virtual navigation for Entity Framework; it may be null while CountryID holds a value,
        /// and nothing here keeps the two in step.
        /// </summary>
        public virtual Country Country { get; set; }

        /// <summary>
        /// Never cleared in this class; the owner has to reset it.
        /// </summary>
        [NotMapped]
        public bool HasChanges { get; set; }

        /// <summary>
        /// The properties that FullAddress is made of, here and in Company: a change of one is a
        /// change of FullAddress.
        /// </summary>
        internal static readonly string[] FullAddressParts = { "CompanyName", "AddressLine1", "AddressLine2",
            "AddressLine3", "AddressLine4", "AddressLine5", "Town", "County", "Postcode" };

        /// <summary>
        /// The company name, address lines, town, county and postcode that are filled, one to a
        /// line.
        /// </summary>
        [NotMapped]
        public string FullAddress
        {
            get
            {
                // The order here sets the line order of the result and matches FullAddressParts; a
                // part added here without adding its name to that list would leave bindings of
                // FullAddress stale when that part changes.
                string[] lines = { CompanyName, AddressLine1, AddressLine2, AddressLine3, AddressLine4,
                                   AddressLine5, Town, County, Postcode };
                // Parts that are null, empty or only whitespace are dropped and the rest kept
                // untrimmed. With AddressLine1 "Unit 4", AddressLine2 " ", Town "Leeds" and the
                // rest empty, the result is "Unit 4", a new line, then "Leeds"; all parts empty
                // gives an empty string.
                return String.Join(Environment.NewLine, Array.FindAll(lines, l => !String.IsNullOrWhiteSpace(l)));
            }
        }

        #region IDataErrorInfo
        /// <summary>
        /// Error runs all checks via a null name; here that is only the Postcode check.
        /// </summary>
        public string Error { get { return this[null]; } }

        /// <summary>
        /// The postcode must be filled and in its country's full format.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string result = String.Empty;
                // After this, Error and a request for an unlisted name such as "Town" differ: the
                // first checks Postcode, the second returns an empty string.
                propertyName = propertyName ?? String.Empty;

                // PostcodeFormat.Message receives the country id, the postcode with null turned
                // into empty, and true; whatever it returns is appended as is.
                if (propertyName == String.Empty || propertyName == "Postcode")
                    result += PostcodeFormat.Message(CountryID, Postcode ?? String.Empty, true);

                // Only trailing carriage returns and line feeds are cut from the returned message;
                // any inside it stay.
                return result.TrimEnd(new char[] { '\r', '\n' });
            }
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
                // HasChanges is set before any handler runs, as in Account.
                HasChanges = true;
                PropertyChanged(this, new PropertyChangedEventArgs(info));
                // Raised after the property's own event, so a handler sees the part change first
                // and FullAddress second. IndexOf matches names exactly and case-sensitively, so a
                // name in the list must equal the string passed by the setter.
                if (Array.IndexOf(FullAddressParts, info) >= 0)
                    PropertyChanged(this, new PropertyChangedEventArgs("FullAddress"));
            }
        }
        #endregion
    }
}
