/*
 * Code-behind for a wizard page holding an accounts grid: on load it makes sure a row is selected
 * and its first cell has keyboard focus, and it passes key presses on the grid to a shared helper
 * along with the host window's wizard buttons.
 */
namespace Teltebex.PalSist.UI.PalSist.Forms.ManifestWizard
{
    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Business.Services;
    using Teltebex.PalSist.UI.PalSist.Properties;
    using System.ServiceModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class ManifestWizardPage1 : System.Windows.Controls.Page
    {
        public ManifestWizardPage1()
        {
            this.InitializeComponent();
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // With no row selected (index -1), the first row is chosen so GetCell has a real row
            // to focus.
            if (this.dataGridAccounts.SelectedIndex < 0)
            {
                this.dataGridAccounts.SelectedIndex = 0;
            }
            DataGridCell cell = DataGridHelper.GetCell(this.dataGridAccounts, this.dataGridAccounts.SelectedIndex, 0);
            if (cell != null)
            {
                cell.Focus();
            }
            // Clears any application-wide cursor override so the normal cursor shows once the page
            // is up.
            Mouse.OverrideCursor = null;
        }

        private void dataGridAccounts_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            MainLauncherForm parentForm = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);
            EnterKeyTraversal.MoveOffGrid(sender, e, parentForm.wizardButtons);
        }
    }
}
