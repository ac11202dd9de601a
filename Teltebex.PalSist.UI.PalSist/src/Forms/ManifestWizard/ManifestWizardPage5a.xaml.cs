/*
 * Code-behind for a wizard page that only builds its XAML-defined content in the constructor; it
 * adds no handlers or logic of its own.
 */
namespace Teltebex.PalSist.UI.PalSist.Forms.ManifestWizard
{
    using Teltebex.PalSist.UI.PalSist.Properties;
    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Business.Services;
    using System.ServiceModel;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ManifestWizardPage5a : System.Windows.Controls.Page
    {
        public ManifestWizardPage5a()
        {
            this.InitializeComponent();
        }
    }
}
