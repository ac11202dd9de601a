/*
 * Code-behind for a wizard page that only builds its XAML-defined content; it adds no handlers or
 * logic.
 */
namespace Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard
{
    using Teltebex.PalSist.Business.Model;
    using System.Windows;
    using System.Windows.Controls;

    public partial class TrailerArrivesWizardPage5 : System.Windows.Controls.Page
    {
        public TrailerArrivesWizardPage5()
        {
            this.InitializeComponent();
        }
    }
}
