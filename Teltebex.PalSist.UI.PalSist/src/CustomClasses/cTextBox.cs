/*
 * Text box with a padding of 4 on every side that carries extra settings for markup. Two are plain
 * properties, which XAML can only set to fixed values. The other three are dependency properties,
 * so they can be bound, styled or triggered. The class itself never reads any of them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.CustomClasses
{
    public class cTextBox : TextBox
    {
        public cTextBox()
        {
            Padding = new Thickness(4);
        }

        public bool IsNavigation { get; set; }

        public int Threshold { get; set; }

        public bool CharRemoved
        {
            get { return (bool)GetValue(CharRemovedProperty); }
            set { SetValue(CharRemovedProperty, value); }
        }
        /// <summary>
        /// Defaults to false. The metadata has no options, so changes do not trigger layout and the
        /// value is not inherited by child elements.
        /// </summary>
        public static readonly DependencyProperty CharRemovedProperty = DependencyProperty.Register("CharRemoved",
                                                                                               typeof(bool),
                                                                                               typeof(cTextBox),
                                                                                               new FrameworkPropertyMetadata(false));

        public object TypedText
        {
            get { return GetValue(TypedTextProperty); }
            set { SetValue(TypedTextProperty, value); }
        }
        /// <summary>
        /// Typed as object with a string default, so it can hold any value. Code that reads it must
        /// not assume it is a string.
        /// </summary>
        public static readonly DependencyProperty TypedTextProperty = DependencyProperty.Register("TypedText",
                                                                                               typeof(object),
                                                                                               typeof(cTextBox),
                                                                                               new FrameworkPropertyMetadata(string.Empty));

        public string cToolTip
        {
            get { return (string)GetValue(cToolTipProperty); }
            set { SetValue(cToolTipProperty, value); }
        }
        public static readonly DependencyProperty cToolTipProperty = DependencyProperty.Register("cToolTip",
                                                                                               typeof(string),
                                                                                               typeof(cTextBox),
                                                                                               new FrameworkPropertyMetadata(string.Empty));
    }
}
