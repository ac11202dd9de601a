using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls.ToolBars {
    /// <summary>
    /// Interaction logic for NewButtons.xaml
    /// </summary>
    public partial class NewButtons : UserControl {
        public NewButtons() {
            // Loads the XAML; the named button fields are null before this.
            InitializeComponent();
        }
    }
}
