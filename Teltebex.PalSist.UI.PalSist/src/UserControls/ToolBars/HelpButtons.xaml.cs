using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls.ToolBars
{
    /// <summary>
    /// Opens the About form; F1 opens the help.
    /// </summary>
    public partial class HelpButtons : UserControl
    {
        public HelpButtons()
        {
            InitializeComponent();
        }
    }
}
