using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// The pallet or parcel definitions of the view in its DataContext.
    /// </summary>
    public partial class ConItemDefinition : UserControl
    {
        public ConItemDefinition()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by the preferences page while the current row is being added or edited.
        /// </summary>
        public bool IsEditingRow { get; set; }
    }
}
