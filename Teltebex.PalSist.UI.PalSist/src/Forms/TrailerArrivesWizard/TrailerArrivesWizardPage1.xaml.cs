/*
 * Code-behind for a wizard page listing accounts in a grid. On load it selects a row, focuses that
 * row's first cell and clears any cursor override, and Enter keys are passed to the hosting
 * window's wizard buttons.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard
{
    /// <summary>
    /// Interaction logic for TrailerArrivesWizardPage1.xaml
    /// </summary>
    public partial class TrailerArrivesWizardPage1 : Page
    {
        public TrailerArrivesWizardPage1()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (dataGridAccounts.SelectedIndex < 0)
                dataGridAccounts.SelectedIndex = 0;

            var cell = DataGridHelper.GetCell(dataGridAccounts, dataGridAccounts.SelectedIndex, 0);

            if (cell != null)
                cell.Focus();

            // Setting null returns the mouse pointer to each element's own cursor.
            Mouse.OverrideCursor = null;
        }

        private void dataGridAccounts_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var wizard = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);

            EnterKeyTraversal.MoveOffGrid(sender, e, wizard.wizardButtons);
        }
    }
}
