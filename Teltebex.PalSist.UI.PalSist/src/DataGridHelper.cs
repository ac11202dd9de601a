using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Teltebex.PalSist.UI.PalSist
{
    /// <summary>
    /// Reaches the rows and cells a DataGrid has generated.
    /// </summary>
    public static class DataGridHelper
    {
        /// <summary>
        /// The row at index, brought into view so that it is generated; null when there is none.
        /// </summary>
        public static DataGridRow GetRow(DataGrid grid, int index)
        {
            if (index < 0 || index >= grid.Items.Count)
                return null;
            var row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        /// <summary>
        /// The cell at row and column; null when the row or cell is not there.
        /// </summary>
        public static DataGridCell GetCell(DataGrid grid, int row, int column)
        {
            DataGridRow gridRow = GetRow(grid, row);
            if (gridRow == null || column < 0 || column >= grid.Columns.Count)
                return null;
            var presenter = VisualTreeHelpers.FindChild<DataGridCellsPresenter>(gridRow);
            if (presenter == null)
            {
                gridRow.ApplyTemplate();
                presenter = VisualTreeHelpers.FindChild<DataGridCellsPresenter>(gridRow);
            }
            if (presenter == null)
                return null;
            var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            if (cell == null)
            {
                grid.ScrollIntoView(gridRow.Item, grid.Columns[column]);
                cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }
            return cell;
        }

        /// <summary>
        /// The cell under the mouse in a click on a grid, or null.
        /// </summary>
        public static DataGridCell CellClicked(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as System.Windows.DependencyObject;
            while (source != null && !(source is DataGridCell))
                source = source is Visual ? VisualTreeHelper.GetParent(source) : null;
            return source as DataGridCell;
        }
    }
}
