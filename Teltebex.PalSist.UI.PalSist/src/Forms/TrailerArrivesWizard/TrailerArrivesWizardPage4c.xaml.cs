/*
 * Code-behind for a wizard page that only loads its XAML-defined content and has no handlers of
 * its own.
 */
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard
{
    /// <summary>
    /// Interaction logic for TrailerArrivesWizardPage4c.xaml
    /// </summary>
    public partial class TrailerArrivesWizardPage4c : Page
    {
        public TrailerArrivesWizardPage4c()
        {
            InitializeComponent();
        }
    }
}
