using System.Linq;
using System.Windows.Controls;

namespace ESRI.ArcGIS.Video.Common.Extensions
{
    public static class DataGridExtensions
    {
        /// <summary>
        /// The row at the index, scrolled into view first when the grid has not generated it yet;
        /// null for an index outside the items.
        /// </summary>
        public static DataGridRow GetRow(this DataGrid dataGrid, int index)
        {
            if (index < 0 || index >= dataGrid.Items.Count)
                return null;

            var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                dataGrid.UpdateLayout();
                dataGrid.ScrollIntoView(dataGrid.Items[index]);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        /// <summary>
        /// True while one of the grid's generated rows is being edited.
        /// </summary>
        public static bool IsEditing(this DataGrid dataGrid)
        {
            return dataGrid.GetEditingRow() != null;
        }

        /// <summary>
        /// The generated row being edited, or null.
        /// </summary>
        public static DataGridRow GetEditingRow(this DataGrid dataGrid)
        {
            return dataGrid.Items.Cast<object>()
                .Select(item => dataGrid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow)
                .FirstOrDefault(row => row != null && row.IsEditing);
        }

        /// <summary>
        /// Scrolls the item at the row index and the column at the column index into view.
        /// </summary>
        public static void ScrollIntoView(this DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            if (rowIndex < 0 || rowIndex >= dataGrid.Items.Count || columnIndex < 0 || columnIndex >= dataGrid.Columns.Count)
                return;

            dataGrid.ScrollIntoView(dataGrid.Items[rowIndex], dataGrid.Columns[columnIndex]);
        }
    }
}
