using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls.ToolBars
{
    /// <summary>
    /// Chooses where a consignment's collection address comes from.
    /// </summary>
    public partial class CollectionAddress : UserControl
    {
        public CollectionAddress()
        {
            InitializeComponent();
        }
    }
}
