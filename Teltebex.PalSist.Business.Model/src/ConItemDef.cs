/*
 * Holds one pallet or parcel definition for binding in an editable list. Each property setter
 * raises PropertyChanged only on a real change, and then marks HasChanges. The IDataErrorInfo
 * indexer reports a missing description or a weight or dimension at or below zero. The
 * IEditableObject methods snapshot every field on BeginEdit and restore them on CancelEdit, and
 * NoBeginChangesExist and DeletedChanged read that snapshot. Those two give a meaningful answer
 * only between BeginEdit and EndEdit or CancelEdit. HasChanges turns true only once a handler is
 * attached, so a record filled before binding starts clean.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// A pallet or parcel definition (by ConItemDefType) with its weight and dimensions, offered
    /// when pallets are entered.
    /// </summary>
    public class ConItemDef : INotifyPropertyChanged, IDataErrorInfo, IEditableObject
    {
        /// <summary>
        /// The defaults leave Description empty, so a fresh definition fails validation until a
        /// description is typed. It starts editable and of the pallet type, whose enum value is
        /// cast because the type is stored as a short.
        /// </summary>
        public ConItemDef()
        {
            descriptionValue = String.Empty;
            isEditableValue = true;
            conItemDefTypeValue = (short)Model.ConItemDefType.Pallet;
        }

        /// <summary>
        /// This is the key only. It raises no change notification and BeginEdit does not copy it,
        /// so cancelling an edit never touches it.
        /// </summary>
        public int ConItemDefID { get; set; }

        private string descriptionValue;
        /// <summary>
        /// The length limit shapes the stored column; the setter below does not check it and
        /// accepts longer text.
        /// </summary>
        [MaxLength(50)]
        public string Description
        {
            get { return descriptionValue; }
            set
            {
                // The comparison keeps a repeated assignment of the same value from raising
                // PropertyChanged or setting HasChanges.
                if (value != descriptionValue)
                {
                    descriptionValue = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        private double weightValue;
        public double Weight
        {
            get { return weightValue; }
            set
            {
                // Doubles compare exactly here, so replacing 1.0 with 1.0000001 counts as a change
                // and marks the record.
                if (value != weightValue)
                {
                    weightValue = value;
                    NotifyPropertyChanged("Weight");
                }
            }
        }

        private double lengthValue;
        public double Length
        {
            get { return lengthValue; }
            set
            {
                if (value != lengthValue)
                {
                    lengthValue = value;
                    NotifyPropertyChanged("Length");
                }
            }
        }

        private double widthValue;
        public double Width
        {
            get { return widthValue; }
            set
            {
                if (value != widthValue)
                {
                    widthValue = value;
                    NotifyPropertyChanged("Width");
                }
            }
        }

        private double heightValue;
        public double Height
        {
            get { return heightValue; }
            set
            {
                if (value != heightValue)
                {
                    heightValue = value;
                    NotifyPropertyChanged("Height");
                }
            }
        }

        private bool isEditableValue;
        public bool IsEditable
        {
            get { return isEditableValue; }
            set
            {
                if (value != isEditableValue)
                {
                    isEditableValue = value;
                    NotifyPropertyChanged("IsEditable");
                }
            }
        }

        /// <summary>
        /// DeletedChanged compares a proposed value with this flag as it stood when the current
        /// edit began.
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

        /// <summary>
        /// This is a short holding a ConItemDefType value, and the setter accepts any short,
        /// including values outside the enum.
        /// </summary>
        private short conItemDefTypeValue;
        public short ConItemDefType
        {
            get { return conItemDefTypeValue; }
            set
            {
                if (value != conItemDefTypeValue)
                {
                    conItemDefTypeValue = value;
                    NotifyPropertyChanged("ConItemDefType");
                }
            }
        }

        /// <summary>
        /// It is not persisted. NotifyPropertyChanged sets it and nothing in this class clears it.
        /// </summary>
        [NotMapped]
        public bool HasChanges { get; set; }

        #region IDataErrorInfo
        /// <summary>
        /// Passing null runs every check at once, so Error holds all messages for the record,
        /// joined by line breaks.
        /// </summary>
        public string Error { get { return this[null]; } }

        /// <summary>
        /// A description and a weight and dimensions above zero are required.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string result = String.Empty;
                // Null is folded into empty so that both mean all properties. A name not listed
                // below matches no check and yields an empty string, which means valid.
                propertyName = propertyName ?? String.Empty;

                if ((propertyName == String.Empty || propertyName == "Description") && String.IsNullOrWhiteSpace(Description))
                    result += "Description required." + Environment.NewLine;
                // The test is at or below zero, so a negative value fails with the same message.
                // The four number checks share one wording, so the whole-record text does not say
                // which field is at fault.
                if ((propertyName == String.Empty || propertyName == "Weight") && Weight <= 0)
                    result += "Cannot be zero." + Environment.NewLine;
                if ((propertyName == String.Empty || propertyName == "Length") && Length <= 0)
                    result += "Cannot be zero." + Environment.NewLine;
                if ((propertyName == String.Empty || propertyName == "Width") && Width <= 0)
                    result += "Cannot be zero." + Environment.NewLine;
                if ((propertyName == String.Empty || propertyName == "Height") && Height <= 0)
                    result += "Cannot be zero." + Environment.NewLine;

                // Example: an empty Description and Weight 0, with the other values positive, give
                // "Description required.", a line break, then "Cannot be zero.". The trailing line
                // break is trimmed, and a single error comes back with none.
                return result.TrimEnd(new char[] { '\r', '\n' });
            }
        }
        #endregion

        #region IEditableObject
        private ConItemDef backupData;
        private bool inTxn;

        /// <summary>
        /// Keeps a copy of the values as they were when the edit began.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            // A second BeginEdit during an open edit is ignored, so the first snapshot survives.
            if (!inTxn)
            {
                // Fields are copied directly, bypassing the setters, so building the snapshot
                // raises no events; the ID and HasChanges are not part of it.
                backupData = new ConItemDef();
                    backupData.descriptionValue = descriptionValue;
                    backupData.weightValue = weightValue;
                    backupData.lengthValue = lengthValue;
                    backupData.widthValue = widthValue;
                    backupData.heightValue = heightValue;
                    backupData.isEditableValue = isEditableValue;
                    backupData.isDeletedValue = isDeletedValue;
                    backupData.conItemDefTypeValue = conItemDefTypeValue;
                inTxn = true;
            }
        }

        void IEditableObject.CancelEdit()
        {
            // Without an open edit there is no current snapshot to restore, so the call does
            // nothing.
            if (inTxn)
            {
                    // Restoring through the fields raises no PropertyChanged, so this method does
                    // not tell bound views about the reverted values. HasChanges keeps whatever
                    // the edit set.
                    descriptionValue = backupData.descriptionValue;
                    weightValue = backupData.weightValue;
                    lengthValue = backupData.lengthValue;
                    widthValue = backupData.widthValue;
                    heightValue = backupData.heightValue;
                    isEditableValue = backupData.isEditableValue;
                    isDeletedValue = backupData.isDeletedValue;
                    conItemDefTypeValue = backupData.conItemDefTypeValue;
                inTxn = false;
            }
        }

        void IEditableObject.EndEdit()
        {
            // Only the flag is cleared. The snapshot stays in memory but is ignored from now on,
            // because the methods below check inTxn first.
            inTxn = false;
        }

        /// <summary>
        /// True when the edit in progress has changed nothing since it began.
        /// </summary>
        public bool NoBeginChangesExist()
        {
            // Outside an edit this answers false, which reads as changes may exist, not as
            // unchanged.
            if (!inTxn || backupData == null)
                return false;
            // Object.Equals boxes each value and compares by value, so two null descriptions count
            // as equal and doubles must match exactly.
            return Object.Equals(descriptionValue, backupData.descriptionValue) &&
                   Object.Equals(weightValue, backupData.weightValue) &&
                   Object.Equals(lengthValue, backupData.lengthValue) &&
                   Object.Equals(widthValue, backupData.widthValue) &&
                   Object.Equals(heightValue, backupData.heightValue) &&
                   Object.Equals(isEditableValue, backupData.isEditableValue) &&
                   Object.Equals(isDeletedValue, backupData.isDeletedValue) &&
                   Object.Equals(conItemDefTypeValue, backupData.conItemDefTypeValue);
        }

        /// <summary>
        /// True when isDeleted differs from the deleted flag the edit began with.
        /// </summary>
        public bool DeletedChanged(bool isDeleted)
        {
            // Example: in an edit that began with IsDeleted false, DeletedChanged(true) is true
            // and DeletedChanged(false) is false. Outside an edit it is always false.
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
