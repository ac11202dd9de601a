/*
 * Code-behind for a wizard page whose user control shows consignments in a grid:
 * Consignment_Filter keeps non-deleted consignments while the page has a DataContext, and loading
 * selects and focuses a row.
 */
namespace Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard
{
    using Teltebex.PalSist.Business.Model;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Teltebex.PalSist.UI.PalSist.CustomClasses;

    public partial class TrailerArrivesWizardPage3 : System.Windows.Controls.Page
    {
        public TrailerArrivesWizardPage3()
        {
            this.InitializeComponent();
        }

        private void Consignment_Filter(object sender, FilterEventArgs e)
        {
            Consignment consignment = e.Item as Consignment;

            if (consignment != null && this.DataContext != null && !consignment.IsDeleted)
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            int selectedRow;

            // With no selection the last row is chosen; an empty grid gives Count - 1 = -1, which
            // means no selection.
            if (userControl.dataGridConsignments.SelectedIndex  < 0)
            {
                userControl.dataGridConsignments.SelectedIndex = userControl.dataGridConsignments.Items.Count - 1;
            }

            // The index is read before Items.Refresh, so the focused cell is on the row chosen
            // above.
            selectedRow = userControl.dataGridConsignments.SelectedIndex;
            userControl.dataGridConsignments.Items.Refresh();
            DataGridCell cell = DataGridHelper.GetCell(userControl.dataGridConsignments, selectedRow, 0);
            if (cell != null)
            {
                cell.Focus();
            }
        }
    }
}
