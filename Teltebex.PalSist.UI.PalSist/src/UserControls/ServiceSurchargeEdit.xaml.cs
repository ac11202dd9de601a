using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// Edits the current service surcharge of the view in its DataContext; the radio buttons
    /// choose whether the view shows active, deleted or both.
    /// </summary>
    public partial class ServiceSurchargeEdit : UserControl
    {
        public ServiceSurchargeEdit()
        {
            InitializeComponent();
        }

        private void filter_Checked(object sender, RoutedEventArgs e)
        {
            var view = DataContext as ICollectionView;
            if (view != null)
                view.Refresh();
        }
    }
}
