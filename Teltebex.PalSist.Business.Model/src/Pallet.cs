/*
 * Models one pallet line of a consignment for data binding and Entity Framework mapping. Each
 * setter for quantity, weight, loading metre or a dimension runs calculatePallets, which derives
 * the weight per pallet and the Full, Half and Quarter counts, then rebuilds the parent
 * Consignment's totals from its non-new pallets and raises change events for the values that
 * moved. The indexer validates single properties for IDataErrorInfo, partly by asking the
 * Consignment for lift and weight errors. BeginEdit, CancelEdit and EndEdit keep a private
 * snapshot so an edit can be rolled back. They are explicit interface members, so callers reach
 * them only through IEditableObject.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace Teltebex.PalSist.Business.Model
{
    public class Pallet : INotifyPropertyChanged, IDataErrorInfo, IEditableObject
    {
        private short quantityValue;
        private double weightValue;
        private double loadingMetreValue;
        private double lengthValue;
        private double widthValue;
        private double heightValue;
        private string notesValue;
        /// <summary>
        /// Weight divided by quantity, kept up to date by calculatePallets and read-only from
        /// outside.
        /// </summary>
        private double weightPerPalletValue;

        /// <summary>
        /// Counts of full, half and quarter pallet places. From outside they are read-only; only
        /// calculatePallets, the constructors and CancelEdit write them.
        /// </summary>
        private short fullValue;
        private short halfValue;
        private short quarterValue;

        private bool isEditingValue;
        private bool isNewValue;

        /// <summary>
        /// The object and the ID are separate: neither setter updates the other, and validation
        /// checks only the ID.
        /// </summary>
        private ConItemDef ConItemDefValue;
        private int ConItemDefIDValue;

        /// <summary>
        /// Snapshot for IEditableObject, created on the first BeginEdit and replaced by EndEdit.
        /// </summary>
        private Pallet backupData;

        private int consignmentIDValue;

        /// <summary>
        /// True from BeginEdit until EndEdit or CancelEdit.
        /// </summary>
        private bool inTxn;

        /// <summary>
        /// The defaults agree with what calculatePallets would derive. Weight 1 over quantity 1 is
        /// 1 per pallet, at most 250, so a quarter. Height 0.8 leaves the height band unused, and
        /// ceil(0.8) and ceil(1.2 / 1.2) are both 1, so Quarter stays 1. ConItemDefID 1 keeps the
        /// pallet type check quiet.
        /// </summary>
        public Pallet()
        {
            quantityValue = 1;
            weightValue = 1;
            loadingMetreValue = 0.0;
            lengthValue = 1.2;
            widthValue = 0.8;
            heightValue = 0.8;
            notesValue = String.Empty;
            weightPerPalletValue = 1.0;
            fullValue = 0;
            halfValue = 0;
            quarterValue = 1;
            ConItemDefIDValue = 1;
            consignmentIDValue = 0;
        }
        /// <summary>
        /// Copies the stored values, derived counts included, without recalculating. PalletID,
        /// Consignment, the ConItemDef object, IsNew, HasChanges and the edit state are not copied,
        /// so they keep their defaults. A null argument throws NullReferenceException.
        /// </summary>
        public Pallet(Pallet previousPallet)
        {
            quantityValue = previousPallet.quantityValue;
            weightValue = previousPallet.weightValue;
            loadingMetreValue = previousPallet.loadingMetreValue;
            lengthValue = previousPallet.lengthValue;
            widthValue = previousPallet.widthValue;
            heightValue = previousPallet.heightValue;
            notesValue = previousPallet.notesValue;
            weightPerPalletValue = previousPallet.weightPerPalletValue;
            fullValue = previousPallet.fullValue;
            halfValue = previousPallet.halfValue;
            quarterValue = previousPallet.quarterValue;
            ConItemDefIDValue = previousPallet.ConItemDefIDValue;
            consignmentIDValue = previousPallet.consignmentIDValue;
        }

        public int PalletID { get; set; }

        public Int16 Quantity
        {
            get { return quantityValue; }
            set
            {
                // An unchanged value does nothing. Otherwise the counts are recalculated before
                // this property's own event, so any WeightPerPallet, Full, Half or Quarter events
                // reach listeners first; the other measured setters work the same way.
                if (value != quantityValue)
                {
                    quantityValue = value;
                    calculatePallets();
                    NotifyPropertyChanged("Quantity");
                    // Weight's error text passes Quantity to Consignment.WeightError, so a Weight
                    // event is raised too, letting bound views query that error again. It is
                    // skipped when Weight is zero, whose only error is the zero check.
                    if (Weight != 0)
                        NotifyPropertyChanged("Weight");
                }
            }
        }

        public double Weight
        {
            get { return weightValue; }
            set
            {
                if (value != weightValue)
                {
                    weightValue = value;
                    // A zero weight makes the weight per pallet zero, so both bands are skipped
                    // and the counts are zero unless a positive loading metre is set.
                    calculatePallets();
                    NotifyPropertyChanged("Weight");
                }
            }
        }

        public double LoadingMetre
        {
            get { return loadingMetreValue; }
            set
            {
                if (value != loadingMetreValue)
                {
                    loadingMetreValue = value;
                    // A positive loading metre makes the last stage of calculatePallets replace
                    // all earlier counts.
                    calculatePallets();
                    NotifyPropertyChanged("LoadingMetre");
                }
            }
        }

        public double Length
        {
            get { return lengthValue; }
            set
            {
                if (value != lengthValue)
                {
                    // Length over 1.2, rounded up, is one candidate for the count multiplier, and
                    // validation compares it with Width.
                    lengthValue = value;
                    calculatePallets();
                    NotifyPropertyChanged("Length");
                }
            }
        }
        public double Width
        {
            get { return widthValue; }
            set
            {
                if (value != widthValue)
                {
                    widthValue = value;
                    calculatePallets();
                    NotifyPropertyChanged("Width");
                }
            }
        }

        public double Height
        {
            get { return heightValue; }
            set
            {
                if (value != heightValue)
                {
                    // Height changes the counts only when it is above 0.8 and at most 2.6.
                    heightValue = value;
                    calculatePallets();
                    NotifyPropertyChanged("Height");
                }
            }
        }

        public String Notes
        {
            get { return notesValue; }
            set
            {
                if (value != notesValue)
                {
                    // Notes do not enter calculatePallets, so only the Notes event is raised.
                    notesValue = value;
                    NotifyPropertyChanged("Notes");
                }
            }
        }

        /// <summary>
        /// Change events for Full, Half and Quarter are raised only while the pallet has a
        /// Consignment.
        /// </summary>
        public Int16 Full
        {
            get { return fullValue; }
        }

        public Int16 Half
        {
            get { return halfValue; }
        }

        public Int16 Quarter
        {
            get { return quarterValue; }
        }

        /// <summary>
        /// Zero when Quantity is zero.
        /// </summary>
        public double WeightPerPallet
        {
            get { return weightPerPalletValue;}
        }

        /// <summary>
        /// Unlike the other setters, this one raises no change event, so it never sets HasChanges.
        /// The ForeignKey attribute ties it to the Consignment navigation property.
        /// </summary>
        [ForeignKey("Consignment")]
        public int ConsignmentID
        {
            get { return consignmentIDValue; }
            set
            {
                if (value != consignmentIDValue)
                {
                    consignmentIDValue = value;
                }
            }
        }

        /// <summary>
        /// While set, every recalculation rewrites this consignment's Weight, Lifts, Quarter, Half
        /// and Full totals.
        /// </summary>
        public virtual Consignment Consignment { get; set; }

        #region Helper Columns (Non-Mapped)

        /// <summary>
        /// NotMapped members are not stored in the database by Entity Framework.
        /// </summary>
        [NotMapped]
        public virtual ConItemDef ConItemDef
        {
            get { return this.ConItemDefValue; }
            set
            {
                if (!Object.Equals(this.ConItemDefValue, value))
                {
                    this.ConItemDefValue = value;
                    NotifyPropertyChanged("ConItemDef");
                }
            }
        }

        [NotMapped]
        public int ConItemDefID
        {
            get { return this.ConItemDefIDValue; }
            set
            {
                if (value != this.ConItemDefIDValue)
                {
                    this.ConItemDefIDValue = value;
                    NotifyPropertyChanged("ConItemDefID");
                }
            }
        }

        /// <summary>
        /// New pallets are left out of the consignment totals and skip the lifts check in
        /// validation. Changing this raises an event but never sets HasChanges.
        /// </summary>
        [NotMapped]
        public bool IsNew
        {
            get
            {
                return isNewValue;
            }
            set
            {
                if (value != isNewValue)
                {
                    isNewValue = value;
                    NotifyPropertyChanged("IsNew");
                }
            }
        }

        /// <summary>
        /// Not set by the edit methods here, and its event is excluded from HasChanges.
        /// </summary>
        [NotMapped]
        public bool IsEditing
        {
            get { return isEditingValue; }
            set
            {
                if (value != isEditingValue)
                {
                    isEditingValue = value;
                    NotifyPropertyChanged("IsEditing");
                }
            }
        }

        /// <summary>
        /// Set true by NotifyPropertyChanged on the first change event other than IsEditing or
        /// IsNew, and only while a handler is attached. Nothing here sets it back to false.
        /// </summary>
        [NotMapped]
        public bool HasChanges { get; set; }

        /// <summary>
        /// Repeated BeginEdit calls within one edit are ignored. The first edit creates the
        /// backup that each BeginEdit fills with a snapshot.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            if (!inTxn)
            {
                if (backupData == null)
                    backupData = new Pallet();
                backupData.quantityValue = quantityValue;
                backupData.weightValue = weightValue;
                backupData.loadingMetreValue = loadingMetreValue;
                backupData.lengthValue = lengthValue;
                backupData.widthValue = widthValue;
                backupData.heightValue = heightValue;
                backupData.notesValue = notesValue;
                backupData.weightPerPalletValue = weightPerPalletValue;
                backupData.fullValue = fullValue;
                backupData.halfValue = halfValue;
                backupData.quarterValue = quarterValue;
                // These go through the backup's own setters. Nothing subscribes to the backup, so
                // no events or HasChanges follow.
                backupData.ConItemDefID = this.ConItemDefID;
                backupData.ConItemDef = this.ConItemDef;
                inTxn = true;
            }
        }
        /// <summary>
        /// The measured values go back through their setters, so their change events fire and
        /// the counts and the consignment totals are worked out again; the derived values are
        /// then restored directly.
        /// </summary>
        void IEditableObject.CancelEdit()
        {
            // Without a prior BeginEdit this does nothing.
            if (inTxn)
            {
                if (backupData != null)
                {
                    Quantity = backupData.quantityValue;
                    Weight = backupData.weightValue;
                    LoadingMetre = backupData.loadingMetreValue;
                    Length = backupData.lengthValue;
                    Width = backupData.widthValue;
                    Height = backupData.heightValue;
                    Notes = backupData.notesValue;
                    // These are assigned after the setters above, because each of those setters
                    // reruns calculatePallets and would leave freshly computed counts in place.
                    weightPerPalletValue = backupData.weightPerPalletValue;
                    fullValue = backupData.fullValue;
                    halfValue = backupData.halfValue;
                    quarterValue = backupData.quarterValue;
                    this.ConItemDefID = backupData.ConItemDefID;
                    this.ConItemDef = backupData.ConItemDef;
                }
                // ConsignmentID is not in the snapshot, so a change to it survives CancelEdit.
                inTxn = false;
            }
        }
        void IEditableObject.EndEdit()
        {
            if (inTxn)
            {
                // Drops the snapshot. The next BeginEdit fills the new object again.
                backupData = new Pallet();
                inTxn = false;
            }
        }

        /// <summary>
        /// Passing null makes the indexer run every check, with the messages joined by new lines.
        /// </summary>
        public string Error
        {
            get { return this[null]; }
        }

        public string this[String propertyName]
        {
            get
            {
                String errorStatement = string.Empty;
                // Null and empty both mean check everything. An unknown name matches no block and
                // returns an empty string.
                propertyName = propertyName ?? string.Empty;

                if (propertyName == String.Empty || propertyName == "Quantity")
                {
                    // Lifts are checked against the consignment only for a saved pallet that has
                    // one.
                    if (Quantity == 0)
                        errorStatement += String.Format("Cannot be zero.{0}", System.Environment.NewLine);
                    else if (!IsNew && !Object.Equals(Consignment, null)) //we don't want to display this error every time that we valide
                        errorStatement += Consignment.LiftsError(Consignment.Lifts,Consignment.HideInitialErrors);
                }
                // Convert.ToInt32 rounds ties to the nearest even number, so a weight of 2.5 is
                // checked as 2.
                if (propertyName == String.Empty || propertyName == "Weight")
                {
                    if (Weight == 0)
                        errorStatement += String.Format("Cannot be zero.{0}", System.Environment.NewLine);
                    else if (!Object.Equals(Consignment, null))
                        errorStatement += Consignment.WeightError(Convert.ToInt32(Weight), Quantity, Full, Half, Quarter, Consignment.HideInitialErrors);
                        
                }
                // A width greater than the length is reported under both Length and Width, so
                // Error lists it twice: length 0.8 with width 1.2 gives two messages. A zero value
                // reports only the zero message for that property.
                if (propertyName == String.Empty || propertyName == "Length")
                {
                    if (Length == 0)
                        errorStatement += String.Format("Cannot be zero.{0}", System.Environment.NewLine);
                    else if (Width > Length)
                        errorStatement += String.Format("Width cannot be greater than length.{0}", System.Environment.NewLine);
                }
                if (propertyName == String.Empty || propertyName == "Width")
                {
                    if (Width == 0)
                        errorStatement += String.Format("Cannot be zero.{0}", System.Environment.NewLine);
                    else if (Width > Length)
                        errorStatement += String.Format("Width cannot be greater than length.{0}", System.Environment.NewLine);
                }
                if (propertyName == String.Empty || propertyName == "ConItemDefID")
                {
                    // ConItemDefID starts at 1, so this fires only after it is set to 0.
                    if (ConItemDefID == 0)
                        errorStatement += String.Format("Pallet type must be selected.{0}", System.Environment.NewLine);
                }

                // Removes the NewLine characters after the last message; the inner ones stay as
                // separators.
                return errorStatement.TrimEnd(new char[] { '\r', '\n' });
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // With no handler attached nothing is raised and HasChanges is left as it is.
            if (PropertyChanged != null)
            {
                if (!HasChanges && !info.Equals("IsEditing") && !info.Equals("IsNew"))
                    HasChanges = true;

                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        
        /// <summary>
        /// Derives the counts in stages, each of which may override the one before: a weight band
        /// and a height band, a size multiplier, a re-banding by weight per resulting pallet, and a
        /// loading-metre stage. It then totals the consignment. This pallet's values are written
        /// through fields, not setters, so it never calls itself again.
        /// </summary>
        private void calculatePallets()
        {
            //Save temporal values for full, half and quarter    
            double tempFull = fullValue;
            double tempHalf = halfValue;
            double tempQuarter = quarterValue;
            //Save temporal values for weight per pallet and loading metre
            double tempWeightPerPallet = weightPerPalletValue;
            double tempLoadingMetre = loadingMetreValue;

            //Calculate weight per pallet
            if (quantityValue != 0)
                weightPerPalletValue = weightValue / quantityValue;
            else
                weightPerPalletValue = 0;

            // Raised as soon as the value changes, before the counts are worked out.
            if (tempWeightPerPallet != weightPerPalletValue)
                NotifyPropertyChanged("WeightPerPallet");

            //Clean full, half and quarter
            fullValue = 0;
            halfValue = 0;
            quarterValue = 0;

            //Define if this calculations were made or not
            bool typeDone = false;
            bool areaDone = false;
            bool eligibleToCalculate = false;
            //Temporal values for full, half and quarter by weight per pallet
            Int16 quarterTypeValue = 0;
            Int16 halfTypeValue = 0;
            Int16 fullTypeValue = 0;
            //Type for this calculation
            Int16 typeValue = 0;
            //Temporal values for full, half and quarter by height
            Int16 quarterAreaValue = 0;
            Int16 halfAreaValue = 0;
            Int16 fullAreaValue = 0;
            //Type for this calculation
            Int16 areaValue = 0;
            //Values for square width and length
            Int16 squaredWidth = 0;
            Int16 squaredLength = 0;

            // A zero weight per pallet, width or length skips both bands. The counts then stay
            // zero unless the loading-metre stage sets them.
            if (weightPerPalletValue != 0.0 && widthValue != 0.0 && lengthValue != 0.0)
                eligibleToCalculate = true;

            if (eligibleToCalculate)
            {
                // The category number ranks the sizes: 1 for quarter, 2 for half, 3 for full.
                // Above 1200 per pallet no band matches and typeDone stays false. A negative
                // weight falls in the quarter band.
                if (weightPerPalletValue <= 250)
                {
                    quarterTypeValue = quantityValue;
                    typeValue = 1;
                    typeDone = true;
                }
                else if (weightPerPalletValue <= 500)
                {
                    halfTypeValue = quantityValue;
                    typeValue = 2;
                    typeDone = true;
                }
                else if (weightPerPalletValue <= 1200)
                {
                    fullTypeValue = quantityValue;
                    typeValue = 3;
                    typeDone = true;
                }
            }
            if (eligibleToCalculate && heightValue != 0.0)
            {
                // Only heights above 0.8 and up to 2.6 set areaDone. At 0.8 or below, or above
                // 2.6, the weight band decides alone.
                if (heightValue <= 0.8)
                {
                    quarterAreaValue = quantityValue;
                    areaValue = 1;
                }
                else if (heightValue <= 1.1)
                {
                    halfAreaValue = quantityValue;
                    areaValue = 2;
                    areaDone = true;
                }
                else if (heightValue <= 2.6)
                {
                    fullAreaValue = quantityValue;
                    areaValue = 3;
                    areaDone = true;
                }
            }

            if (typeDone && areaDone)
            {
                // When both bands apply, the larger category wins, and a tie goes to the weight
                // band. For example, 300 per pallet (half, 2) at height 2.0 (full, 3) puts all of
                // Quantity into Full.
                if (typeValue >= areaValue)
                {
                    quarterValue = quarterTypeValue;
                    halfValue = halfTypeValue;
                    fullValue = fullTypeValue;
                }
                else
                {
                    quarterValue = quarterAreaValue;
                    halfValue = halfAreaValue;
                    fullValue = fullAreaValue;
                }
            }
            else if (typeDone)
            {
                quarterValue = quarterTypeValue;
                halfValue = halfTypeValue;
                fullValue = fullTypeValue;
            }
            else if (areaDone)
            {
                quarterValue = quarterAreaValue;
                halfValue = halfAreaValue;
                fullValue = fullAreaValue;
            }

            // The multiplier is the larger of the width rounded up and the length over 1.2 rounded
            // up. The defaults 0.8 and 1.2 give 1 and 1; a length of 2.4 gives 2 and doubles each
            // count.
            squaredWidth = Convert.ToInt16(Math.Ceiling(widthValue));
            squaredLength = Convert.ToInt16(Math.Ceiling(lengthValue / 1.2));
            if (squaredWidth > squaredLength)
            {
                quarterValue *= squaredWidth;
                halfValue *= squaredWidth;
                fullValue *= squaredWidth;
            }
            else
            {
                quarterValue *= squaredLength;
                halfValue *= squaredLength;
                fullValue *= squaredLength;
            }

            double pallets = quarterValue + halfValue + fullValue;

            // Without a height band, all pallets are re-banded by the total weight over the
            // multiplied count and put into one size. For example, quantity 1, weight 600, length
            // 2.4 and height 0.8 give Full 1, doubled to 2; 600 over 2 is 300, so Half becomes 2
            // and Full 0. Above 1200 per resulting pallet the multiplied counts stay.
            if (weightValue > 0.0 && pallets > 0 && !areaDone)
            {
                double weightPerInternalPallet = weightValue / pallets;

                if (weightPerInternalPallet <= 250)
                {
                    quarterValue = (Int16)pallets;
                    halfValue = 0;
                    fullValue = 0;
                }
                else if (weightPerInternalPallet <= 500)
                {
                    quarterValue = 0;
                    halfValue = (Int16)pallets;
                    fullValue = 0;
                }
                else if (weightPerInternalPallet <= 1200)
                {
                    quarterValue = 0;
                    halfValue = 0;
                    fullValue = (Int16)pallets;
                }
            }

            // A positive loading metre overrides all the stages above. The count per size becomes
            // the per-pallet weight band times the number of 0.4 steps each pallet's share of the
            // loading metre covers. Example: quantity 10, weight 400 and loading metre 4.0 give 40
            // each, so quarter, and 0.4 each, so 1 step and Quarter = 10.
            if (loadingMetreValue > 0.0 && quantityValue > 0)
            {
                // Only one of the three is set below, so all must start at zero again after the
                // earlier stages.
                quarterTypeValue = 0; halfTypeValue = 0; fullTypeValue = 0;
                double loadingMetrePerPallet = loadingMetreValue / quantityValue;
                Int16 tempQuantityValue = 0;

                #region Type spliting

                if (weightPerPalletValue <= 250)
                {
                    quarterTypeValue = quantityValue;
                }
                else if (weightPerPalletValue <= 500)
                {
                    halfTypeValue = quantityValue;
                }
                else if (weightPerPalletValue <= 1200)
                {
                    fullTypeValue = quantityValue;
                }
                typeDone = true;
                #endregion

                #region Quantity Adjusting

                // Each band is 0.4 wide, and anything below 0.4 counts as one step. From 13.2 per
                // pallet upward no band matches, tempQuantityValue stays 0 and all three counts
                // become zero. The counts are also zero when the weight per pallet is above 1200.
                if (loadingMetrePerPallet < 0.4)
                {
                    loadingMetrePerPallet = 0.4;
                    tempQuantityValue = 1;
                }
                else if (loadingMetrePerPallet < 0.8)
                    tempQuantityValue = 1;
                else if (loadingMetrePerPallet < 1.2)
                    tempQuantityValue = 2;
                else if (loadingMetrePerPallet < 1.6)
                    tempQuantityValue = 3;
                else if (loadingMetrePerPallet < 2.0)
                    tempQuantityValue = 4;
                else if (loadingMetrePerPallet < 2.4)
                    tempQuantityValue = 5;
                else if (loadingMetrePerPallet < 2.8)
                    tempQuantityValue = 6;
                else if (loadingMetrePerPallet < 3.2)
                    tempQuantityValue = 7;
                else if (loadingMetrePerPallet < 3.6)
                    tempQuantityValue = 8;
                else if (loadingMetrePerPallet < 4.0)
                    tempQuantityValue = 9;
                else if (loadingMetrePerPallet < 4.4)
                    tempQuantityValue = 10;
                else if (loadingMetrePerPallet < 4.8)
                    tempQuantityValue = 11;
                else if (loadingMetrePerPallet < 5.2)
                    tempQuantityValue = 12;
                else if (loadingMetrePerPallet < 5.6)
                    tempQuantityValue = 13;
                else if (loadingMetrePerPallet < 6.0)
                    tempQuantityValue = 14;
                else if (loadingMetrePerPallet < 6.4)
                    tempQuantityValue = 15;
                else if (loadingMetrePerPallet < 6.8)
                    tempQuantityValue = 16;
                else if (loadingMetrePerPallet < 7.2)
                    tempQuantityValue = 17;
                else if (loadingMetrePerPallet < 7.6)
                    tempQuantityValue = 18;
                else if (loadingMetrePerPallet < 8.0)
                    tempQuantityValue = 19;
                else if (loadingMetrePerPallet < 8.4)
                    tempQuantityValue = 20;
                else if (loadingMetrePerPallet < 8.8)
                    tempQuantityValue = 21;
                else if (loadingMetrePerPallet < 9.2)
                    tempQuantityValue = 22;
                else if (loadingMetrePerPallet < 9.6)
                    tempQuantityValue = 23;
                else if (loadingMetrePerPallet < 10.0)
                    tempQuantityValue = 24;
                else if (loadingMetrePerPallet < 10.4)
                    tempQuantityValue = 25;
                else if (loadingMetrePerPallet < 10.8)
                    tempQuantityValue = 26;
                else if (loadingMetrePerPallet < 11.2)
                    tempQuantityValue = 27;
                else if (loadingMetrePerPallet < 11.6)
                    tempQuantityValue = 28;
                else if (loadingMetrePerPallet < 12.0)
                    tempQuantityValue = 29;
                else if (loadingMetrePerPallet < 12.4)
                    tempQuantityValue = 30;
                else if (loadingMetrePerPallet < 12.8)
                    tempQuantityValue = 31;
                else if (loadingMetrePerPallet < 13.2)
                    tempQuantityValue = 32;
                #endregion

                // Each product is cast to Int16, so in the default unchecked context a result
                // above 32767 wraps around.
                quarterValue = (Int16)(quarterTypeValue * tempQuantityValue);
                halfValue = (Int16)(halfTypeValue * tempQuantityValue);
                fullValue = (Int16)(fullTypeValue * tempQuantityValue);
            }
            #region set the truck capacity information

            // Without a Consignment the totals are skipped, and so are the Full, Half, Quarter and
            // LoadingMetre events.
            if (Consignment != null)
            {
                //set the initial value
                Consignment.Weight = Consignment.Lifts = Consignment.Quarter = Consignment.Half = Consignment.Full = 0;

                //read through the Consignment Pallets, updating the truck capacity information
                foreach (Pallet aPallet in Consignment.Pallets)
                {

                    // The totals are rebuilt from every pallet in Consignment.Pallets except new
                    // ones. They include this pallet only if it is in that collection.
                    if (!aPallet.IsNew)
                    {
                        Consignment.Quarter += aPallet.Quarter;
                        Consignment.Half += aPallet.Half;
                        Consignment.Full += aPallet.Full;
                        Consignment.Lifts += aPallet.Quantity;
                        // Each weight is cast to Int16 before it is added, so the fraction is
                        // dropped: 12.7 adds 12.
                        Consignment.Weight += (Int16)aPallet.Weight;
                    }

                }

                // Compared with the values saved on entry, so a recalculation that lands on the
                // same counts raises nothing.
                if (tempFull != fullValue)
                    NotifyPropertyChanged("Full");
                if (tempHalf != halfValue)
                    NotifyPropertyChanged("Half");
                if (tempQuarter != quarterValue)
                    NotifyPropertyChanged("Quarter");
                if (tempLoadingMetre != loadingMetreValue)
                    NotifyPropertyChanged("LoadingMetre");
            }

            #endregion        
        }
    }
}
