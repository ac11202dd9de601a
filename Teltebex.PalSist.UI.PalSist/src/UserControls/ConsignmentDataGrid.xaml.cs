using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// A grid of the consignments in its DataContext (a page's view of a manifest's consignments).
    /// </summary>
    public partial class ConsignmentDataGrid : UserControl
    {
        public ConsignmentDataGrid()
        {
            InitializeComponent();
        }
    }
}
