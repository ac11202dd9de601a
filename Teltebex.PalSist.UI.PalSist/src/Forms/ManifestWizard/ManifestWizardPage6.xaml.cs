namespace Teltebex.PalSist.UI.PalSist.Forms.ManifestWizard
{
    /// <summary>
    /// Interaction logic for ManifestWizardPage6.xaml
    /// </summary>
    public partial class ManifestWizardPage6
    {
        /// <summary>
        /// InitializeComponent creates the consignmentDetails control, so it must run before
        /// anything uses it.
        /// </summary>
        public ManifestWizardPage6()
        {
            InitializeComponent();
        }
    }
}
