using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// The service surcharges of the view in its DataContext.
    /// </summary>
    public partial class ServiceSurchargeDefinition : UserControl
    {
        public ServiceSurchargeDefinition()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by the preferences page while the current row is being added or edited.
        /// </summary>
        public bool IsEditingRow { get; set; }
    }
}
