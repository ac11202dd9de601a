/*
 * Resets the main window for the start of the wizard. On load, when a MainLauncherForm ancestor is
 * found, it hides the consignment admin buttons, the save, help, navigation and resize panels, the
 * finish button and the partial manifest save control, and sets the shared static saveCount back
 * to zero.
 */
using System.Windows;
using System.Windows.Controls;

using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.UI.PalSist.CustomClasses;
using Teltebex.PalSist.UI.PalSist.Commands;

namespace Teltebex.PalSist.UI.PalSist.Forms.CombinedWizard
{
    /// <summary>
    /// Interaction logic for StartPage.xaml
    /// </summary>
    public partial class StartPage : Page
    {
        public StartPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Function to run when the page has been loaded
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            MainLauncherForm mainWindow = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);

            // A page loaded outside a MainLauncherForm leaves everything unchanged instead of
            // failing.
            if (mainWindow != null)
            {
                mainWindow.consignmentAdminButtons.addConsignment.Visibility = Visibility.Collapsed;
                mainWindow.consignmentAdminButtons.deleteManifest.Visibility = Visibility.Collapsed;
                mainWindow.consignmentAdminButtons.completedTrailer.Visibility = Visibility.Collapsed;

                mainWindow.consignmentAdminButtons.addTrailerConsignment.Visibility = Visibility.Collapsed;
                mainWindow.consignmentAdminButtons.editTrailerConsignment.Visibility = Visibility.Collapsed;
                mainWindow.consignmentAdminButtons.deleteTrailerConsignment.Visibility = Visibility.Collapsed;

                mainWindow.saveButtons.Visibility = Visibility.Collapsed;
                mainWindow.helpButtons.Visibility = Visibility.Collapsed;
                mainWindow.navigationButtons.Visibility = Visibility.Collapsed;
                mainWindow.resizeControl.Visibility = Visibility.Collapsed;

                // Hidden rather than Collapsed, so the finish button keeps its layout space in the
                // wizard button bar.
                mainWindow.wizardButtons.finish.Visibility = Visibility.Hidden;

                mainWindow.savePartialManifests.Visibility = Visibility.Collapsed;
                // Static and therefore shared by the whole application; returning to the start
                // page resets it to zero.
                MainLauncherForm.saveCount = 0;
            }
        }
    }
}
