/*
 * Code-behind for a wizard page whose constructor only builds the XAML content, with no handlers
 * or logic added.
 */
namespace Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard
{
    using Teltebex.PalSist.Business.Model;
    using System.Windows;
    using System.Windows.Controls;

    public partial class TrailerArrivesWizardPage6 : System.Windows.Controls.Page
    {
        public TrailerArrivesWizardPage6()
        {
            this.InitializeComponent();
        }
    }
}
