using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Teltebex.PalSist.UI.PalSist.Forms
{
    /// <summary>
    /// Enter in a grid that is not editing leaves the grid: for target's first enabled control
    /// (the wizard buttons put Next first), or for the next control when target is null.
    /// </summary>
    public static class EnterKeyTraversal
    {
        public static void MoveOffGrid(object sender, KeyEventArgs e, UIElement target)
        {
            var grid = sender as DataGrid;
            if (e.Key != Key.Enter || grid == null || grid.IsKeyboardFocusWithin && IsEditing(grid))
                return;

            e.Handled = true;
            if (target != null)
                target.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            else
                grid.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private static bool IsEditing(DataGrid grid)
        {
            var view = grid.Items as System.ComponentModel.IEditableCollectionView;
            return view != null && (view.IsAddingNew || view.IsEditingItem);
        }
    }
}
