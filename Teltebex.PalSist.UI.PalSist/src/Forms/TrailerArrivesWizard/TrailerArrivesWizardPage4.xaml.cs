/*
 * Code-behind for a wizard page that, at construction, hides the search part of its collection and
 * delivery address controls, and collapses the bin request tab when PalletDistributor is 1.
 */
namespace Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard
{
    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Business.Services;
    using Teltebex.PalSist.UI.PalSist.Properties;
    using Teltebex.PalSist.UI.PalSist.CustomClasses;
    using Teltebex.PalSist.UI.PalSist.UserControls;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using Teltebex.PalSist.UI.PalSist.Validation;

    public partial class TrailerArrivesWizardPage4 : System.Windows.Controls.Page
    {
        public TrailerArrivesWizardPage4()
        {
            this.InitializeComponent();

            collectionAddress.HideSearch();
            deliveryAddress.HideSearch();

            // Any other PalletDistributor value leaves the tab's visibility as set in markup.
            if (Settings.Default.PalletDistributor == 1)
            {
                binRequestTab.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
