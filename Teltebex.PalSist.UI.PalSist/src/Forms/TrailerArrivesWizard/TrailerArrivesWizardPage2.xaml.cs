/*
 * Code-behind for a wizard page that lists the current account's manifests in a grid, optionally
 * narrowed to one receipt date. manifest_Filter is the filter handler of the grid's collection
 * view source. Page_Loaded and receiptDate_SelectedDateChanged refresh the view so the filter runs
 * again. Loading also selects and focuses a row and enables the date picker according to
 * SelectFromReceiptDate.
 */
namespace Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard
{
    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Business.Services;
    using Teltebex.PalSist.UI.PalSist.Properties;
    using Teltebex.PalSist.UI.PalSist.CustomClasses;
    using System;
    using System.ServiceModel;
    using System.Media;
    using System.Text;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using Teltebex.PalSist.UI.PalSist.Validation;

    public partial class TrailerArrivesWizardPage2 : System.Windows.Controls.Page
    {
        public TrailerArrivesWizardPage2()
        {
            this.InitializeComponent();

            // Prepends a line to the tooltip given in markup; when that tooltip is null, the
            // result is just the first line plus a line break.
            StringBuilder toolTip = new StringBuilder();
            toolTip.Append("Filter a specific Receipt Date");
            toolTip.Append(Environment.NewLine + receiptDate.ToolTip);
            receiptDate.ToolTip = toolTip.ToString();
            
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Apply changes to the filter
            CollectionViewSource.GetDefaultView(this.dataGridManifests.ItemsSource).Refresh();

            if (this.dataGridManifests.SelectedIndex < 0)
            {
                this.dataGridManifests.SelectedIndex = 0;
            }
            DataGridCell cell = DataGridHelper.GetCell(this.dataGridManifests, this.dataGridManifests.SelectedIndex, 0);
            if (cell != null)
            {
                cell.Focus();
            }

            // The picker's enabled state is reapplied on every load, so a change to
            // SelectFromReceiptDate shows the next time the page is loaded.
            if (Settings.Default.SelectFromReceiptDate == false)
            {
                receiptDate.IsEnabled = false;
            }
            else
            {
                receiptDate.IsEnabled = true;
            }
        }

        private void manifest_Filter(object sender, FilterEventArgs e)
        {
            // The DataContext is taken to be the selected Account; an item that is not a Manifest
            // casts to null and is rejected.
            Manifest manifest = e.Item as Manifest;

            // Account is selected and Receipt Date is not selected.
            if (receiptDate.SelectedDate == null)
            {
                if (manifest != null && this.DataContext != null &&
                    // show only Account's manifests
                    ((Account)this.DataContext).AccountID == manifest.AccountID &&
                    // avoid showing the deleted ones
                    !manifest.IsDeleted)
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
            // Account & Receipt Date are selected. Filter by ReceiptDate too.
            else
            {
                // Receipt is compared with the picked date as a whole DateTime value, time of day
                // included.
                if (manifest != null && manifest.Receipt == receiptDate.SelectedDate &&
                    // show only Account's manifests
                    ((Account)this.DataContext).AccountID == manifest.AccountID &&
                    // avoid showing the deleted ones
                    !manifest.IsDeleted)
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }

        private void receiptDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Apply changes to the filter
            CollectionViewSource.GetDefaultView(this.dataGridManifests.ItemsSource).Refresh();
        }

        private void dataGridManifests_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key handling is passed to a shared helper together with the host window's wizard
            // buttons, as on the manifest wizard's accounts page.
            MainLauncherForm parentForm = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);
            EnterKeyTraversal.MoveOffGrid(sender, e, parentForm.wizardButtons);
        }

        private void receiptDate_Loaded(object sender, RoutedEventArgs e)
        {
            cDatePicker cDatePicker = sender as cDatePicker;
            // Sets the empty-date watermark from the DatePickerTextBox template; if the text box
            // or its PART_Watermark part is not found, the default watermark stays.
            var textBox = VisualTreeHelpers.FindChild<DatePickerTextBox>(cDatePicker);

            if (textBox == null) return;

            ContentControl watermarkControl = textBox.Template.FindName("PART_Watermark", textBox) as ContentControl;

            if (watermarkControl == null) return;

            watermarkControl.Content = "Click icon->";
        }
    }
}
