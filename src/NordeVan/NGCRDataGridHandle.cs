/*
 * Colours the cells of a WPF DataGrid and resets them. It can colour the first cell whose text
 * matches a string, a whole row, a whole column or a single cell, and it can reset every cell to
 * white on black. Each per-cell step goes through GetCell, which forces layout and scrolls the
 * target row into view so that a virtualised grid creates the row and cell containers before they
 * are read. GetVisualChild then finds the cells presenter inside that row. Every public method
 * returns at once while no grid is assigned or the grid has no items, so supply the grid through
 * the constructor or HostDataGrid first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using System.Diagnostics;

namespace NordeVan
{
    public class NGCRDataGridHandle
    {
        /// <summary>
        /// Only ColumnOnly, RowOnly and CellOnly have a branch in the positional ChangeBackground,
        /// so passing AllRows or AllColumns changes nothing.
        /// </summary>
        public enum HighLight
        {
            ColumnOnly = 1,
            RowOnly = 2,
            CellOnly = 3,
            AllRows = 4,
            AllColumns = 5,
        }

        /// <summary>
        /// Null until it is set, and every method treats a null grid the same as an empty one:
        /// there is nothing to do.
        /// </summary>
        DataGrid hostDataGrid;
        public DataGrid HostDataGrid
        {
            set { hostDataGrid = value; }
        }

        public NGCRDataGridHandle()
        {
            hostDataGrid = null;
        }

        public NGCRDataGridHandle(DataGrid _dataGrid)
        {
            hostDataGrid = _dataGrid;
        }
      
        /// <summary>
        /// Searches rows from top to bottom and columns from left to right, compares each cell's
        /// TextBlock text exactly with strText, and colours only the first match. Cells whose
        /// content is not a TextBlock never match. For example, with "12" in row 0 column 2 and in
        /// row 3 column 1, only the row 0 cell changes.
        /// </summary>
        public void ChangeBackground(string strText, Brush backGround)
        {
            // not init yet
            if (hostDataGrid == null  || 
                (hostDataGrid != null && hostDataGrid.Items.Count == 0))
                return;

            Trace.WriteLine(string.Format("  ->ChangeBackground: strText:{0}", strText));
            
            bool wordFound = false;

            for (int i = 0; i < hostDataGrid.Items.Count; i++)
            {
                DataGridRow row = (DataGridRow)hostDataGrid.ItemContainerGenerator.ContainerFromIndex(i);

                for (int j = 0; j < hostDataGrid.Columns.Count; j++)
                {
                    TextBlock cellContent = null;

                    // GetCell scrolls each row into view, so a full search leaves the grid
                    // scrolled to the last row it visited.
                    DataGridCell cell = GetCell(i, j);
                    if (cell != null)
                        cellContent = cell.Content as TextBlock;

                    if (cellContent != null)
                        Trace.Write(string.Format(" col[{0}]={1}  ", j, cellContent.Text));

                    if (cellContent != null && cellContent.Text == strText)
                    {
                        // if cell is not initialized, break;
                        if (cell == null)
                            break;

                        cell.Background = backGround;
                        wordFound = true;

                        Trace.Write(string.Format(" Found! "));

                        break;
                    }
                } // for (int j = 0; j < hostDataGrid.Columns.Count; j++)

                Trace.Write("\n");
                
                // Also ends the outer loop, so each call colours at most one cell.
                if (wordFound)
                    break;
            } // for (int i = 0; i < hostDataGrid.Items.Count; i++)
        }

        /// <summary>
        /// row and col are zero-based. RowOnly ignores col and ColumnOnly ignores row. Cells whose
        /// containers cannot be produced are skipped without notice.
        /// </summary>
        public void ChangeBackground(HighLight type, int row, int col, Brush backGround)
        {
            // not init yet
            if (hostDataGrid == null ||
                (hostDataGrid != null && hostDataGrid.Items.Count == 0))
                return;

            // IF enum HighLight is row only, handle like following, else general DataGridCell row/col, backGroundColor
            if (type == HighLight.RowOnly)
            {
                // A row index outside 0..Items.Count-1 never equals i, so nothing is coloured for
                // it.
                for (int i = 0; i < hostDataGrid.Items.Count; i++)
                {
                    DataGridRow rowData = null;

                    if (row == i)
                    {
                        rowData = (DataGridRow)hostDataGrid.ItemContainerGenerator.ContainerFromIndex(i);

                        for (int j = 0; j < hostDataGrid.Columns.Count; j++)
                        {
                            DataGridCell cell = GetCell(i, j);
                            if (cell != null)
                            {
                                cell.Background = backGround;
                            }
                        }
                        break;
                    }
                }
            }
            else if (type == HighLight.ColumnOnly)
            {
                for (int i = 0; i < hostDataGrid.Items.Count; i++)
                {
                    DataGridCell cell = GetCell(i, col);
                    if (cell != null)
                    {
                        cell.Background = backGround;
                    }
                }
            }
            else if (type == HighLight.CellOnly)
            {
                // Here row must be a valid item index, because GetCell reads Items[row] directly.
                DataGridCell cell = GetCell(row, col);
                if (cell != null)
                {
                    cell.Background = backGround;
                }
            }
        }

        /// <summary>
        /// Returns null when the grid is unset or empty, when the row container is not generated,
        /// or when no cell container exists at col.
        /// </summary>
        private DataGridCell GetCell(int row, int col)
        {
            DataGridCell cellData = null;

            // not init yet
            if (hostDataGrid == null ||
                (hostDataGrid != null && hostDataGrid.Items.Count == 0))
                return cellData;

            // Flushes pending layout so that containers from earlier changes exist before
            // ContainerFromIndex is queried.
            hostDataGrid.UpdateLayout();

            // With row virtualisation, rows outside the viewport have no container. Scrolling the
            // item into view makes the generator create one.
            hostDataGrid.ScrollIntoView(hostDataGrid.Items[row]);

            DataGridRow rowData = (DataGridRow)hostDataGrid.ItemContainerGenerator.ContainerFromIndex(row);

            if (rowData != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowData);

                // try to get the cell now
                if (presenter == null)
                {
                    // Scrolling to the column as well creates horizontally virtualised cells, so
                    // the presenter can be found on the second try.
                    hostDataGrid.ScrollIntoView(rowData, hostDataGrid.Columns[col]);
                    presenter = GetVisualChild<DataGridCellsPresenter>(rowData);
                }

                if (presenter != null)
                {
                    cellData = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(col);
                }
            }

            return cellData;
        }

        /// <summary>
        /// Visits every row and column through GetCell, so it also scrolls the grid through all
        /// rows and ends at the last one.
        /// </summary>
        public void ResetGridBackGround()
        {
            // not init yet
            if (hostDataGrid == null ||
                (hostDataGrid != null && hostDataGrid.Items.Count == 0))
                return;

            for (int i = 0; i < hostDataGrid.Items.Count; i++)
            {
                DataGridRow row = (DataGridRow)hostDataGrid.ItemContainerGenerator.ContainerFromIndex(i);

                for (int j = 0; j < hostDataGrid.Columns.Count; j++)
                {
                    DataGridCell cell = GetCell(i, j);
                    if (cell != null)
                    {
                        cell.Background = Brushes.White;
                        cell.Foreground = Brushes.Black;
                    }
                } // for (int j = 0; j < hostDataGrid.Columns.Count; j++)
            } // for (int i = 0; i < hostDataGrid.Items.Count; i++)
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first descendant of type T, or null when
        /// there is none. The parent itself is not tested.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    // Recurses into a child that is not a T. A match in its subtree ends the loop
                    // before later siblings are checked.
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
    }

}
