using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// The users of the view in its DataContext.
    /// </summary>
    public partial class UserDefinition : UserControl
    {
        public UserDefinition()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by the preferences page while the current row is being added or edited.
        /// </summary>
        public bool IsEditingRow { get; set; }
    }
}
