using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// The wizard's Back, Next, Finish and Cancel buttons, with the version and the last error.
    /// </summary>
    public partial class WizardButtons : UserControl
    {
        public WizardButtons()
        {
            InitializeComponent();
        }
    }
}
