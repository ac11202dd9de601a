using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls.ToolBars
{
    /// <summary>
    /// The wizards' consignment and manifest commands.
    /// </summary>
    public partial class ConsignmentAdminButtons : UserControl
    {
        public ConsignmentAdminButtons()
        {
            InitializeComponent();
        }
    }
}
