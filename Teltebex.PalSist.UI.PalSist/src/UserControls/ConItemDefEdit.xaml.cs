using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.Toolkit;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// Edits the current pallet or parcel definition of the view in its DataContext; the radio
    /// buttons choose whether the view shows active, deleted or both.
    /// </summary>
    public partial class ConItemDefEdit : UserControl
    {
        public ConItemDefEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True when the definition's fields hold no error and it has a description.
        /// </summary>
        public bool Save_Helper()
        {
            return !description.GetBindingExpression(TextBox.TextProperty).HasError && !string.IsNullOrEmpty(description.Text) &&
                   !weight.GetBindingExpression(DecimalUpDown.ValueProperty).HasError &&
                   !length.GetBindingExpression(DecimalUpDown.ValueProperty).HasError &&
                   !width.GetBindingExpression(DecimalUpDown.ValueProperty).HasError &&
                   !height.GetBindingExpression(DecimalUpDown.ValueProperty).HasError &&
                   !isEditable.GetBindingExpression(ToggleButton.IsCheckedProperty).HasError;
        }

        private void filter_Checked(object sender, RoutedEventArgs e)
        {
            var view = DataContext as ICollectionView;
            if (view != null)
                view.Refresh();
        }
    }
}
