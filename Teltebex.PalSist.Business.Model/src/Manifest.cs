/*
 * Keeps one trailer manifest's fields, its consignments and its account, and raises
 * PropertyChanged from each setter when the stored value really changes. The IDataErrorInfo
 * indexer checks TrailerID and Receipt on demand, and Error runs both checks at once. The
 * duplicate-trailer check reads the Account navigation property and its Manifests list, so it only
 * finds clashes once Account is set. Consignments is the list that Consignment's Number check
 * scans for duplicates. The copy constructor copies the scalar fields, and the caller fills the
 * links afterwards.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// A trailer manifest that owns its consignments. Setters raise PropertyChanged only on a real
    /// change. It implements IDataErrorInfo as Consignment does.
    /// </summary>
    public class Manifest : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Consts
        /// <summary>
        /// Message texts. Maximum20Characters matches the MaxLength(20) on TrailerID, while Number
        /// is limited to 10.
        /// </summary>
        public const string TrailerIDAlreadyExists = "Manifest already exists.";
        /// <summary>
        /// The indexer tests the length against 20 itself. Changing the MaxLength attribute alone
        /// does not change when this message appears.
        /// </summary>
        public const string Maximum20Characters = "20 characters max.";
        #endregion
        
        #region Constructors
        /// <summary>
        /// Receipt and ArrivalDate start at the local current time, not at null or
        /// DateTime.MinValue.
        /// </summary>
        public Manifest()
        {
            // Each manifest gets its own collection, so code that enumerates Consignments on a new
            // manifest sees an empty list.
            Consignments = new ObservableCollection<Consignment>();

            numberValue = String.Empty;
            trailerIDValue = String.Empty;
            // Because Receipt starts with a value, the indexer's "Receipt date required." check
            // passes until null is assigned.
            receiptValue = DateTime.Now;
            notesValue = String.Empty;
            completedValue = false;
            emailSentValue = false;
            paperWorkReceivedValue = false;
            conformsToManifestValue = false;
            arrivalDateValue = DateTime.Now;
            arrivalTimeValue = 0;
            isDeletedValue = false;
            accountIDValue = 0;
            // Starts empty rather than null, like the other string fields.
            rollKarteDossierNumber = string.Empty;
        }

        /// <summary>
        /// Copies scalar fields only. Consignments starts empty, and ManifestID, Account and
        /// ImportSuccessful keep their defaults. previousManifest must not be null.
        /// </summary>
        public Manifest(Manifest previousManifest)
        {
            // Consignment's copy constructor leaves Manifest unset. Any consignment copies added
            // here need Manifest pointed at this object before their Number check runs, since that
            // check reads Manifest.Consignments.
            Consignments = new ObservableCollection<Consignment>();

            numberValue = previousManifest.numberValue;
            trailerIDValue = previousManifest.trailerIDValue;
            // Receipt and TrailerID are copied but Account is not. The copy's ManifestID stays 0
            // while the source keeps its own, so TrailerIDExists does not skip the source for that
            // reason. Once Account is set to one whose Manifests holds the live source, the copy
            // reports "Manifest already exists.".
            receiptValue = previousManifest.receiptValue;
            notesValue = previousManifest.notesValue;
            completedValue = previousManifest.completedValue;
            emailSentValue = previousManifest.emailSentValue;
            paperWorkReceivedValue = previousManifest.paperWorkReceivedValue;
            conformsToManifestValue = previousManifest.conformsToManifestValue;
            arrivalDateValue = previousManifest.arrivalDateValue;
            arrivalTimeValue = previousManifest.arrivalTimeValue;
            isDeletedValue = previousManifest.isDeletedValue;
            accountIDValue = previousManifest.accountIDValue;
            rollKarteDossierNumber = previousManifest.rollKarteDossierNumber;
        }

        #endregion

        #region Properties
        /// <summary>
        /// TrailerIDExists skips any manifest with an equal ManifestID. For example, two manifests
        /// that both still hold 0 never flag each other.
        /// </summary>
        public int ManifestID
        {
            get; set;
        }

        private string numberValue;
        /// <summary>
        /// Unlike Consignment.Number, this is stored as given, without trimming or upper-casing,
        /// and allows 10 characters rather than 20.
        /// </summary>
        [MaxLength(10)]
        public string Number 
        {
            get { return numberValue; }
            set 
            {
                // The comparison is ordinal and case-sensitive. Setting "ab" over "AB" stores "ab"
                // and raises Number, and null is accepted without throwing.
                if (value != numberValue)
                {
                    numberValue = value; 
                    NotifyPropertyChanged("Number");
                }
            }
        }

        private string trailerIDValue;
        [MaxLength(20)]
        public string TrailerID 
        {
            get { return trailerIDValue; }
            set 
            { 
                // Setting a value does not validate it. The length and duplicate checks run only
                // when the indexer or Error is read.
                if (value != trailerIDValue)
                {
                    trailerIDValue = value;
                    NotifyPropertyChanged("TrailerID");
                }
            }
        }

        /// <summary>
        /// Nullable, but the parameterless constructor sets it. It is null only when assigned null
        /// or copied from a manifest holding null.
        /// </summary>
        private DateTime? receiptValue;
        public DateTime? Receipt 
        {
            get { return receiptValue; }
            set 
            { 
                // Nullable comparison treats null against any date as a change, so clearing or
                // first setting Receipt raises Receipt.
                if (value != receiptValue)
                {
                    receiptValue = value;
                    NotifyPropertyChanged("Receipt");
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
        
        private bool completedValue;
        public bool Completed 
        {
            get { return completedValue; }
            set 
            { 
                if (value != completedValue)
                {
                    completedValue = value;
                    NotifyPropertyChanged("Completed");
                }
            }
        }

        private bool emailSentValue;
        public bool EmailSent
        {
            get { return emailSentValue; }
            set
            {
                if (value != emailSentValue)
                {
                    emailSentValue = value;
                    NotifyPropertyChanged("EmailSent");
                }
            }
        }
        
        private bool paperWorkReceivedValue;
        public bool PaperWorkReceived 
        {
            get { return paperWorkReceivedValue; }
            set 
            {
                if (value != paperWorkReceivedValue)
                {
                    paperWorkReceivedValue = value;
                    NotifyPropertyChanged("PaperWorkReceived");
                }
            }
        }
        
        private bool conformsToManifestValue;
        public bool ConformsToManifest 
        {
            get { return conformsToManifestValue; }
            set 
            { 
                if (value != conformsToManifestValue)
                {
                    conformsToManifestValue = value;
                    NotifyPropertyChanged("ConformsToManifest");
                }
            }
        }

        private DateTime arrivalDateValue;
        public DateTime ArrivalDate
        {
            get { return arrivalDateValue; }
            set 
            {
                if (arrivalDateValue != value)
                {
                    arrivalDateValue = value;
                    NotifyPropertyChanged("ArrivalDate");
                }
            }
        }
        
        private int arrivalTimeValue;
        public int ArrivalTime
        {
            get { return arrivalTimeValue; }
            set 
            {
                if (arrivalTimeValue != value)
                {
                    arrivalTimeValue = value;
                    NotifyPropertyChanged("ArrivalTime");
                }
            }
        }

        private bool isDeletedValue;
        public bool IsDeleted
        {
            get { return isDeletedValue; }
            set 
            {
                if (value != isDeletedValue)
                {
                    // When this is true, this manifest is ignored by the duplicate-trailer check
                    // run from the other manifests of its account.
                    isDeletedValue = value;
                    NotifyPropertyChanged("IsDeleted");
                }
            }
        }

        /// <summary>
        /// Not stored, so it lasts only in memory.
        /// </summary>
        [NotMapped]
        public bool ImportSuccessful 
        {
            get;set;
        }

        private int accountIDValue;
        /// <summary>
        /// Foreign key for Account. It stays 0 until an account is assigned.
        /// </summary>
        [ForeignKey("Account")]
        public int AccountID
        {
            get { return accountIDValue; }
            set 
            { 
                // Changing the ID does not change the Account object. TrailerIDExists reads
                // Account, so the duplicate check follows whatever Account was last assigned.
                if (value != accountIDValue)
                {
                    accountIDValue = value;
                    NotifyPropertyChanged("AccountID");
                }
            }
        }

        private string rollKarteDossierNumber;
        public string RollKarteDossierNumber
        {
            get { return rollKarteDossierNumber; }
            set
            {
                if (rollKarteDossierNumber != value)
                {
                    rollKarteDossierNumber = value;
                    NotifyPropertyChanged("RollKarteDossierNumber");
                }
            }
        }
        #endregion
        
        #region Navigation Properties
        /// <summary>
        /// Consignment's Number check reads this collection, so it must be set before a consignment
        /// in it is validated.
        /// </summary>
        public virtual ObservableCollection<Consignment> Consignments 
        {
            get; set;
        }

        public virtual Account Account 
        {
            get; set;
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// The indexer maps null to an empty name.
        /// </summary>
        public string Error { get { return this[null]; } }

        /// <summary>
        /// An empty or null name runs both checks, and "TrailerID" or "Receipt" runs one. For
        /// example, with TrailerID null and Receipt null, Error returns "Trailer ID required." and
        /// "Receipt date required." separated by one new line. Any other name returns an empty
        /// string.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string result = String.Empty;

                propertyName = (propertyName ?? string.Empty);

                if (propertyName == String.Empty || propertyName == "TrailerID")
                {
                    // The checks are chained, so at most one TrailerID message appears. Testing
                    // for null or empty first keeps Length from being read on null. A 25-character
                    // ID reports the length message without running the account scan.
                    if (String.IsNullOrEmpty(TrailerID))
                        result += "Trailer ID required." + Environment.NewLine;
                    else if (TrailerID.Length > 20)
                        result += Maximum20Characters + Environment.NewLine;
                    else if (TrailerIDExists())
                        result += TrailerIDAlreadyExists + Environment.NewLine;
                }

                if (propertyName == String.Empty || propertyName == "Receipt")
                {
                    if (!Receipt.HasValue)
                        result += "Receipt date required." + Environment.NewLine;
                }

                // Only the trailing line break is removed, and line breaks between messages stay.
                return result.TrimEnd(new char[] { '\r', '\n' });
            }
        }
        

        /// <summary>
        /// True when another live manifest of the same account has this trailer ID on the same
        /// receipt date.
        /// </summary>
        private bool TrailerIDExists()
        {
            // With no account or no manifest list there is nothing to compare against, so no
            // duplicate is reported.
            if (Account == null || Account.Manifests == null)
                return false;
            // A match needs a different object with a different ManifestID, not deleted, with the
            // same trailer ID ignoring case, so "trl1" matches "TRL1". Only the receipt date part
            // is compared, so 08:00 and 17:30 on the same day clash. A manifest with no Receipt
            // clashes with another that has none, because null equals null here.
            return Account.Manifests.Any(m => !ReferenceEquals(m, this) && m.ManifestID != ManifestID && !m.IsDeleted &&
                String.Equals(m.TrailerID, TrailerID, StringComparison.OrdinalIgnoreCase) &&
                m.Receipt?.Date == Receipt?.Date);
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;



        /// <summary>
        /// Protected so derived types can raise it. Nothing happens when no handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                // The sender is this manifest, and the name is passed unchanged, so it must be
                // spelled exactly as the property for bindings and the indexer to match it.
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
