namespace Teltebex.PalSist.UI.PalSist.Forms.ManifestWizard
{
    /// <summary>
    /// Interaction logic for ManifestWizardPage7a.xaml
    /// </summary>
    public partial class ManifestWizardPage7a
    {
        /// <summary>
        /// InitializeComponent creates the binRequest control, so it must run before any access to
        /// it.
        /// </summary>
        public ManifestWizardPage7a()
        {
            InitializeComponent();
        }
    }
}
