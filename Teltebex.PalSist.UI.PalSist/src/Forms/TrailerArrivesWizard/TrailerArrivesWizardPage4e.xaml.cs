/*
 * Code-behind for a wizard page that only loads its XAML-defined content and has no handlers of
 * its own.
 */
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard
{
    /// <summary>
    /// Interaction logic for TrailerArrivesWizardPage4e.xaml
    /// </summary>
    public partial class TrailerArrivesWizardPage4e : Page
    {
        public TrailerArrivesWizardPage4e()
        {
            InitializeComponent();
        }
    }
}
