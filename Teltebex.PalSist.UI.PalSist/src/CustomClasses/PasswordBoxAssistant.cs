/*
 * Lets a binding reach a PasswordBox's password through an attached string property. A value that
 * a binding writes to BoundPassword is pushed into Password by the change callback. Every
 * PasswordChanged from any PasswordBox reaches one class handler, which is registered once when
 * the class is first used and writes Password back into BoundPassword. The private
 * UpdatingPassword flag is set around that write-back, so the callback it raises does not write
 * Password a second time.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.CustomClasses
{
    /// <summary>
    /// PasswordBox.Password can't be bound, so BoundPassword carries it: a change of either is
    /// copied to the other.
    /// </summary>
    public static class PasswordBoxAssistant
    {
        public static readonly DependencyProperty BoundPassword = DependencyProperty.RegisterAttached(
            "BoundPassword", typeof(string), typeof(PasswordBoxAssistant),
            new FrameworkPropertyMetadata(string.Empty, OnBoundPasswordChanged));

        /// <summary>
        /// True only while HandlePasswordChanged is copying Password into BoundPassword; it is
        /// stored per box, so two boxes never block each other.
        /// </summary>
        private static readonly DependencyProperty UpdatingPassword = DependencyProperty.RegisterAttached(
            "UpdatingPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false));

        static PasswordBoxAssistant()
        {
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent,
                                              new RoutedEventHandler(HandlePasswordChanged));
        }

        public static string GetBoundPassword(DependencyObject d)
        {
            return (string)d.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject d, string value)
        {
            d.SetValue(BoundPassword, value);
        }

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;
            if (box == null)
                return;

            // A null value becomes an empty password, and a value equal to the current password is
            // not written again.
            if (!(bool)box.GetValue(UpdatingPassword) && box.Password != (string)e.NewValue)
                box.Password = (string)e.NewValue ?? string.Empty;
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            // Boxes with no binding on BoundPassword are left alone, so plain PasswordBoxes never
            // get the property set.
            if (!System.Windows.Data.BindingOperations.IsDataBound(box, BoundPassword))
                return;
            box.SetValue(UpdatingPassword, true);
            SetBoundPassword(box, box.Password);
            box.SetValue(UpdatingPassword, false);
        }
    }
}
