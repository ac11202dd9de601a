using System;
using System.Linq;
using System.Windows;
using Teltebex.PalSist.Business.Model;
using System.Windows.Input;
using Teltebex.PalSist.Business.Services;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Threading;
using SHDocVw;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;

namespace Teltebex.PalSist.UI.PalSist.Forms
{
	/// <summary>
	/// Interaction logic for PalletDetailsPage.xaml
	/// </summary>
	public partial class PalletDetailsPage : Page
	{
		#region Attributes

		/// <summary>
		/// Static, so the value is shared by every page instance.
		/// </summary>
		private static decimal minLoadingMetre;

		public bool inhibitSelectionChanged { get; set; }

		#endregion

		#region Constructor

		public PalletDetailsPage()
		{
			this.InitializeComponent();
			
			// Insert code required on object creation below this point.
			ConItemDefService conItemDefService = new ConItemDefService();

			cboPalletDef.ItemsSource = conItemDefService.GetPalletDefs().Where(d => !d.IsDeleted).ToList();

			// One setting drives the label, the field and the grid column together, so they always
			// show or hide as a set.
			if (Properties.Settings.Default.LoadingMetre)
			{
				lblLoadingMetre.Visibility = System.Windows.Visibility.Visible;
				loadingMetre.Visibility = System.Windows.Visibility.Visible;
                palletDetailsUserControl.TxtColLoadingMetre.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				lblLoadingMetre.Visibility = System.Windows.Visibility.Collapsed;
				loadingMetre.Visibility = System.Windows.Visibility.Collapsed;
                palletDetailsUserControl.TxtColLoadingMetre.Visibility = System.Windows.Visibility.Collapsed;
			}

            palletDetailsUserControl.dataGridPalletDetails.PreviewKeyDown += new KeyEventHandler(dataGridPalletDetails_PreviewKeyDown);
            rbAddMode.IsChecked = true;
		}

		#endregion

		#region Events

		private void dataGridPalletDetails_PreviewKeyDown(object sender, KeyEventArgs e)
		{
            EnterKeyTraversal.MoveOffGrid(sender, e, null);
		}

		// maintain the totals at form level as nothing is passed back when navigating back to this form
		public void updateConsignmentTotals()
		{
			// Assumes the grid's items source yields a ListCollectionView; the cast throws
			// otherwise.
			ListCollectionView lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(palletDetailsUserControl.dataGridPalletDetails.ItemsSource);
			Consignment consignment = this.DataContext as Consignment;
			// Totals are rebuilt from zero each time, so calling this repeatedly never double
			// counts.
			consignment.Lifts = 0;
			consignment.Weight = 0;
			consignment.Quarter = 0;
			consignment.Half = 0;
			consignment.Full = 0;
			foreach (Pallet pallet in lcv)
			{
				// Skips the grid's placeholder row for a new item so it adds nothing to the
				// totals.
				if (!pallet.IsNew)
				{
					consignment.Lifts += pallet.Quantity;
					// Weight is cast to short, so a pallet weight beyond 32767 wraps.
					consignment.Weight += (short)pallet.Weight;
					consignment.Quarter += pallet.Quarter;
					consignment.Half += pallet.Half;
					consignment.Full += pallet.Full;
				}
			}
		}

		/// <summary>
		/// method to carry out calculations for each of the scenarios listed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void quantity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Value changes raised before the control loads are ignored.
			if (quantity.IsLoaded)
			{
				//# Pal Quantity, if Pal Length and Pal Width values are       
				//# defined and Pal Quantity larger than 0, then                  
				//# Linear Metre = Pal Lenght x Pal Width x Pal Quantity/2.40. 
				if (quantity.Value > 0 && length.Value != null && width.Value != null)
				{
					// Example: 2 x (1.2 x 1.0 / 2.4) = 1.0.
					decimal? value = quantity.Value * (length.Value * width.Value / 2.4M);
					minLoadingMetre = value.Value;
				}
				else
					minLoadingMetre = 0.4M;
			}
		}
        /// <summary>
        /// Method that runs when the pallet definition combo box has been made a selected.
        /// </summary>
        /// <param name="sender">The combo box.</param>
        /// <param name="e">The event arguments.</param>
		private void cboPalletDef_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			// inhibitSelectionChanged lets callers set the selection without overwriting the
			// dimensions.
			if (comboBox.IsLoaded && comboBox.SelectedItem != null && inhibitSelectionChanged == false)
			{
				// update the various dimensions against the newly selected pallet item
				length.Value = (decimal)((ConItemDef)comboBox.SelectedItem).Length;
				width.Value = (decimal)((ConItemDef)comboBox.SelectedItem).Width;
				height.Value = (decimal)((ConItemDef)comboBox.SelectedItem).Height;

				ListCollectionView lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(palletDetailsUserControl.dataGridPalletDetails.ItemsSource);
				if (!((ConItemDef)comboBox.SelectedItem).IsEditable) // only if the pal def is not editable
				{
					// cannot change Pallet dimensions
					length.IsEnabled = false;
					width.IsEnabled = false;
				}
				else
				{
					// only allow the changes if we are in add mode - this should be sufficient given our usage of the form
					if (lcv.IsEditingItem || lcv.IsAddingNew)
					{
						length.IsEnabled = true;
						width.IsEnabled = true;
					}
					else
					{
						length.IsEnabled = false;
						width.IsEnabled = false;
					}
				}
				// update row being editted or added
				if (lcv.IsEditingItem)
				{
					((Pallet)lcv.CurrentEditItem).ConItemDef = (ConItemDef)comboBox.SelectedItem;
				}
				if (lcv.IsAddingNew)
				{
					((Pallet)lcv.CurrentAddItem).ConItemDef = (ConItemDef)comboBox.SelectedItem;
				}
				
				// Refresh is only allowed outside an edit or add; calling it during one throws.
				if (!lcv.IsAddingNew && !lcv.IsEditingItem)
					lcv.Refresh();
			}
		}
        /// <summary>
        /// Method that assigns the selected pallet combo box item when the drop down is opened
        /// and a different selection is made.  The drop down needs to be closed first followed
        /// by the setting of the newly selected item.
        /// </summary>
        /// <param name="sender">The pallet combo box.</param>
        /// <param name="e">The event arguments.</param>
        private void cboPalletDef_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (cboPalletDef.IsDropDownOpen)
            {
                // Re-raises the click as MouseDown on the element under the mouse so the open
                // drop-down closes before the new item is set.
                if (cboPalletDef.IsMouseDirectlyOver)
                {
                    var firstVisualElement = e.OriginalSource as UIElement;
                    var secondVisualElement = new MouseButtonEventArgs(e.MouseDevice, 0, e.ChangedButton);
                    secondVisualElement.RoutedEvent = UIElement.MouseDownEvent;
                    firstVisualElement.RaiseEvent(secondVisualElement);
                }
            }
        }

        private void rbAddMode_Checked(object sender, RoutedEventArgs e)
		{
			palletDetailsUserControl.BackintoAddMode();
		}
		#endregion
	}
}
