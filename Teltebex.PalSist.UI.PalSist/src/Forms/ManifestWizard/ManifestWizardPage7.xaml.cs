namespace Teltebex.PalSist.UI.PalSist.Forms.ManifestWizard
{
    /// <summary>
    /// Interaction logic for ManifestWizardPage7.xaml
    /// </summary>
    public partial class ManifestWizardPage7
    {
        /// <summary>
        /// InitializeComponent creates the timedDelivery control, so the field stays null until it
        /// has run.
        /// </summary>
        public ManifestWizardPage7()
        {
            InitializeComponent();
        }
    }
}
