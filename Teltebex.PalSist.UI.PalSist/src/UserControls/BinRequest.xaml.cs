using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// The booking-in (BIN) reference and contact of the consignment in its DataContext.
    /// </summary>
    public partial class BinRequest : UserControl
    {
        public BinRequest()
        {
            InitializeComponent();
        }
    }
}
