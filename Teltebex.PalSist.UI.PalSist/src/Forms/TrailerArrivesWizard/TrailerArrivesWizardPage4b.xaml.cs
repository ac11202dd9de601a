/*
 * Code-behind for a wizard page whose constructor only loads the XAML-defined content, with no
 * other logic.
 */
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard
{
    /// <summary>
    /// Interaction logic for TrailerArrivesWizardPage4b.xaml
    /// </summary>
    public partial class TrailerArrivesWizardPage4b : Page
    {
        public TrailerArrivesWizardPage4b()
        {
            InitializeComponent();
        }
    }
}
