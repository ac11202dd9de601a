using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// A grid of the addresses in its DataContext (a view of an account's addresses).
    /// </summary>
    public partial class AddressDetails : UserControl
    {
        public AddressDetails()
        {
            InitializeComponent();
        }
    }
}
