/*
 * Holds one service and surcharge entry for binding in an editable list. Setters raise
 * PropertyChanged and set HasChanges only for a real change, and only once a handler is attached.
 * BeginEdit copies every field into a private snapshot, CancelEdit writes them back, and EndEdit
 * just closes the edit. NoBeginChangesExist and DeletedChanged compare against that snapshot and
 * answer false whenever no edit is open. The class has no IDataErrorInfo, so no validation
 * messages come from it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// A service and surcharge a consignment can be booked with. IDs 1-12 are built in.
    /// </summary>
    public class ServiceSurcharge : INotifyPropertyChanged, IEditableObject
    {
        /// <summary>
        /// Only the region and consignment type get defaults, cast to short for storage. The string
        /// fields start null, and every other number or flag starts at zero or false.
        /// </summary>
        public ServiceSurcharge()
        {
            regionValue = (short)Model.Region.Domestic;
            consignmentTypeValue = (short)Model.ConsignmentType.Collect;
        }

        /// <summary>
        /// This is the key. It is not notified and not part of the snapshot, so CancelEdit leaves
        /// it alone.
        /// </summary>
        public int ServiceSurchargeID { get; set; }

        /// <summary>
        /// This is a short holding a Region value, and the setter accepts any short, including
        /// values outside the enum.
        /// </summary>
        private short regionValue;
        public short Region
        {
            get { return regionValue; }
            set
            {
                if (value != regionValue)
                {
                    regionValue = value;
                    NotifyPropertyChanged("Region");
                }
            }
        }

        private string serviceCodeValue;
        /// <summary>
        /// The limits are ServiceCode ten characters, SurchargeCode and ReceiptDisplay two,
        /// ShortText ten and Description fifty. The setters do not check them, so longer text stays
        /// in memory until something else rejects it.
        /// </summary>
        [MaxLength(10)]
        public string ServiceCode
        {
            get { return serviceCodeValue; }
            set
            {
                // String comparison here is by value, and null against null is no change, so
                // assigning null to a fresh record raises nothing.
                if (value != serviceCodeValue)
                {
                    serviceCodeValue = value;
                    NotifyPropertyChanged("ServiceCode");
                }
            }
        }

        private short serviceStatusValue;
        public short ServiceStatus
        {
            get { return serviceStatusValue; }
            set
            {
                if (value != serviceStatusValue)
                {
                    serviceStatusValue = value;
                    NotifyPropertyChanged("ServiceStatus");
                }
            }
        }

        private string surchargeCodeValue;
        [MaxLength(2)]
        public string SurchargeCode
        {
            get { return surchargeCodeValue; }
            set
            {
                if (value != surchargeCodeValue)
                {
                    surchargeCodeValue = value;
                    NotifyPropertyChanged("SurchargeCode");
                }
            }
        }

        private string shortTextValue;
        [MaxLength(10)]
        public string ShortText
        {
            get { return shortTextValue; }
            set
            {
                if (value != shortTextValue)
                {
                    shortTextValue = value;
                    NotifyPropertyChanged("ShortText");
                }
            }
        }

        private string descriptionValue;
        [MaxLength(50)]
        public string Description
        {
            get { return descriptionValue; }
            set
            {
                if (value != descriptionValue)
                {
                    descriptionValue = value;
                    NotifyPropertyChanged("Description");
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

        private short consignmentTypeValue;
        /// <summary>
        /// This is a short holding a ConsignmentType value, with Collect as the constructor
        /// default.
        /// </summary>
        public short ConsignmentType
        {
            get { return consignmentTypeValue; }
            set
            {
                if (value != consignmentTypeValue)
                {
                    consignmentTypeValue = value;
                    NotifyPropertyChanged("ConsignmentType");
                }
            }
        }

        private short palletDistributorValue;
        /// <summary>
        /// It is a short here, while the user setting of the same name is an int.
        /// </summary>
        public short PalletDistributor
        {
            get { return palletDistributorValue; }
            set
            {
                if (value != palletDistributorValue)
                {
                    palletDistributorValue = value;
                    NotifyPropertyChanged("PalletDistributor");
                }
            }
        }

        private bool daySpecificValue;
        /// <summary>
        /// DaySpecific, TimeSpecific and SpecificWeekDay are stored independently, and no setter
        /// clears or checks one against another.
        /// </summary>
        public bool DaySpecific
        {
            get { return daySpecificValue; }
            set
            {
                if (value != daySpecificValue)
                {
                    daySpecificValue = value;
                    NotifyPropertyChanged("DaySpecific");
                }
            }
        }

        private bool timeSpecificValue;
        public bool TimeSpecific
        {
            get { return timeSpecificValue; }
            set
            {
                if (value != timeSpecificValue)
                {
                    timeSpecificValue = value;
                    NotifyPropertyChanged("TimeSpecific");
                }
            }
        }

        private short specificWeekDayValue;
        public short SpecificWeekDay
        {
            get { return specificWeekDayValue; }
            set
            {
                if (value != specificWeekDayValue)
                {
                    specificWeekDayValue = value;
                    NotifyPropertyChanged("SpecificWeekDay");
                }
            }
        }

        private bool allowBookinValue;
        public bool AllowBookin
        {
            get { return allowBookinValue; }
            set
            {
                if (value != allowBookinValue)
                {
                    allowBookinValue = value;
                    NotifyPropertyChanged("AllowBookin");
                }
            }
        }

        private string receiptDisplayValue;
        [MaxLength(2)]
        public string ReceiptDisplay
        {
            get { return receiptDisplayValue; }
            set
            {
                if (value != receiptDisplayValue)
                {
                    receiptDisplayValue = value;
                    NotifyPropertyChanged("ReceiptDisplay");
                }
            }
        }

        private short listOrderValue;
        /// <summary>
        /// This is a plain short, and nothing in this class sorts by it or keeps it unique.
        /// </summary>
        public short ListOrder
        {
            get { return listOrderValue; }
            set
            {
                if (value != listOrderValue)
                {
                    listOrderValue = value;
                    NotifyPropertyChanged("ListOrder");
                }
            }
        }

        /// <summary>
        /// It is not a database column. NotifyPropertyChanged sets it and nothing in this class
        /// clears it.
        /// </summary>
        [NotMapped]
        public bool HasChanges { get; set; }

        #region IEditableObject
        private ServiceSurcharge backupData;
        private bool inTxn;

        /// <summary>
        /// Keeps a copy of the values as they were when the edit began.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            // A repeated BeginEdit during an open edit keeps the first snapshot, so CancelEdit
            // still returns to the state before the whole edit.
            if (!inTxn)
            {
                // The backup goes through the constructor, whose region and type defaults are then
                // overwritten. Fields are copied straight across, so building it raises no events.
                backupData = new ServiceSurcharge();
                    backupData.regionValue = regionValue;
                    backupData.serviceCodeValue = serviceCodeValue;
                    backupData.serviceStatusValue = serviceStatusValue;
                    backupData.surchargeCodeValue = surchargeCodeValue;
                    backupData.shortTextValue = shortTextValue;
                    backupData.descriptionValue = descriptionValue;
                    backupData.isDeletedValue = isDeletedValue;
                    backupData.consignmentTypeValue = consignmentTypeValue;
                    backupData.palletDistributorValue = palletDistributorValue;
                    backupData.daySpecificValue = daySpecificValue;
                    backupData.timeSpecificValue = timeSpecificValue;
                    backupData.specificWeekDayValue = specificWeekDayValue;
                    backupData.allowBookinValue = allowBookinValue;
                    backupData.receiptDisplayValue = receiptDisplayValue;
                    backupData.listOrderValue = listOrderValue;
                inTxn = true;
            }
        }

        void IEditableObject.CancelEdit()
        {
            // Without an open edit there is no current snapshot to restore, so the call does
            // nothing.
            if (inTxn)
            {
                    // Direct field writes raise no PropertyChanged, so this method does not tell
                    // bound controls about the restored values, and HasChanges stays true if the
                    // edit set it.
                    regionValue = backupData.regionValue;
                    serviceCodeValue = backupData.serviceCodeValue;
                    serviceStatusValue = backupData.serviceStatusValue;
                    surchargeCodeValue = backupData.surchargeCodeValue;
                    shortTextValue = backupData.shortTextValue;
                    descriptionValue = backupData.descriptionValue;
                    isDeletedValue = backupData.isDeletedValue;
                    consignmentTypeValue = backupData.consignmentTypeValue;
                    palletDistributorValue = backupData.palletDistributorValue;
                    daySpecificValue = backupData.daySpecificValue;
                    timeSpecificValue = backupData.timeSpecificValue;
                    specificWeekDayValue = backupData.specificWeekDayValue;
                    allowBookinValue = backupData.allowBookinValue;
                    receiptDisplayValue = backupData.receiptDisplayValue;
                    listOrderValue = backupData.listOrderValue;
                inTxn = false;
            }
        }

        void IEditableObject.EndEdit()
        {
            // The snapshot stays in memory but is ignored afterwards, because both methods below
            // test inTxn first.
            inTxn = false;
        }

        /// <summary>
        /// True when the edit in progress has changed nothing since it began.
        /// </summary>
        public bool NoBeginChangesExist()
        {
            // False here means no open edit, not that a change was found.
            if (!inTxn || backupData == null)
                return false;
            // Object.Equals compares strings by text, so a code retyped with the same letters
            // counts as unchanged. Two nulls are equal, while null against an empty string counts
            // as a change.
            return Object.Equals(regionValue, backupData.regionValue) &&
                   Object.Equals(serviceCodeValue, backupData.serviceCodeValue) &&
                   Object.Equals(serviceStatusValue, backupData.serviceStatusValue) &&
                   Object.Equals(surchargeCodeValue, backupData.surchargeCodeValue) &&
                   Object.Equals(shortTextValue, backupData.shortTextValue) &&
                   Object.Equals(descriptionValue, backupData.descriptionValue) &&
                   Object.Equals(isDeletedValue, backupData.isDeletedValue) &&
                   Object.Equals(consignmentTypeValue, backupData.consignmentTypeValue) &&
                   Object.Equals(palletDistributorValue, backupData.palletDistributorValue) &&
                   Object.Equals(daySpecificValue, backupData.daySpecificValue) &&
                   Object.Equals(timeSpecificValue, backupData.timeSpecificValue) &&
                   Object.Equals(specificWeekDayValue, backupData.specificWeekDayValue) &&
                   Object.Equals(allowBookinValue, backupData.allowBookinValue) &&
                   Object.Equals(receiptDisplayValue, backupData.receiptDisplayValue) &&
                   Object.Equals(listOrderValue, backupData.listOrderValue);
        }

        /// <summary>
        /// True when isDeleted differs from the deleted flag the edit began with.
        /// </summary>
        public bool DeletedChanged(bool isDeleted)
        {
            // Example: in an edit that began with IsDeleted true, DeletedChanged(false) is true
            // and DeletedChanged(true) is false. Outside an edit it is always false.
            return inTxn && backupData != null && backupData.isDeletedValue != isDeleted;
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
                // HasChanges is set before the handlers run, so a handler already sees the record
                // as changed.
                HasChanges = true;
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
