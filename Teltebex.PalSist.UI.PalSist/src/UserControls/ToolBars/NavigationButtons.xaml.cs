using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls.ToolBars
{
    /// <summary>
    /// Moves to the first, previous, next or last record.
    /// </summary>
    public partial class NavigationButtons : UserControl
    {
        public NavigationButtons()
        {
            InitializeComponent();
        }
    }
}
