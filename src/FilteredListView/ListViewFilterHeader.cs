using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FilteredListView
{
    /// <summary>
    /// The header of a FilterSettings list: each column's data type and filter text, its size,
    /// the pressed column and the sort column and direction.
    /// </summary>
    public class ListViewFilterHeader : NativeWindow
    {
        private readonly FilterSettings list;

        private bool showFilters;

        private int sortColumn;

        private bool sortAscending;

        /// <summary>
        /// Starts at -1, which is not a column index.
        /// </summary>
        public int PressedColumn = -1;

        public readonly ColumnDataTypes DataTypes = new ColumnDataTypes();

        public readonly ColumnFilters Filters = new ColumnFilters();

        public readonly ColumnSizes Sizes;

        public ListViewFilterHeader(FilterSettings list, bool showFilters, int sortColumn, bool sortAscending)
        {
            this.list = list;
            this.showFilters = showFilters;
            this.sortColumn = sortColumn;
            this.sortAscending = sortAscending;
            Sizes = new ColumnSizes(list);
        }

        public void SetFilterControls(bool show)
        {
            showFilters = show;
        }

        /// <summary>A click on the sorted column turns the direction round; another column sorts ascending.</summary>
        public void SetSortColumn(int column)
        {
            // With column 2 sorted ascending, a click on 2 makes it descending. A click on 3 then
            // sorts 3 ascending.
            sortAscending = column != sortColumn || !sortAscending;
            sortColumn = column;
        }

        public void SetSortAscending(bool ascending)
        {
            sortAscending = ascending;
        }

        public bool GetSortAscending()
        {
            return sortAscending;
        }

        public class ColumnDataTypes
        {
            private readonly List<ListViewFilter.LVFDataType> types = new List<ListViewFilter.LVFDataType>();

            public int Count
            {
                get { return types.Count; }
            }

            public void SetDataType(int column, ListViewFilter.LVFDataType type)
            {
                // Pads with Auto up to the index, so columns can be set in any order. A negative
                // column skips the loop and throws at the indexer.
                while (types.Count <= column)
                    types.Add(ListViewFilter.LVFDataType.Auto);
                types[column] = type;
            }

            public ListViewFilter.LVFDataType GetDataType(int column)
            {
                // Unset and out-of-range columns read as Auto.
                return column >= 0 && column < types.Count ? types[column] : ListViewFilter.LVFDataType.Auto;
            }
        }

        public class ColumnFilters
        {
            private readonly Dictionary<int, string> filters = new Dictionary<int, string>();

            public void SetFilter(int column, string text)
            {
                filters[column] = text;
            }

            public string GetFilter(int column)
            {
                string text;
                // A column never given a filter reads as the empty string.
                return filters.TryGetValue(column, out text) ? text : "";
            }
        }

        public class ColumnSizes
        {
            private readonly FilterSettings list;

            public ColumnSizes(FilterSettings list)
            {
                this.list = list;
            }

            public Size GetColumnSize(int column)
            {
                // The height is the same for every column: the list font height plus 4.
                return new Size(list.Columns[column].Width, list.Font.Height + 4);
            }

            /// <summary>The column's header in the list's client coordinates.</summary>
            public Rectangles.Bounds GetColumnBounds(int column)
            {
                int left = 0;
                // Left is the sum of the earlier columns' widths by index. Widths 50 and 80 put
                // column 2 at 130.
                for (int i = 0; i < column; i++)
                    left += list.Columns[i].Width;
                Size size = GetColumnSize(column);
                return new Rectangles.Bounds { Left = left, Top = 0, Right = left + size.Width, Bottom = size.Height };
            }
        }
    }
}
