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
            return dataGrid.Items.Cast<object>()
                .Select(item => dataGrid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow)
                .Any(row => row != null && row.IsEditing);
        }
    }
}
