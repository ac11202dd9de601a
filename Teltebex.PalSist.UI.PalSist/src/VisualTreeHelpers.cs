using System.Windows;
using System.Windows.Media;

namespace Teltebex.PalSist.UI.PalSist
{
    /// <summary>
    /// Finds elements above or below an element in the visual tree.
    /// </summary>
    public static class VisualTreeHelpers
    {
        /// <summary>
        /// The nearest element above child of type T, or null.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : (VisualTreeHelper.GetParent(child) ?? LogicalTreeHelper.GetParent(child));
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent) ?? LogicalTreeHelper.GetParent(parent);
            return parent as T;
        }

        /// <summary>
        /// The first element of type T below parent, depth first, or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
