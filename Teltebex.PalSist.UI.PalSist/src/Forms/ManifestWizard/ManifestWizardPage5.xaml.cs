namespace Teltebex.PalSist.UI.PalSist.Forms.ManifestWizard
{
    /// <summary>
    /// Interaction logic for ManifestWizardPage5.xaml
    /// </summary>
    public partial class ManifestWizardPage5
    {
        /// <summary>
        /// InitializeComponent must run first, since it creates the addresses control declared in
        /// the XAML.
        /// </summary>
        public ManifestWizardPage5()
        {
            InitializeComponent();
        }
    }
}
