/*
 * Code-behind for a wizard page that lists manifests in a grid. The grid shows only manifests for
 * the account in the page's DataContext, and only those for one receipt date when a date is
 * picked. manifest_Filter decides which items show, and Page_Loaded and the date picker's change
 * handler refresh the grid's view so the filter runs again. Loading also selects and focuses a row
 * and enables the date picker from a saved setting. Enter-key traversal is handed to the hosting
 * window's wizard buttons.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Teltebex.PalSist.UI.PalSist.Forms.InboundReceiptWizard
{
    /// <summary>
    /// Interaction logic for InboundReceiptWizardPage2.xaml
    /// </summary>
    public partial class InboundReceiptWizardPage2 : Page
    {
        public InboundReceiptWizardPage2()
        {
            InitializeComponent();

            // The tooltip already set on receiptDate is kept and placed after a new first line, so
            // both texts show.
            var sb = new System.Text.StringBuilder();
            sb.Append("Filter a specific Receipt Date");
            sb.Append(Environment.NewLine + receiptDate.ToolTip);

            receiptDate.ToolTip = sb.ToString();
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var manifests = CollectionViewSource.GetDefaultView(dataGridManifests.ItemsSource);
            manifests.Refresh();

            // With no selection, row zero is chosen so focus has a target; the null check below
            // covers a row that isn't found.
            if (dataGridManifests.SelectedIndex == -1)
                dataGridManifests.SelectedIndex = 0;

            var row = DataGridHelper.GetRow(this.dataGridManifests, dataGridManifests.SelectedIndex);

            if (row != null)
                row.Focus();

            receiptDate.IsEnabled = Properties.Settings.Default.Wiz3SelectFromReceiptDate;
        }

        private void manifest_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            Business.Model.Account account = (Business.Model.Account)this.DataContext;

            Business.Model.Manifest manifest = e.Item as Business.Model.Manifest;
            // With a date picked, a manifest must match both the account and the exact Receipt
            // value; without one, only the account must match. Anything that is not a Manifest is
            // rejected.
            if (receiptDate.SelectedDate != null)
            {
                if (manifest != null && account != null && manifest.Receipt == receiptDate.SelectedDate && account.AccountID == manifest.AccountID)
                    e.Accepted = true;
                else
                    e.Accepted = false;
            }
            else
            {
                if (manifest != null && this.DataContext != null && account.AccountID == manifest.AccountID)
                    e.Accepted = true;
                else
                    e.Accepted = false;
            }
        }

        private void receiptDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            var manifests = CollectionViewSource.GetDefaultView(dataGridManifests.ItemsSource);
            manifests.Refresh();
        }

        private void dataGridManifests_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var wizard = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);
            EnterKeyTraversal.MoveOffGrid(sender, e, wizard.wizardButtons);
        }

        private void receiptDate_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var datepicker = sender as CustomClasses.cDatePicker;
            var datepickerTextBox = VisualTreeHelpers.FindChild<System.Windows.Controls.Primitives.DatePickerTextBox>(datepicker);

            if (datepickerTextBox == null) return;

            var watermark = datepickerTextBox.Template.FindName("PART_Watermark", datepickerTextBox) as ContentControl;

            if (watermark == null) return;

            watermark.Content = "Click icon->";
        }
    }
}
