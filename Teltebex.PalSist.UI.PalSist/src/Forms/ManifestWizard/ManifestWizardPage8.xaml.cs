namespace Teltebex.PalSist.UI.PalSist.Forms.ManifestWizard
{
    /// <summary>
    /// Interaction logic for ManifestWizardPage8.xaml
    /// </summary>
    public partial class ManifestWizardPage8
    {
        /// <summary>
        /// InitializeComponent creates the account, receipt date and trailer text blocks and the
        /// consignment grid.
        /// </summary>
        public ManifestWizardPage8()
        {
            InitializeComponent();
        }

    }
}
