/*
 * Date picker that takes dates only from its calendar. Typing and clipboard commands are blocked,
 * Tab and Enter still pass through, and a right click clears the date.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Teltebex.PalSist.UI.PalSist.CustomClasses
{
    public class cDatePicker : DatePicker
    {
        public cDatePicker()
        {
            Background = Brushes.White;
            CommandManager.AddPreviewCanExecuteHandler(this, OnPreviewCanExecute);
            ToolTip = "Left click on calendar icon to set date." + Environment.NewLine + "Right click to clear date.";
        }

        private void OnPreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marking these commands handled without setting CanExecute leaves them disabled. As a
            // result, nothing can be pasted into, cut from or copied out of the text part.
            if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonUp(e);
            this.SelectedDate = null;
            // UpdateSource writes the cleared date to the bound source immediately. With no
            // binding on SelectedDate, only the local value is cleared.
            var be = this.GetBindingExpression(DatePicker.SelectedDateProperty);
            if (be != null)
                be.UpdateSource();
            e.Handled = true;
        }
    }
}
