/*
 * Combo box with an extra string dependency property, cToolTip. It defaults to empty and can be
 * set, styled or bound from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.CustomClasses
{
    public class cComboBox : ComboBox
    {
        public string cToolTip
        {
            get { return (string)GetValue(cToolTipProperty); }
            set { SetValue(cToolTipProperty, value); }
        }

        /// <summary>
        /// The registered name must stay "cToolTip" to match the wrapper. Bindings call GetValue
        /// and SetValue directly, so the wrapper must hold no other logic.
        /// </summary>
        public static readonly DependencyProperty cToolTipProperty = DependencyProperty.Register("cToolTip",
                                                                                               typeof(string),
                                                                                               typeof(cComboBox),
                                                                                               new FrameworkPropertyMetadata(string.Empty));
    }
}
