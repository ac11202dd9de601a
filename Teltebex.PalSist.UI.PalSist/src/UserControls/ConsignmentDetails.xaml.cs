/*
 * Code-behind for a WPF user control that edits a Consignment bound as its DataContext. On load it
 * chooses which fields to show from the PalletDistributor setting and can force first validation
 * on the number and lifts fields. Service and surcharge combo boxes drive each other: changing the
 * service refilters the surcharge view, and picking a surcharge stores it on the consignment and
 * sets whether the book-in and specify-date checkboxes are enabled. The number text box commits
 * its binding on edits, Enter and focus loss, and caps its text at 20 characters. The pallet
 * spinners push their values to their bindings and then recolour and retag the weight fields when
 * weight exceeds the limit computed for the current mode.
 */
#region Usings

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.UI.PalSist.CustomClasses;
using Teltebex.PalSist.UI.PalSist.Properties;

#endregion

namespace Teltebex.PalSist.UI.PalSist.UserControls {
    /// <summary>
    ///     Interaction logic for ConsignmentDetails.xaml
    /// </summary>
    public partial class ConsignmentDetails {
        /// <summary>
        /// Base Tag texts for the weight, lifts and total fields; the warning logic puts a warning
        /// line before these and restores them when the warning clears.
        /// </summary>
        private const string spinWeightTag = "Total consignment weight.";
        private const string spinLiftsTag = "Total number of lifts for the consignment.";
        private const string totalTag = "Total Lifts (automatically calculated)";

        /// <summary>
        ///     Constructor
        /// </summary>
        public ConsignmentDetails() {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once per load, so it is where initial validation, the Booked In With visibility and
        /// the per-mode field layout are set up.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            //The first time all the bindings are evaluated in text fields all the rules are run, which can cause validation errors which show immeadiately 
            //HideInitialErrors setting is for hiding any validation errors caused by the first time all bindings are evaluated
            //Done here as this is the only method called one time only for a whole loaded page.

            if (!Settings.Default.HideInitialErrors) {
                //hack to do a validation initially
                if (string.IsNullOrEmpty(number.Text.ToString())) {
                    // Pushing the empty text to the source runs the binding's validation rules
                    // now, so the empty-number error shows before the user types.
                    number.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
            }
            if (!Settings.Default.HideInitialErrors) {
                // A lifts value of exactly 0 is pushed to the source for the same reason, so its
                // validation result shows at load.
                if (spinLifts.Value == 0)
                    if (spinLifts.Value != null)
                        spinLifts.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).UpdateSource();
            }

            //Hides Booked In With if the account does not have that function on.
            Consignment cons = DataContext as Consignment;
            // Needs a Consignment DataContext with its Manifest and Account reachable; if the
            // DataContext is not a Consignment, both Booked In With controls stay visible.
            if (cons != null && !cons.Manifest.Account.BookedInWithEnable) {
                lblBookedInWith.Visibility = Visibility.Collapsed;
                bookedInWith.Visibility = Visibility.Collapsed;
            }

            // With PalletDistributor at 0, insurance, required lifts and delivery depot are shown,
            // and the over-size pallet, pallet type and restricted access controls are hidden.
            if (Settings.Default.PalletDistributor == 0) {
                lblInsuranceCover.Visibility = Visibility.Visible;
                insurance.Visibility = Visibility.Visible;
                reqLifts.Visibility = Visibility.Visible;
                spinLifts.Visibility = Visibility.Visible;
                osPallets.Visibility = Visibility.Collapsed;
                lblDeliveryDepot.Visibility = Visibility.Visible;
                iudDeliveryDepot.Visibility = Visibility.Visible;
                lblPalletType.Visibility = Visibility.Collapsed;
                cboPalletType.Visibility = Visibility.Collapsed;
                chkRestrictedAccess.Visibility = Visibility.Collapsed;
                lblOsPallets.Visibility = Visibility.Collapsed;
            } else {
                // Any other PalletDistributor value gives the opposite layout: it relabels the
                // total as lifts, swaps the quarter and half tooltips for other resources, and
                // hides service selection.
                lblInsuranceCover.Visibility = Visibility.Collapsed;
                insurance.Visibility = Visibility.Collapsed;
                stkpTotalSpaces.ToolTip = totalTag;
                total.Tag = totalTag;
                lblTotalSpaces.Content = "Total Lifts";

                chkHandball.Visibility = Visibility.Collapsed;

                splLifts.Visibility = Visibility.Collapsed;

                spinQuarter.ToolTip = FindResource("quarterPalletPall-ExToolTip");
                spinHalf.ToolTip = FindResource("halfPalletPall-ExToolTip");

                stkpService.Visibility = Visibility.Collapsed;
                cboService.Visibility = Visibility.Collapsed;
                // Sets the dimensions panel's enabled state from the osPallets value as it is at
                // load, because osPallets_ValueChanged only runs on later changes.
                osDimensions();

                // Picks the service at index 1 even though the service combo is hidden in this
                // layout, so a service is still selected for the surcharge filter.
                cboService.SelectedIndex = 1;
                reqLifts.Visibility = Visibility.Collapsed;
                spinLifts.Visibility = Visibility.Collapsed;
                osPallets.Visibility = Visibility.Visible;
                lblDeliveryDepot.Visibility = Visibility.Collapsed;
                iudDeliveryDepot.Visibility = Visibility.Collapsed;
                lblPalletType.Visibility = Visibility.Visible;
                cboPalletType.Visibility = Visibility.Visible;
                chkRestrictedAccess.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only acts once the combo is loaded and has a selection. It refreshes the view so
        /// cvsSurcharge_Filter runs again against the new service, selects the first surcharge that
        /// remains, and clears both checkboxes.
        /// </summary>
        private void cboService_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var cb = sender as ComboBox;
            var cvsSurcharge = (CollectionViewSource)Resources["cvsSurcharge"];
            if (cvsSurcharge != null) {
                if (cb.IsLoaded && cb.SelectedItem != null) {
                    cvsSurcharge.View.Refresh();
                    cboSurcharge.SelectedIndex = 0;
                    bINRequest.IsChecked = false;
                    specifyDelDate.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The IsLoaded check keeps selection changes that happen before the control is loaded from
        /// writing to the consignment.
        /// </summary>
        private void cboSurcharge_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var cb = sender as ComboBox;

            if (cb.SelectedItem != null && cboSurcharge.IsLoaded) {
                var ss = (ServiceSurcharge)cb.SelectedItem;
                // Passing true makes BinSpecDelDate clear both checkboxes, because the old choices
                // may not apply to the new surcharge.
                BinSpecDelDate(ss, true);
            }
        }

        /// <summary>
        /// Keeps a surcharge only when its ServiceStatus equals the selected service. The selected
        /// item is unboxed as a short, and with no service selected every item is rejected.
        /// </summary>
        private void cvsSurcharge_Filter(object sender, FilterEventArgs e) {
            var surcharge = e.Item as ServiceSurcharge;

            if (surcharge != null && cboService.SelectedItem != null && surcharge.ServiceStatus == (short)cboService.SelectedItem) {
                e.Accepted = true;
            } else {
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Stores the surcharge on the bound consignment, then enables the book-in and specify-date
        /// checkboxes from it. With changeUpdate false, as callers may pass, the current checked
        /// states are kept.
        /// </summary>
        public void BinSpecDelDate(ServiceSurcharge ss, bool changeUpdate) {
            var consignment = (Consignment)DataContext;

            consignment.ServiceSurcharge = ss;

            // With PalletDistributor at 1, the surcharge's AllowBookin and DaySpecific flags
            // control each checkbox on its own.
            if (Settings.Default.PalletDistributor == 1) {
                if (ss.AllowBookin) {
                    bINRequest.IsEnabled = true;
                } else {
                    bINRequest.IsEnabled = false;
                }

                if (ss.DaySpecific) {
                    specifyDelDate.IsEnabled = true;
                } else {
                    specifyDelDate.IsEnabled = false;
                }


                if (changeUpdate) {
                    bINRequest.IsChecked = false;
                    specifyDelDate.IsChecked = false;
                }
            } else {
                // In the other mode both checkboxes depend on the surcharge's ShortText containing
                // ECON or ECAM; for example, a ShortText of ECAM2 enables both, and anything
                // without either substring disables both.
                if (ss.ShortText.Contains("ECON") || ss.ShortText.Contains("ECAM")) {
                    specifyDelDate.IsEnabled = true;
                    bINRequest.IsEnabled = true;
                } else {
                    specifyDelDate.IsEnabled = false;
                    bINRequest.IsEnabled = false;
                }

                if (changeUpdate) {
                    bINRequest.IsChecked = false;
                    specifyDelDate.IsChecked = false;
                }
            }
        }

        #region Event Handlers

        #region TextBox

        /// <summary>
        /// Enter commits the number to its source and moves focus forward only when the binding
        /// then has no validation error, so an invalid number keeps focus. Down and Up move focus
        /// next or previous without committing.
        /// </summary>
        private void number_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                e.Handled = true;
                var txtBox = sender as cTextBox;
                BindingExpression binding = txtBox.GetBindingExpression(TextBox.TextProperty);
                binding.UpdateSource();
                if (binding.HasError) {
                } else {
                    var ue = e.OriginalSource as FrameworkElement;
                    ue.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            } else if (e.Key == Key.Down) {
                var ue = e.OriginalSource as FrameworkElement;
                ue.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            } else if (e.Key == Key.Up) {
                var ue = e.OriginalSource as FrameworkElement;
                ue.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            }
        }

        /// <summary>
        /// Commits every edit to the source and caps the text at 20 characters. For example, a
        /// 21-character paste is cut to its first 20 characters and the caret is put at the end.
        /// </summary>
        private void number_TextChanged(object sender, TextChangedEventArgs e) {
            //http://www.codeproject.com/Tips/29980/Limit-the-Number-of-Characters-Entered-in-a-Textb.aspx

            var txtBox = sender as cTextBox;

            BindingExpression binding = txtBox.GetBindingExpression(TextBox.TextProperty);

            // Setting Text below raises this handler again; CharRemoved marks that re-entrant
            // call, which skips the update and resets the flag so the next real edit is handled
            // normally.
            if (!txtBox.CharRemoved) {
                binding.UpdateSource();

                if (txtBox.Text.Length > 20)
                {
                    txtBox.CharRemoved = true;
                    txtBox.Text = txtBox.Text.Substring(0, 20);
                    txtBox.Select(txtBox.Text.Length, 0);
                }
            } else {
                txtBox.CharRemoved = false;
            }
        }

        /// <summary>
        /// Commits the text when focus leaves the field.
        /// </summary>
        private void number_LostFocus(object sender, RoutedEventArgs e) {
            var txtBox = sender as cTextBox;
            BindingExpression binding = txtBox.GetBindingExpression(TextBox.TextProperty);

            binding.UpdateSource();
        }

        #endregion

        #region IntegerUpDown

        private void spinWeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            palletWeightCalcHelper();
        }

        private void spinFull_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            palletWeightCalcHelper();
        }

        private void spinHalf_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            palletWeightCalcHelper();
        }

        private void spinQuarter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            palletWeightCalcHelper();
        }

        /// <summary>
        /// Pushes all four spinner values to their bound sources before the warning check, so the
        /// sources hold the current values whatever spinner changed.
        /// </summary>
        private void palletWeightCalcHelper() {
            spinWeight.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).UpdateSource();
            spinFull.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).UpdateSource();
            spinHalf.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).UpdateSource();
            spinQuarter.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).UpdateSource();

            weightWarningHelper();
        }

        /// <summary>
        /// Recolours the weight field and its partner field yellow, and puts a warning line in
        /// their Tags, when the weight is over the limit for the current PalletDistributor mode;
        /// otherwise it resets them to white and the base Tags.
        /// </summary>
        private void weightWarningHelper() {
            if (Settings.Default.PalletDistributor == 1) {
                if (!string.IsNullOrEmpty(total.Text)) {
                    double lifts = 0;
                    // Text that does not parse leaves lifts at 0, which falls to the reset branch
                    // below, as an empty total does.
                    double.TryParse(total.Text, out lifts);
                    // A cleared weight spinner counts as 0, which never exceeds the limit.
                    int weight = spinWeight.Value ?? 0;

                    if (lifts > 0) {
                        double weightPerPallet = weight;

                        // The limit is 1200 per full pallet plus the Consignment half and quarter
                        // limits per half and quarter pallet; a null or non-positive count adds
                        // nothing. For example, 2 full, 0 half and 0 quarter give 2400, so a
                        // weight of 2500 is flagged.
                        int? rawWeight = ((spinFull.Value != null && spinFull.Value > 0) ? 1200 * spinFull.Value : 0)
                            + ((spinHalf.Value != null && spinHalf.Value > 0) ? Consignment.HalfPalletWeightLimit * spinHalf.Value : 0);
                        int? defWeight = rawWeight + ((spinQuarter.Value != null && spinQuarter.Value > 0) ? Consignment.QuarterPalletWeightLimit * spinQuarter.Value : 0);

                        double? weightLimit = defWeight;

                        if (weightPerPallet > weightLimit) {
                            spinWeight.Background = Brushes.Yellow;
                            total.Background = Brushes.Yellow;
                            spinWeight.Tag = "Warning: Consignment weight per number of pallet lifts exceeded." + Environment.NewLine + spinWeightTag;
                            total.Tag = "Warning: Consignment weight per number of pallet lifts exceeded." + Environment.NewLine + totalTag;
                        } else {
                            spinWeight.Background = Brushes.White;
                            total.Background = Brushes.White;
                            spinWeight.Tag = spinWeightTag;
                            total.Tag = totalTag;
                        }
                    } else {
                        spinWeight.Background = Brushes.White;
                        total.Background = Brushes.White;
                        spinWeight.Tag = spinWeightTag;
                        total.Tag = totalTag;
                    }
                } else {
                    spinWeight.Background = Brushes.White;
                    total.Background = Brushes.White;
                    spinWeight.Tag = spinWeightTag;
                    total.Tag = totalTag;
                }
            } else {
                // In this mode the check is per lift and the lifts spinner is the partner field,
                // not the total.
                if (spinLifts.Value > 0) {
                    // This is integer division, and a null weight gives null, which compares as
                    // not over the limit. For example, 2401 over 2 lifts gives 1200 and is not
                    // flagged, while 2402 over 2 lifts gives 1201 and is.
                    int? weightPerPallet = spinWeight.Value / spinLifts.Value;

                    if (weightPerPallet > 1200) {
                        spinWeight.Background = Brushes.Yellow;
                        spinLifts.Background = Brushes.Yellow;
                        spinWeight.Tag = "Warning: Consignment weight per number of pallet lifts exceeded." + Environment.NewLine + spinWeightTag;
                        spinLifts.Tag = "Warning: Consignment weight per number of pallet lifts exceeded." + Environment.NewLine + spinLiftsTag;
                    } else {
                        spinWeight.Background = Brushes.White;
                        spinLifts.Background = Brushes.White;
                        spinWeight.Tag = spinWeightTag;
                        spinLifts.Tag = spinLiftsTag;
                    }
                } else {
                    spinWeight.Background = Brushes.White;
                    spinLifts.Background = Brushes.White;
                    spinWeight.Tag = spinWeightTag;
                    spinLifts.Tag = spinLiftsTag;
                }
            }
        }

        private void spinLifts_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            weightWarningHelper();
        }

        private void osPallets_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            osDimensions();
        }

        /// <summary>
        /// Enables the over-size pallet dimensions panel only while the osPallets count is above 0;
        /// a null count compares as false and disables it.
        /// </summary>
        private void osDimensions() {
            if (osPallets.Value > 0)
                stkpOsPalletDimensions.IsEnabled = true;
            else
                stkpOsPalletDimensions.IsEnabled = false;
        }

        #endregion

        #endregion
    }
}
