using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls.ToolBars {
    /// <summary>
    /// Interaction logic for SaveButtons.xaml
    /// </summary>
    public partial class SaveButtons : UserControl {
        public SaveButtons() {
            // Loads the XAML; edit, imgEdit and the other fields are null until then.
            InitializeComponent();
        }
    }
}
