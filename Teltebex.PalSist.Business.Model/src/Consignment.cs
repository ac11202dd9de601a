/*
 * Holds one consignment's booking data for data binding and validation. Each property setter
 * stores a value only when it differs from the current one and then raises PropertyChanged; the
 * Full, Half, Quarter and Lifts setters also recompute the read-only Total. The string indexer
 * implements IDataErrorInfo. It runs the checks that match the requested property name, or all of
 * them for an empty or null name, and joins their messages with new lines; HideInitialErrors
 * suppresses the messages for empty or zero values. The static LiftsError and WeightError checks
 * are shared with the indexer and accept raw values. ValidConsignment makes a whole-record pass
 * that also checks addresses and publishes its findings in the static UIMessage.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// Implements both INotifyPropertyChanged and IDataErrorInfo, so a binding that re-reads a
    /// property after its change event also re-queries the indexer for that property's error text.
    /// </summary>
    public class Consignment : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Limits
        /// <summary>
        /// Maximum lifts, enforced by LiftsError only when PalletDistributor is 0; for example, 51
        /// lifts gives "Total cannot be greater than 50.".
        /// </summary>
        private const short liftsLimit = 50;
        private const short palletLimit = 20;
        /// <summary>
        /// Weight allowed per full pallet in WeightError's capacity sum; it is a constant, while
        /// the half and quarter limits below depend on the setting.
        /// </summary>
        public const short FullPalletWeightLimit = 1200;
        /// <summary>
        /// Upper bound on Weight, checked in WeightError only when neither the zero check nor the
        /// per-pallet check has already produced a message.
        /// </summary>
        private const short trailerWeightLimit = 24000;
        /// <summary>
        /// Static and writable, so each run of the parameterless constructor overwrites it for
        /// every instance; until one runs it holds zero, and WeightError uses whatever value it
        /// holds.
        /// </summary>
        public static short HalfPalletWeightLimit;
        /// <summary>
        /// Set alongside HalfPalletWeightLimit in the parameterless constructor and used the same
        /// way in WeightError's capacity sum.
        /// </summary>
        public static short QuarterPalletWeightLimit;
        #endregion

        #region UI Message
        /// <summary>
        /// Shared by all instances; ValidConsignment overwrites it on every call, so it reflects
        /// only the most recent check.
        /// </summary>
        public static string UIMessage = string.Empty;
        #endregion
        
        #region Constructors
        /// <summary>
        /// Starts a blank consignment by assigning backing fields directly, so no PropertyChanged
        /// events are raised during construction.
        /// </summary>
        public Consignment()
        {
            Pallets = new ObservableCollection<Pallet>();

            numberValue = String.Empty;
            enteredValue = DateTime.Now;
            custReferenceValue = String.Empty;
            notesValue = String.Empty;
            liftsValue = 0;
            weightValue = 0;
            insCurrencyValue = 1;
            insCoverValue = 0;
            // The timed-delivery window is held in seconds since midnight: 36000 = 10 × 3600 and
            // 63000 = 17.5 × 3600, and the indexer compares delTimeValue against these bounds.
            startSeconds = 36000; // 10:00
            endSeconds = 63000; // 17:30
            // Zero means no delivery time is set; the indexer then skips the window check, and
            // ValidConsignment treats a time-specific service as invalid.
            delTimeValue = 0;
            delDateValue = null;
            fullValue = 0;
            halfValue = 0;
            quarterValue = 0;
            // Total is kept in step with Full, Half and Quarter by totalPallets, so all four start
            // at zero together.
            totalValue = 0;
            bINReferenceValue = String.Empty;
            bINContactValue = String.Empty;
            serviceSurchargeIDValue = 0;
            bINRequestValue = false;
            serviceValue = String.Empty;
            custPriceValue = 0;
            isDeletedValue = false;
            deliveryDepotValue = 0;
            specifyDelDateValue = false;
            manifestIDValue = 0;
            osPallets = 0;
            palletType = string.Empty;
            restrictedAccess = false;
            uniqueConID = String.Empty;
            cleanPOD = false;
            clausedPOD = false;
            outForDelivery = false;
            bookedIn = false;
            pODCollected = false;
            trackingCompleted = false;
            emailSent = false;
            tailLiftValue = false;
            handballValue = false;
            bookedInWith = string.Empty;
            hubNumber = 0;

            // The setting is read on every construction, so a changed setting only alters the
            // shared weight limits once another consignment is created this way.
            if (Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor == 1)
            {
                // Set half pallet weight and quarter pallet weight limits.
                HalfPalletWeightLimit = 600;
                QuarterPalletWeightLimit = 300;
            }
            else
            {
                // Set half pallet weight and quarter pallet weight limits.
                HalfPalletWeightLimit = 500;
                QuarterPalletWeightLimit = 250;
            }

            osPalletDimensions = String.Empty;
        }

        /// <summary>
        /// Copies another consignment field by field, again without raising events. ConsignmentID,
        /// IsAdded, HideInitialErrors, Manifest, ServiceSurcharge, Collection and Delivery are not
        /// copied and keep their defaults. The static weight limits are left as they are.
        /// </summary>
        public Consignment(Consignment previousConsignment)
        {
            Pallets = new ObservableCollection<Pallet>();

            // Each pallet is copied with new Pallet(p) and its Consignment is set to the new
            // instance, so the copied pallets refer back to the copy, not to the source.
            foreach (var p in previousConsignment.Pallets)
                this.Pallets.Add(new Pallet(p) { Consignment = this });

            numberValue = previousConsignment.numberValue;
            enteredValue = previousConsignment.enteredValue;
            custReferenceValue = previousConsignment.custReferenceValue;
            notesValue = previousConsignment.notesValue;
            liftsValue = previousConsignment.liftsValue;
            weightValue = previousConsignment.weightValue;
            insCurrencyValue = previousConsignment.insCurrencyValue;
            insCoverValue = previousConsignment.insCoverValue;
            startSeconds = previousConsignment.startSeconds;
            endSeconds = previousConsignment.endSeconds;
            delTimeValue = previousConsignment.delTimeValue;
            delDateValue = previousConsignment.delDateValue;
            fullValue = previousConsignment.fullValue;
            halfValue = previousConsignment.halfValue;
            quarterValue = previousConsignment.quarterValue;
            totalValue = previousConsignment.totalValue;
            bINReferenceValue = previousConsignment.bINReferenceValue;
            bINContactValue = previousConsignment.bINContactValue;
            serviceSurchargeIDValue = previousConsignment.serviceSurchargeIDValue;
            bINRequestValue = previousConsignment.bINRequestValue;
            serviceValue = previousConsignment.serviceValue;
            custPriceValue = previousConsignment.custPriceValue;
            isDeletedValue = previousConsignment.isDeletedValue;
            deliveryDepotValue = previousConsignment.deliveryDepotValue;
            specifyDelDateValue = previousConsignment.specifyDelDateValue;
            manifestIDValue = previousConsignment.manifestIDValue;
            osPallets = previousConsignment.osPallets;
            palletType = previousConsignment.palletType;
            restrictedAccess = previousConsignment.restrictedAccess;
            uniqueConID = previousConsignment.uniqueConID;
            cleanPOD = previousConsignment.cleanPOD;
            clausedPOD = previousConsignment.clausedPOD;
            outForDelivery = previousConsignment.outForDelivery;
            bookedIn = previousConsignment.bookedIn;
            pODCollected = previousConsignment.pODCollected;
            trackingCompleted = previousConsignment.trackingCompleted;
            emailSent = previousConsignment.emailSent;
            tailLiftValue = previousConsignment.tailLiftValue;
            handballValue = previousConsignment.handballValue;
            bookedInWith = previousConsignment.bookedInWith;
            hubNumber = previousConsignment.hubNumber;
            osPalletDimensions = previousConsignment.osPalletDimensions;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Plain auto-property with no change event; neither constructor sets or copies it.
        /// </summary>
        public int ConsignmentID
        {   
            get; set; 
        }
        
        private string numberValue;
        /// <summary>
        /// The MaxLength annotation describes a 20-character limit; the setter itself does not
        /// enforce it.
        /// </summary>
        [MaxLength(20)]
        public string Number 
        {
            get { return numberValue; }
            set 
            { 
                if (value != numberValue)
                {
                    // Stored trimmed and upper-cased, so " ab12 " becomes "AB12"; the duplicate
                    // checks in the indexer and in ValidConsignment compare against this stored
                    // form.
                    numberValue = value.Trim().ToUpper();
                    NotifyPropertyChanged("Number");
                }
            }
        }

        private DateTime enteredValue;
        public DateTime Entered 
        {
            get { return enteredValue; }
            set 
            { 
                if (value != enteredValue)
                {
                    enteredValue = value;
                    NotifyPropertyChanged("Entered");
                }
            }
        }
        
        private string custReferenceValue;
        public string CustReference 
        {
            get { return custReferenceValue; }
            set 
            { 
                if (value != custReferenceValue)
                {
                    custReferenceValue = value;
                    NotifyPropertyChanged("CustReference");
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

        private short liftsValue;
        public short Lifts 
        {
            get { return liftsValue; }
            set 
            {
                if (liftsValue != value)
                {
                    liftsValue = value;
                    // Lifts is not part of the sum, so this only re-raises Total; that lets a
                    // bound view re-run the "Lifts less than total" check, which is evaluated
                    // under Total.
                    totalPallets();
                    NotifyPropertyChanged("Lifts");

                    // Weight is raised as well so that a binding re-reads the Weight error, whose
                    // WeightError call receives the current Lifts.
                    NotifyPropertyChanged("Weight");
                }
            }
        }

        private short weightValue;
        public short Weight 
        {
            get { return weightValue; }
            set 
            {
                if (weightValue != value)
                {
                    weightValue = value;
                    NotifyPropertyChanged("Weight");
                }
            }
        }

        private bool handballValue;
        public bool Handball
        {
            get { return handballValue; }
            set
            {
                if (handballValue != value) 
                {
                    handballValue = value;
                    NotifyPropertyChanged("Handball");
                }
            }
        }

        private bool tailLiftValue;
        public bool TailLift
        {
            get { return tailLiftValue; }
            set 
            { 
                if (tailLiftValue != value)
                {
                    tailLiftValue = value;
                    NotifyPropertyChanged("TailLift");
                }
            }
        }

        private short insCurrencyValue;
        public short InsCurrency 
        {
            get { return insCurrencyValue; }
            set 
            { 
                if (insCurrencyValue != value)
                {
                    insCurrencyValue = value;
                    NotifyPropertyChanged("InsCurrency");
                }
            }
        }

        private decimal insCoverValue;
        public decimal InsCover 
        {
            get { return insCoverValue; }
            set 
            { 
                if (insCoverValue != value)
                {
                    insCoverValue = value;
                    NotifyPropertyChanged("InsCover");
                }
            }
        }

        /// <summary>
        /// Bounds of the timed-delivery window in seconds since midnight; they are set by the
        /// constructors and are not exposed as properties.
        /// </summary>
        private int startSeconds;
        private int endSeconds;

        /// <summary>
        /// Delivery time in seconds since midnight, compared against startSeconds and endSeconds;
        /// zero means unset.
        /// </summary>
        private int delTimeValue;

        private DateTime? delDateValue;

        private short fullValue;
        public short Full 
        {
            get { return fullValue; }
            set 
            {
                if (fullValue != value) 
                { 
                    fullValue = value;
                    // Recomputes Total and raises its change before Full's own event; the indexer
                    // re-runs WeightError when asked about Full, Half or Quarter.
                    totalPallets();
                    NotifyPropertyChanged("Full");
                }
            }
        }

        private short halfValue;
        public short Half 
        {
            get { return halfValue; }
            set 
            {
                if (halfValue != value)
                {
                    halfValue = value;
                    totalPallets();
                    NotifyPropertyChanged("Half");
                }
            }
        }

        private short quarterValue;
        public short Quarter 
        {
            get { return quarterValue; }
            set 
            {
                if (quarterValue != value)
                {
                    quarterValue = value;
                    totalPallets();
                    NotifyPropertyChanged("Quarter");
                }
            }
        }

        /// <summary>
        /// Written only by totalPallets and the copy constructor; the property below has no setter.
        /// </summary>
        private short totalValue;
        /// <summary>
        /// A count of pallets, not a weighted size: 2 full, 1 half and 3 quarter pallets give a
        /// Total of 6.
        /// </summary>
        public short Total
        {
            get { return totalValue; }
        }

        public DateTime? DelDate
        {
            get { return delDateValue; }
            set
            {
                if (delDateValue != value) 
                { 
                    delDateValue = value;
                    NotifyPropertyChanged("DelDate");
                }
            }
        }

        /// <summary>
        /// Seconds since midnight, for example 37800 for 10:30; values outside 36000–63000 produce
        /// indexer errors only for the two time-specific services.
        /// </summary>
        public int DelTime
        {
            get { return delTimeValue; }
            set
            {
                if (delTimeValue != value)
                {
                    delTimeValue = value;
                    NotifyPropertyChanged("DelTime");
                }
            }
        }

        private string bINReferenceValue;
        public string BINReference
        {
            get { return bINReferenceValue; }
            set 
            { 
                if (value != bINReferenceValue)
                {
                    bINReferenceValue = value;
                    NotifyPropertyChanged("BINReference");
                }
            }
        }

        private string bINContactValue;
        public string BINContact
        {
            get { return bINContactValue; }
            set 
            { 
                if (value != bINContactValue)
                {
                    bINContactValue = value;
                    NotifyPropertyChanged("BINContact");
                }
            }
        }

        private int serviceSurchargeIDValue;
        /// <summary>
        /// Paired with the ServiceSurcharge navigation property; both the indexer and
        /// ValidConsignment treat zero as no surcharge chosen.
        /// </summary>
        [ForeignKey("ServiceSurcharge")]
        public int ServiceSurchargeID
        {
            get { return serviceSurchargeIDValue; }
            set
            {
                if (serviceSurchargeIDValue != value)
                {
                    serviceSurchargeIDValue = value;
                    NotifyPropertyChanged("ServiceSurchargeID");
                }
            }
        }

        private bool bINRequestValue;
        public bool BINRequest
        {
            get { return bINRequestValue; }
            set
            { 
                if (value != bINRequestValue)
                {
                    bINRequestValue = value;
                    NotifyPropertyChanged("BINRequest");
                }
            }
        }

        private ServiceSurcharge serviceSurchargeValue;
        public virtual ServiceSurcharge ServiceSurcharge
        {
            get { return serviceSurchargeValue; }
            set 
            {
                // object.Equals copes with null on either side, so first setting or clearing the
                // reference compares without throwing.
                if (!object.Equals(serviceSurchargeValue, value))
                {
                    serviceSurchargeValue = value;
                    NotifyPropertyChanged("ServiceSurcharge");
                }
            }
        }

        private string serviceValue;
        public string Service
        {
            get { return serviceValue; }
            set 
            {
                if (serviceValue != value)
                {
                    serviceValue = value;
                    NotifyPropertyChanged("Service");
                }
            }
        }

        private decimal custPriceValue;
        public decimal CustPrice
        {
            get { return custPriceValue; }
            set 
            { 
                if (custPriceValue != value)
                {
                    custPriceValue = value;
                    NotifyPropertyChanged("CustPrice");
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
                    isDeletedValue = value;
                    NotifyPropertyChanged("IsDeleted");
                }
            }
        }
        
        /// <summary>
        /// Not mapped to storage; when it is false, the indexer also reports a Number that is a
        /// prefix of another non-deleted consignment's Number.
        /// </summary>
        [NotMapped]
        public bool IsAdded
        {
            get;set;
        }

        private short deliveryDepotValue;
        public short DeliveryDepot
        {
            get { return deliveryDepotValue; }
            set 
            {
                if (deliveryDepotValue != value)
                {
                    deliveryDepotValue = value;
                    NotifyPropertyChanged("DeliveryDepot");
                }
            }
        }

        private bool specifyDelDateValue;
        public bool SpecifyDelDate
        {
            get { return specifyDelDateValue; }
            set 
            { 
                if (value != specifyDelDateValue)
                { 
                    specifyDelDateValue = value;
                    NotifyPropertyChanged("SpecifyDelDate");
                }
            }
        }

        private int manifestIDValue;
        /// <summary>
        /// Key paired with the Manifest navigation property below, whose Consignments list the
        /// indexer's Number check reads.
        /// </summary>
        [ForeignKey("Manifest")]
        public int ManifestID
        {
            get { return manifestIDValue; }
            set 
            {
                if (manifestIDValue != value)
                {
                    manifestIDValue = value;
                    NotifyPropertyChanged("ManifestID");
                }
            }
        }

        /// <summary>
        /// Not mapped to storage. When it is true, the indexer, LiftsError and WeightError omit the
        /// messages for empty or zero values, while the range, ordering and duplicate messages
        /// still appear.
        /// </summary>
        [NotMapped]
        public bool HideInitialErrors
        {
            get;set;
        }

        private short osPallets;
        public short OsPallets
        {
            get { return osPallets; }
            set 
            { 
                if (osPallets != value)
                {
                    osPallets = value;
                    NotifyPropertyChanged("OsPallets");
                }
            }
        }

        private string palletType;
        [MaxLength(10)]
        public string PalletType
        {
            get { return palletType; }
            set 
            { 
                if (value != palletType)
                {
                    palletType = value;
                    NotifyPropertyChanged("PalletType");
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no change event; the indexer's Number check dereferences it and
        /// its Consignments list.
        /// </summary>
        public virtual Manifest Manifest
        {
            get; set;
        }

        private bool restrictedAccess;
        public bool RestrictedAccess
        {
            get { return restrictedAccess; }
            set 
            { 
                if (value != restrictedAccess)
                {
                    restrictedAccess = value;
                    NotifyPropertyChanged("RestrictedAccess");
                }
            }
        }

        private string uniqueConID;
        public string UniqueConID
        {
            get { return uniqueConID; }
            set 
            { 
                if (value != uniqueConID)
                {
                    uniqueConID = value;
                    NotifyPropertyChanged("UniqueConID");
                }
            }
        }

        private bool cleanPOD;
        public bool CleanPOD
        {
            get { return cleanPOD; }
            set 
            { 
                if (value != cleanPOD)
                {
                    cleanPOD = value;
                    NotifyPropertyChanged("CleanPOD");
                }
            }
        }

        private bool clausedPOD;
        public bool ClausedPOD
        {
            get { return clausedPOD; }
            set 
            { 
                if (value != clausedPOD)
                {
                    clausedPOD = value;
                    NotifyPropertyChanged("ClausedPOD");
                }
            }
        }

        private bool outForDelivery;
        public bool OutForDelivery
        {
            get { return outForDelivery; }
            set 
            { 
                if (value != outForDelivery)
                { 
                    outForDelivery = value;
                    NotifyPropertyChanged("OutForDelivery");
                }
            }
        }

        private bool bookedIn;
        public bool BookedIn
        {
            get { return bookedIn; }
            set 
            {
                if (value != bookedIn) 
                { 
                    bookedIn = value;
                    NotifyPropertyChanged("BookedIn");
                }
            }
        }

        private bool pODCollected;
        public bool PODCollected
        {
            get { return pODCollected; }
            set 
            { 
                if (value != pODCollected)
                {
                    pODCollected = value;
                    NotifyPropertyChanged("PODCollected");
                }
            }
        }

        private bool trackingCompleted;
        public bool TrackingCompleted
        {
            get { return trackingCompleted; }
            set 
            { 
                if (value != trackingCompleted)
                { 
                    trackingCompleted = value;
                    NotifyPropertyChanged("TrackingCompleted");
                }
            }
        }

        private bool emailSent;
        public bool EmailSent
        {
            get { return emailSent; }
            set 
            { 
                if (value != emailSent)
                {
                    emailSent = value;
                    NotifyPropertyChanged("EmailSent");
                }
            }
        }

        /// <summary>
        /// ValidConsignment counts this address as present only if it is non-null and has a
        /// non-empty Postcode; the same rule applies to Delivery.
        /// </summary>
        public virtual Address Collection
        {
            get; set;
        }

        public virtual Address Delivery
        {
            get; set;
        }

        /// <summary>
        /// Both constructors assign a new collection, so Pallets is non-null after construction
        /// unless a caller assigns null.
        /// </summary>
        public virtual ObservableCollection<Pallet> Pallets
        {
            get; set;
        }

        private string bookedInWith;
        public string BookedInWith
        {
            get { return bookedInWith; }
            set
            {
                if (value != bookedInWith)
                {
                    bookedInWith = value;
                    NotifyPropertyChanged("BookedInWith");
                }
            }
        }

        private short hubNumber;
        public short HubNumber
        {
            get { return hubNumber; }
            set
            {
                if (value != hubNumber)
                {
                    hubNumber = value;
                    NotifyPropertyChanged("HubNumber");
                }
            }
        }

        private string osPalletDimensions;
        public string OsPalletDimensions
        {
            get { return osPalletDimensions; }
            set
            {
                if (value != osPalletDimensions)
                {
                    osPalletDimensions = value;
                    NotifyPropertyChanged("OsPalletDimensions");
                }
            }
        }

        
        #endregion
        
        #region Methods
        /// <summary>
        /// Adds the three counts in int arithmetic, narrows the sum to short, and raises Total so
        /// bound views refresh it.
        /// </summary>
        private void totalPallets()
        {
            totalValue = (short)(fullValue + halfValue + quarterValue);

            NotifyPropertyChanged("Total");
        }

        /// <summary>
        /// Passes null, which the indexer turns into an empty name, so Error returns every message
        /// that applies to the whole record.
        /// </summary>
        public string Error { get { return this[null]; } }

        /// <summary>
        /// Each block runs when propertyName is empty or names the property it checks. Messages are
        /// appended with a trailing newline and the last one is trimmed at the end, so an empty
        /// result means no error.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string result = String.Empty;

                // Turning null into an empty string lets the Error property share this path.
                propertyName = propertyName ?? "";
                if ((propertyName == String.Empty) || (propertyName == "Number"))
                {
                    // A count above 1 means another non-deleted consignment in the Manifest has
                    // the same stored Number, besides this one if it is in the list. Otherwise,
                    // when IsAdded is false, a prefix match also counts: "AB1" is reported if a
                    // non-deleted "AB12" exists. Manifest must be set before the indexer is
                    // queried with an empty name or "Number".
                    if (!String.IsNullOrEmpty(Number))
                    {
                        // If Number already exists.
                        if (this.Manifest.Consignments.Count(c => c.Number == Number && c.IsDeleted == false) > 1)
                            result += "'" + Number.Trim() + "' already in Manifest." + Environment.NewLine;
                        else if (this.Manifest.Consignments.Any(c => c.Number.StartsWith( Number.Trim()) && c.IsDeleted == false) && this.IsAdded == false)
                            result += "'" + Number.Trim() + "' already in Manifest." + Environment.NewLine;
                    }
                }

                // The customer-reference rule and the time-window rule apply only for the two
                // time-specific service types.
                if ((this.ServiceSurchargeID == (int)ServiceType.TimeSpecific) || (this.ServiceSurchargeID == (int)ServiceType.TimeSpecificGuaranteed))
                {
                    if (propertyName == String.Empty || propertyName == "CustReference")
                    {
                        if (String.IsNullOrEmpty(this.CustReference) && !HideInitialErrors)
                            result += "Customer Reference required." + Environment.NewLine;
                    }

                    if (propertyName == String.Empty || propertyName == "DelTime")
                    {
                        // A zero time skips both bounds. Otherwise 35000 (below 36000) gives "Time
                        // not before 1000.", and 64800, which is 18:00, gives "Time not after
                        // 1730.".
                        if (delTimeValue != 0)
                        {
                            if (delTimeValue < startSeconds)
                                result += "Time not before 1000." + Environment.NewLine;

                            if (delTimeValue > endSeconds)
                                result += "Time not after 1730." + Environment.NewLine;
                        }
                    }
                }

                // BIN contact and reference are required here whenever BINRequest is set, whatever
                // the PalletDistributor setting; ValidConsignment applies the same rule only when
                // the setting is 0.
                if (this.BINRequest)
                {
                    if (propertyName == String.Empty || propertyName == "BINContact")
                    {
                        if (String.IsNullOrEmpty(this.BINContact) && !HideInitialErrors)
                            result += "BIN Contact required." + Environment.NewLine;
                    }

                    if (propertyName == String.Empty || propertyName == "BINReference")
                    {
                        if (String.IsNullOrEmpty(this.BINReference) && !HideInitialErrors)
                            result += "BIN Reference required." + Environment.NewLine;
                    }
                }

                // LiftsError returns an empty string unless PalletDistributor is 0.
                if (propertyName == String.Empty || propertyName == "Lifts")
                    result += LiftsError(Lifts, HideInitialErrors);

                // A change to any pallet count re-runs the weight check, because the per-pallet
                // capacity depends on Full, Half and Quarter.
                if (propertyName == String.Empty || propertyName == "Weight" ||
                    propertyName == "Full" || propertyName == "Half" || propertyName == "Quarter")
                    result += WeightError(Weight, Lifts, Full, Half, Quarter, HideInitialErrors);

                // HideInitialErrors suppresses only the zero message. With Total zero and errors
                // hidden, any non-zero Lifts falls through to the second check. Lifts 4 with Total
                // 3 gives "Lifts less than total.".
                if (propertyName == String.Empty || propertyName == "Total")
                {
                    if (totalValue == 0 && !HideInitialErrors)
                        result += "Cannot be zero." + Environment.NewLine;
                    else if (this.Lifts > this.Total)
                        result += "Lifts less than total." + Environment.NewLine;
                }

                // Zero stands for no surcharge chosen, matching the isValid rule in
                // ValidConsignment.
                if (propertyName == String.Empty || propertyName == "ServiceSurchargeID")
                {
                    if ((this.ServiceSurchargeID == 0) && !HideInitialErrors)
                        result += "Surcharge required." + Environment.NewLine;
                }

                if (propertyName == String.Empty || propertyName == "Service")
                {
                    if (String.IsNullOrEmpty(this.Service) && !HideInitialErrors)
                        result += "Service required." + Environment.NewLine;
                }

                if (propertyName == String.Empty || propertyName == "PalletType")
                {
                    if (String.IsNullOrEmpty(this.PalletType) && !HideInitialErrors)
                        result += "Pallet Type required." + Environment.NewLine;
                }
                
                // Removes only the final line break and keeps the breaks between messages.
                return result.TrimEnd(new char[] { '\r', '\n' });
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Static Methods
        // Validation.
        public static string LiftsError(short lifts, bool hideInitialError)
        {
            // Checks the lifts count against zero and liftsLimit only when PalletDistributor is 0;
            // for any other setting it returns an empty string. Each message ends in a newline so
            // callers can append results together.
            string result = string.Empty;

            if (Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor == 0)
            {
                if ((lifts == 0) && !hideInitialError)
                    result += "Cannot be zero." + Environment.NewLine;

                if (lifts > liftsLimit)
                    result += "Total cannot be greater than " + liftsLimit + "." + Environment.NewLine;
            }
            return result;
        }

        /// <summary>
        /// The three checks form an else-if chain, so at most one message is returned: zero weight
        /// first, then per-pallet capacity, then the trailer limit.
        /// </summary>
        public static string WeightError(int weight, short lifts, short full, short half, short quarter, bool hideInitialError)
        {
            string result = string.Empty;

            // Capacity is summed in int. With PalletDistributor 0, the limits are 500 and 250, so
            // 2 full and 1 half allow 2 × 1200 + 500 = 2900, and a weight of 3000 reports "Weight
            // per pallet exceeded.". The capacity check is skipped when all counts are zero or the
            // setting is not 0, which leaves only the 24000 trailer check.
            if ((weight == 0) && !hideInitialError)
                result += "Cannot be zero." + Environment.NewLine;
            else if (((full + half + quarter) > 0) && (((FullPalletWeightLimit * full) + (HalfPalletWeightLimit * half) + (QuarterPalletWeightLimit * quarter)) < weight) && Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor == 0)
                result += "Weight per pallet exceeded." + Environment.NewLine;
            else if (weight > trailerWeightLimit)
                result += "Weight limit exceeded." + Environment.NewLine;

            return result;
        }

        /// <summary>
        /// Returns true only when every flag below holds. When updateMessage is true, it also
        /// builds a summary in UIMessage with items separated by " | "; when false, it clears
        /// UIMessage.
        /// </summary>
        public static bool ValidConsignment(Manifest manifest, Consignment consignment, bool updateMessage, bool numberExists)
        {
            bool timedValid = true;
            bool binValid = true;
            bool duplicateNumber = false;
            string message = string.Empty;

            // Check Consignment is OK : Timed Deliveries.
            if (consignment.ServiceSurchargeID == (int)ServiceType.TimeSpecific || consignment.ServiceSurchargeID == (int)ServiceType.TimeSpecificGuaranteed)
            {
                // Unlike the indexer, this needs a non-zero DelTime but does not check the
                // 10:00–17:30 window.
                timedValid = ((!string.IsNullOrEmpty(consignment.CustReference)) && consignment.DelTime != 0);
                if (updateMessage && !timedValid)
                    message = "Invalid Timed Delivery. | ";
            }

            // Here the BIN rule applies only when PalletDistributor is 0.
            if (consignment.BINRequest && Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor == 0)
            {
                binValid = ((!string.IsNullOrEmpty(consignment.BINContact)) && (!string.IsNullOrEmpty(consignment.BINReference)));
                if (updateMessage && !binValid)
                    message += "Invalid BIN Request. | ";
            }

            // Runs only when the caller reports that the number exists and the manifest list is
            // present. Unlike the indexer, this count includes deleted consignments and uses no
            // prefix match.
            if (numberExists && manifest.Consignments != null)
            {
                duplicateNumber = manifest.Consignments.Count(c => c.Number == consignment.Number) > 1;
                if (updateMessage && duplicateNumber)
                    message += consignment.Number.Trim() + " already exists. | ";
            }

            bool pTypeError = false;
            // A pallet type is required only when PalletDistributor is 1.
            if (Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor == 1)
            {
                pTypeError = string.IsNullOrEmpty(consignment.palletType);
            }

            // The consignment is incomplete if Number is empty, Lifts is zero under
            // PalletDistributor 0, Weight or Total is zero, no surcharge is chosen, or the pallet
            // type check failed.
            bool isValid = !((String.IsNullOrEmpty(consignment.Number) || (consignment.Lifts == 0 && Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor == 0) ||
                (consignment.Weight == 0 || consignment.Total == 0) || consignment.ServiceSurchargeID == 0) || pTypeError);

            // An address counts only if it exists and has a postcode; a missing address adds a
            // message but is not part of isValid.
            bool hasCollection = consignment.Collection != null && !String.IsNullOrEmpty(consignment.Collection.Postcode);
            if (updateMessage && !hasCollection)
                message += "No Collection Address | ";

            bool hasDelivery = (consignment.Delivery != null && !string.IsNullOrEmpty(consignment.Delivery.Postcode));
            if (updateMessage && !hasDelivery)
                message += "No Delivery Address | ";
            if (updateMessage && !isValid)
                message += "Consignment incomplete";

            // Trailing separators are trimmed, so "No Collection Address | " becomes "No
            // Collection Address"; a message that ends with "Consignment incomplete" is left as
            // built.
            if (updateMessage)
                Consignment.UIMessage = message.TrimEnd(new char[] { '|', ' ' });
            else
                Consignment.UIMessage = string.Empty;

            // Each flag is computed whether or not updateMessage is set, so the result does not
            // depend on that argument.
            return (timedValid && binValid && !duplicateNumber && isValid && hasCollection && hasDelivery);
        }
        #endregion
    }
}
