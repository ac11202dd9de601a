/*
 * Code-behind for a wizard page whose constructor only loads the XAML-defined content, with no
 * other logic.
 */
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard
{
    /// <summary>
    /// Interaction logic for TrailerArrivesWizardPage4d.xaml
    /// </summary>
    public partial class TrailerArrivesWizardPage4d : Page
    {
        public TrailerArrivesWizardPage4d()
        {
            InitializeComponent();
        }
    }
}
