/*
 * Extends ListView with per-column filters, a drop-down of each column's distinct values, sortable
 * headers, clipboard copy, text export, paged printing and a context menu that is rebuilt on
 * demand. Filter text comes from the header, the drop-down or the menu and is parsed into
 * ColumnFilter entries in activeFilters. FilterUpdate then tests every row against all of those
 * entries, moving failing rows into hiddenItems and returning passing hidden rows to Items. Header
 * notifications reach the control through WndProc and NotifyHeaderMessage, which sort, open the
 * drop-down or re-filter. The menu actions and the GetClicked* methods hit-test the click position
 * stored by OnMouseDown or by the message handler, and printing carries a row and column cursor in
 * fields across PrintPage calls.
 */
namespace FilteredListView {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Printing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    public class FilterSettings : System.Windows.Forms.ListView {
        public bool AutoSizeColumns;
        /// <summary>
        /// Callbacks run at the end of every FilterUpdate, after the rows and status text are
        /// refreshed. The field is changed only through AddFilterUpdatedHandler and
        /// RemoveFilterUpdatedHandler.
        /// </summary>
        private FilterSettings.ColumnSorter filterUpdated;
        /// <summary>
        /// Optional outputs for the row count. UpdateStatusText writes the same text to
        /// StatusBarDisplay and to CountLabel, and skips whichever is null.
        /// </summary>
        public System.Windows.Forms.StatusBar StatusBarDisplay;
        public System.Windows.Forms.Label CountLabel;
        /// <summary>
        /// FilterUpdate copies this into GridLines while at least one row is shown, and forces
        /// GridLines off when the list is empty.
        /// </summary>
        public bool ShowGridLines;
        /// <summary>
        /// WndProc draws this text centred over an empty list. The empty string set by the
        /// constructor turns the drawing off.
        /// </summary>
        protected string emptyMessage;
        /// <summary>
        /// Shared between custom-draw calls in NotifyCustomDraw. It is set when a row's selection
        /// is taken away during drawing, so that a later call can give the selection back.
        /// </summary>
        protected bool selectionSuppressed;
        /// <summary>
        /// Each flag decides whether createDynamicContextMenu adds the matching built-in entry. All
        /// of them start false, so no built-in entries appear until a Can* property is set.
        /// </summary>
        protected bool canPrint;
        protected bool canPrintPreview;
        protected bool canPageSetup;
        protected bool canExport;
        protected bool canCopy;
        protected bool canIncludeFilter;
        protected bool canExcludeFilter;
        protected bool canClearFilter;
        /// <summary>
        /// Count of the context menu's own entries, recorded on the first build, and -1 until then.
        /// Entries from this index onward are removed and rebuilt on each build.
        /// </summary>
        protected int dynamicMenuStart = -1;
        protected bool dynamicMenuBuilt;
        /// <summary>
        /// Read only by NotifyCustomDraw, when it decides whether to ask for per-item drawing
        /// notifications.
        /// </summary>
        public bool HighlightUnselectedItems;
        /// <summary>
        /// Starts true and is handed to each new ListViewFilterHeader. The ShowFilterControls
        /// setter pushes later changes to the header.
        /// </summary>
        protected bool showFilterControls = true;
        /// <summary>
        /// sortColumn, sortAscending and sortDataType mirror the header's sort state after
        /// NotifyHeaderMessage sorts. sortColumn also picks the column that WndProc shades.
        /// </summary>
        protected int sortColumn;
        protected bool sortAscending = true;
        protected ListViewFilter.LVFDataType sortDataType;
        /// <summary>
        /// Starts true. While it is set, MatchesFilter lowercases both the cell text and the filter
        /// text before comparing them.
        /// </summary>
        protected bool ignoreCase = true;
        protected Color shadeColor = Color.WhiteSmoke;
        protected bool shadeSortedColumn;
        /// <summary>
        /// Holds boxed ColumnFilter structs. Each method here that adds an entry first removes the
        /// entry for the same column, so the list holds one filter per column. FilterUpdate keeps a
        /// row only if the row passes every entry.
        /// </summary>
        protected ArrayList activeFilters = new ArrayList();
        /// <summary>
        /// Rows taken out of Items because they fail a filter. FilterUpdate moves them back when
        /// they pass again or when no filter is left.
        /// </summary>
        protected ArrayList hiddenItems = new ArrayList();
        /// <summary>
        /// Scratch list inside FilterUpdate for rows that fail the current filters. It is empty
        /// between calls.
        /// </summary>
        protected ArrayList filteredOutItems = new ArrayList();
        /// <summary>
        /// One bool per column, added by AddFilterColumn. ShowFilterList reads it by column index
        /// to decide whether drop-down entries get the row's image, so every column is expected to
        /// come through AddFilterColumn.
        /// </summary>
        protected ArrayList columnNumeric = new ArrayList();
        /// <summary>
        /// Column whose drop-down was last opened from the header. A second request for the same
        /// column while the drop-down is visible closes it instead.
        /// </summary>
        protected int filterColumnIndex;
        /// <summary>
        /// Last values parsed by CompareValues. They hold only the most recent comparison and start
        /// at MaxValue.
        /// </summary>
        protected double numericLeft = double.MaxValue;
        protected double numericRight = double.MaxValue;
        protected DateTime dateLeft = DateTime.MaxValue;
        protected DateTime dateRight = DateTime.MaxValue;
        /// <summary>
        /// Hidden child list used as the drop-down of distinct values. CreateFilterList replaces it
        /// each time ShowFilterList opens it.
        /// </summary>
        public System.Windows.Forms.ListView FilterList;
        /// <summary>
        /// Column the open drop-down belongs to. FilterListItemActivate applies the chosen values
        /// to this column.
        /// </summary>
        protected int filterListColumn;
        /// <summary>
        /// Created by the constructor or by AddFilterColumn when null, and set to null in
        /// OnHandleDestroyed. Most filter and sort members expect it to be set.
        /// </summary>
        public ListViewFilterHeader Header;
        /// <summary>
        /// Owns headerImages, so Dispose releases the image list through it.
        /// </summary>
        protected System.ComponentModel.IContainer components;
        /// <summary>
        /// Cursor of the print job across PrintPage calls: the first row and first column of the
        /// next slice that Print draws. Both must be zero when a job starts.
        /// </summary>
        protected int printRow;
        protected int printColumn;
        /// <summary>
        /// Margin area captured on the first page of a job. Print uses the width to decide how many
        /// columns fit and the height to decide how many rows fit.
        /// </summary>
        protected int printAvailableWidth;
        protected int printAvailableHeight;
        /// <summary>
        /// Shown in each page title. PrintDocumentPrintPage increments it for each page and resets
        /// it to 1 when the job ends.
        /// </summary>
        protected int pageNumber = 1;
        /// <summary>
        /// The constructor attaches all three dialogs to printDocument, so printing, preview and
        /// page setup share its page settings and its PrintPage handler.
        /// </summary>
        public System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
        public System.Windows.Forms.PrintPreviewDialog printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
        public System.Drawing.Printing.PrintDocument printDocument = new System.Drawing.Printing.PrintDocument();
        public System.Windows.Forms.PageSetupDialog pageSetupDialog = new System.Windows.Forms.PageSetupDialog();
        /// <summary>
        /// Client coordinates of the last mouse press, set by OnMouseDown or WndProc. The
        /// GetClicked* methods and the filter menu actions hit-test this point.
        /// </summary>
        protected int lastClickX;
        protected int lastClickY;
        /// <summary>
        /// Images 0 to 4 supply the icons for the copy, print, preview, page-setup and export menu
        /// entries, in that index order.
        /// </summary>
        protected System.Windows.Forms.ImageList headerImages;
        /// <summary>
        /// The SendMessage overloads differ in how the last argument is marshalled: a plain int, an
        /// item struct by reference, or a bounds struct by reference. The last overload takes raw
        /// pointers for both parameters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        internal static extern int SendMessage(IntPtr windowHandle, ListViewFilter.W32_LVM message, int wParam, int lParam);
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        internal static extern int SendMessage(IntPtr windowHandle, ListViewFilter.W32_LVM message, int wParam, ref ListViewItems.ListViewItemData itemData);
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        internal static extern int SendMessage(IntPtr windowHandle, ListViewFilter.W32_LVM message, int wParam, ref Rectangles.Bounds bounds);
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern System.IntPtr SendMessage(System.IntPtr windowHandle, int message, System.IntPtr wParam, System.IntPtr lParam);
        /// <summary>
        /// Reads scroll bar data into a ScrollInfo. As the Win32 API requires, Size must hold the
        /// struct's byte size before the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetScrollInfo")]
        protected static extern int GetScrollInfo(int windowHandle, int bar, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref FilterSettings.ScrollInfo scrollInfo);
        /// <summary>
        /// Point in, row and column out. SubItemHitTest reads Location and writes Item and SubItem,
        /// with -1 where there is no hit.
        /// </summary>
        protected struct HitTestInfo {
            public FilterSettings.ItemPoint Location;
            public uint Flags;
            public int Item;
            public int SubItem;
        }
        /// <summary>
        /// Fields in the order of the Win32 SCROLLINFO structure, which GetScrollInfo fills.
        /// </summary>
        protected struct ScrollInfo {
            internal uint Size;
            internal uint Mask;
            internal int Min;
            internal int Max;
            internal uint Page;
            internal int Position;
            internal int TrackPosition;
        }
        /// <summary>
        /// X and Y of a hit-test point, in client coordinates.
        /// </summary>
        protected struct ItemPoint {
            public int X;
            public int Y;
        }
        /// <summary>
        /// One parsed filter. The operator prefix is already stripped from Text and turned into
        /// FilterType, and DataType is copied from the header for that column.
        /// </summary>
        protected internal struct ColumnFilter {
            internal int Column;
            internal ListViewFilter.LVFFilterType FilterType;
            internal ListViewFilter.LVFDataType DataType;
            internal string Text;
        }
        /// <summary>
        /// Parameterless callback type used for the filter-updated notification.
        /// </summary>
        public delegate void ColumnSorter();
        /// <summary>
        /// Adds a filter-updated callback without a lock. It combines the handler with the field's
        /// current value and writes the result only if the field still holds that value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddFilterUpdatedHandler(FilterSettings.ColumnSorter handler) {
            FilterSettings.ColumnSorter current = this.filterUpdated;
            FilterSettings.ColumnSorter previous;
            // CompareExchange returns the value it found. If another thread changed the field
            // after it was read, the loop retries with that newer value, so no concurrent add or
            // remove is lost.
            do {
                previous = current;
                FilterSettings.ColumnSorter combined = (FilterSettings.ColumnSorter)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.filterUpdated, combined, previous);
            } while ((object)current != (object)previous);
        }
        /// <summary>
        /// Works like AddFilterUpdatedHandler in reverse. Removing a handler that was never added
        /// leaves the list unchanged, and removing the last one stores null, so FilterUpdate then
        /// skips the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveFilterUpdatedHandler(FilterSettings.ColumnSorter handler) {
            FilterSettings.ColumnSorter current = this.filterUpdated;
            FilterSettings.ColumnSorter previous;
            do {
                previous = current;
                FilterSettings.ColumnSorter remaining = (FilterSettings.ColumnSorter)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.filterUpdated, remaining, previous);
            } while ((object)current != (object)previous);
        }
        /// <summary>
        /// Only stored here. WndProc reads it on each background paint, so a new value shows at the
        /// next repaint.
        /// </summary>
        public string EmptyMessage {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.emptyMessage;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.emptyMessage = value;
            }
        }
        /// <summary>
        /// Like the other Can* properties, this only stores a flag. The entry appears or disappears
        /// the next time createDynamicContextMenu runs, and WndProc runs it before each context
        /// menu.
        /// </summary>
        public bool CanPrint {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.canPrint;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.canPrint = value;
            }
        }
        public bool CanPrintPreview {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.canPrintPreview;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.canPrintPreview = value;
            }
        }
        public bool CanPageSetup {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.canPageSetup;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.canPageSetup = value;
            }
        }
        public bool CanExport {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.canExport;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.canExport = value;
            }
        }
        public bool CanCopy {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.canCopy;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.canCopy = value;
            }
        }
        /// <summary>
        /// The include entry is added disabled while no row is selected.
        /// </summary>
        public bool CanIncludeFilter {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.canIncludeFilter;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.canIncludeFilter = value;
            }
        }
        public bool CanExcludeFilter {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.canExcludeFilter;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.canExcludeFilter = value;
            }
        }
        /// <summary>
        /// The clear entry is added disabled while activeFilters is empty.
        /// </summary>
        public bool CanClearFilter {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.canClearFilter;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.canClearFilter = value;
            }
        }
        /// <summary>
        /// Installs a fresh comparer and sorts at once. sortColumn, sortAscending and the header's
        /// sort mark keep their old values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SortByColumn(int column, bool ascending) {
            this.ListViewItemSorter = new ListViewSortingBasic.ListViewColumnComparer(column, ascending, this);
            this.Sort();
        }
        /// <summary>
        /// Sums the widths of the columns before column, in collection order rather than display
        /// order. For widths 100, 80 and 60, ColumnOffset(2) is 180, and column 0 gives 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ColumnOffset(int column) {
            int offset = 0;
            for (int index = 0; index < column; index++) {
                offset += this.Columns[index].Width;
            }
            return offset;
        }
        /// <summary>
        /// LVM_SUBITEMHITTEST through the managed hit test: the row and the column at
        /// hitTest.Location, -1 where there is none.
        /// </summary>
        private void SubItemHitTest(ref FilterSettings.HitTestInfo hitTest) {
            System.Windows.Forms.ListViewHitTestInfo info = this.HitTest(hitTest.Location.X, hitTest.Location.Y);
            hitTest.Item = info.Item != null ? info.Item.Index : -1;
            hitTest.SubItem = info.Item != null && info.SubItem != null ? info.Item.SubItems.IndexOf(info.SubItem) : -1;
        }
        /// <summary>
        /// Returns the text of the cell under the last mouse press, or the empty string when that
        /// point lies outside the rows or columns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual unsafe string GetLastClickedSubItem() {
            FilterSettings.HitTestInfo hitTest = default(FilterSettings.HitTestInfo);
            hitTest.Location.X = this.lastClickX;
            hitTest.Location.Y = this.lastClickY;
            hitTest.Flags = 14u;
            System.IntPtr hitTestPointer = (System.IntPtr)(void*)(&hitTest);
            SubItemHitTest(ref hitTest);
            // Both indices are range-checked against the rows and the columns. A miss (-1), or a
            // row removed since the click, gives the empty result.
            if (hitTest.Item >= 0 && hitTest.Item < this.Items.Count && hitTest.SubItem >= 0 && hitTest.SubItem < this.Columns.Count) {
                return this.Items[hitTest.Item].SubItems[hitTest.SubItem].Text;
            }
            return "";
        }
        /// <summary>
        /// Uses the same hit test as GetLastClickedSubItem, but returns the sub-item itself, or
        /// null when the point misses.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public unsafe System.Windows.Forms.ListViewItem.ListViewSubItem GetClickedSubItem() {
            FilterSettings.HitTestInfo hitTest = default(FilterSettings.HitTestInfo);
            hitTest.Location.X = this.lastClickX;
            hitTest.Location.Y = this.lastClickY;
            hitTest.Flags = 14u;
            System.IntPtr hitTestPointer = (System.IntPtr)(void*)(&hitTest);
            SubItemHitTest(ref hitTest);
            if (hitTest.Item >= 0 && hitTest.Item < this.Items.Count && hitTest.SubItem >= 0 && hitTest.SubItem < this.Columns.Count) {
                return this.Items[hitTest.Item].SubItems[hitTest.SubItem];
            }
            return null;
        }
        /// <summary>
        /// Hit-tests any client point. OnMouseMove calls it on every move to choose the cursor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public unsafe System.Windows.Forms.ListViewItem.ListViewSubItem GetSubItemAt(int x, int y) {
            FilterSettings.HitTestInfo hitTest = default(FilterSettings.HitTestInfo);
            hitTest.Location.X = x;
            hitTest.Location.Y = y;
            hitTest.Flags = 14u;
            System.IntPtr hitTestPointer = (System.IntPtr)(void*)(&hitTest);
            SubItemHitTest(ref hitTest);
            if (hitTest.Item >= 0 && hitTest.Item < this.Items.Count && hitTest.SubItem >= 0 && hitTest.SubItem < this.Columns.Count) {
                return this.Items[hitTest.Item].SubItems[hitTest.SubItem];
            }
            return null;
        }
        /// <summary>
        /// Writes the row and column under the last press, with -1 for whichever one the point
        /// misses. The filter menu actions take their column from here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public unsafe void GetClickedCell(ref int row, ref int column) {
            FilterSettings.HitTestInfo hitTest = default(FilterSettings.HitTestInfo);
            hitTest.Location.X = this.lastClickX;
            hitTest.Location.Y = this.lastClickY;
            hitTest.Flags = 14u;
            System.IntPtr hitTestPointer = (System.IntPtr)(void*)(&hitTest);
            SubItemHitTest(ref hitTest);
            row = hitTest.Item;
            column = hitTest.SubItem;
        }
        /// <summary>
        /// Adds a column and records its data type and image flag at the new column's index.
        /// Header.DataTypes and columnNumeric stay aligned with Columns only when every column is
        /// added this way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Windows.Forms.ColumnHeader AddFilterColumn(string text, int width, System.Windows.Forms.HorizontalAlignment alignment, ListViewFilter.LVFDataType dataType, bool useImages) {
            System.Windows.Forms.ColumnHeader column = this.Columns.Add(text, width, alignment);
            if (this.Header == null) {
                this.Header = new ListViewFilterHeader(this, this.showFilterControls, this.sortColumn, this.sortAscending);
            }
            // Count - 1 is the index of the column just added, so the first column added is stored
            // at index 0.
            this.Header.DataTypes.SetDataType(this.Columns.Count - 1, dataType);
            this.columnNumeric.Add(useImages);
            return column;
        }
        /// <summary>
        /// Replaces the filter on one column and re-filters at once. A leading operator sets the
        /// comparison: '=' is equal, '!' is not equal, '&gt;' and '&gt;=' are greater, '&lt;' and
        /// '&lt;=' are less. Any other text is an include (substring) match. An empty filterText
        /// only removes the column's filter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetColumnFilter(int column, string filterText) {
            // ArrayList.Remove finds the boxed struct by field equality. The break stops the
            // enumeration right after the list changes, because the enumerator would otherwise
            // throw on the next step.
            foreach (FilterSettings.ColumnFilter existing in this.activeFilters) {
                if (existing.Column == column) {
                    this.activeFilters.Remove(existing);
                    break;
                }
            }
            if (filterText.Length > 0) {
                this.Header.Filters.SetFilter(column, filterText);
                FilterSettings.ColumnFilter filter;
                filter.Column = column;
                filter.Text = filterText;
                filter.FilterType = ListViewFilter.LVFFilterType.Includes;
                filter.DataType = this.Header.DataTypes.GetDataType(column);
                // Example: ">=10" becomes GreaterEqual with Text "10", ">5" becomes Greater with
                // "5", and "abc" stays Includes with "abc". A lone ">" becomes Greater with an
                // empty Text.
                switch (filterText[0]) {
                case '=':
                    filter.FilterType = ListViewFilter.LVFFilterType.Equal;
                    filter.Text = filterText.Remove(0, 1);
                    break;
                case '!':
                    filter.FilterType = ListViewFilter.LVFFilterType.NotEqual;
                    filter.Text = filterText.Remove(0, 1);
                    break;
                case '>':
                    if (filterText.Length > 1 && filterText[1] == '=') {
                        filter.FilterType = ListViewFilter.LVFFilterType.GreaterEqual;
                        filter.Text = filterText.Remove(0, 2);
                    } else {
                        filter.FilterType = ListViewFilter.LVFFilterType.Greater;
                        filter.Text = filterText.Remove(0, 1);
                    }
                    break;
                case '<':
                    if (filterText.Length > 1 && filterText[1] == '=') {
                        filter.FilterType = ListViewFilter.LVFFilterType.LessEqual;
                        filter.Text = filterText.Remove(0, 2);
                    } else {
                        filter.FilterType = ListViewFilter.LVFFilterType.Less;
                        filter.Text = filterText.Remove(0, 1);
                    }
                    break;
                }
                this.activeFilters.Add(filter);
            }
            // Runs even when filterText is empty, so removing the last filter brings the hidden
            // rows back.
            this.FilterUpdate();
        }
        /// <summary>
        /// Drops every filter, blanks each column's header filter text that is not already empty,
        /// and re-filters, which restores all hidden rows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ClearFilters() {
            this.activeFilters.Clear();
            for (int column = 0; column < this.Columns.Count; column++) {
                if (this.Header.Filters.GetFilter(column) != "") {
                    this.Header.Filters.SetFilter(column, "");
                }
            }
            this.FilterUpdate();
        }
        /// <summary>
        /// Clears the hidden and scratch rows along with Items, so a later FilterUpdate cannot
        /// bring back rows from before the clear. It also drops the sorter and the filters without
        /// calling FilterUpdate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void DeleteAllItems() {
            this.activeFilters.Clear();
            this.hiddenItems.Clear();
            this.filteredOutItems.Clear();
            this.Items.Clear();
            this.ListViewItemSorter = null;
        }
        /// <summary>
        /// Returns the cell text at a given client point. It checks the column against the row's
        /// own sub-item count, so a row with fewer sub-items than columns gives the empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual unsafe string GetListViewItemText(System.Drawing.Point point) {
            FilterSettings.HitTestInfo hitTest = default(FilterSettings.HitTestInfo);
            hitTest.Location.X = point.X;
            hitTest.Location.Y = point.Y;
            hitTest.Flags = 14u;
            System.IntPtr hitTestPointer = (System.IntPtr)(void*)(&hitTest);
            SubItemHitTest(ref hitTest);
            if (hitTest.Item < 0 || hitTest.Item >= this.Items.Count) {
                return "";
            }
            if (hitTest.SubItem < 0 || hitTest.SubItem >= this.Items[hitTest.Item].SubItems.Count) {
                return "";
            }
            return this.Items[hitTest.Item].SubItems[hitTest.SubItem].Text;
        }
        /// <summary>
        /// Any index outside the columns, including a negative one, stores -1 in the header.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetPressedColumn(int column) {
            if (column < 0 || column >= this.Columns.Count) {
                this.Header.PressedColumn = -1;
                return;
            }
            this.Header.PressedColumn = column;
        }
        /// <summary>
        /// Builds a resource-table prefix, then the row count, then a suffix. Items.Count counts
        /// only the rows shown now, so rows hidden by filters are left out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateStatusText() {
            if (this.StatusBarDisplay != null) {
                this.StatusBarDisplay.Text = Resources2.StringTable.Get(18688) + this.Items.Count.ToString() + Resources2.StringTable.Get(18712);
            }
            if (this.CountLabel != null) {
                this.CountLabel.Text = Resources2.StringTable.Get(18688) + this.Items.Count.ToString() + Resources2.StringTable.Get(18712);
            }
        }
        /// <summary>
        /// Sets up details view, the hidden drop-down, the print dialogs and the header.
        /// emptyMessage is set before anything can paint, because WndProc reads its Length.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FilterSettings() {
            this.emptyMessage = "";
            this.InitializeComponent();
            this.View = System.Windows.Forms.View.Details;
            this.CreateFilterList();
            this.printDialog.Document = this.printDocument;
            this.pageSetupDialog.Document = this.printDocument;
            this.printPreviewDialog.Document = this.printDocument;
            this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintDocumentPrintPage);
            // Margins take left, right, top and bottom in hundredths of an inch. The document
            // defaults to 45/45/60/60, while the page-setup dialog gets a minimum of
            // 115/115/150/150 and starts from that minimum.
            System.Drawing.Printing.Margins defaultMargins = new System.Drawing.Printing.Margins(45, 45, 60, 60);
            System.Drawing.Printing.Margins minimumMargins = new System.Drawing.Printing.Margins(115, 115, 150, 150);
            this.pageSetupDialog.MinMargins = minimumMargins;
            this.pageSetupDialog.PageSettings.Margins = minimumMargins;
            this.printDocument.DefaultPageSettings.Margins = defaultMargins;
            this.pageSetupDialog.PageSettings.Landscape = false;
            this.printDialog.AllowSelection = false;
            this.printDialog.AllowSomePages = false;
            // The null check keeps any header that already exists.
            if (this.Header == null) {
                this.Header = new ListViewFilterHeader(this, this.showFilterControls, this.sortColumn, this.sortAscending);
            }
        }
        /// <summary>
        /// Builds a fresh, hidden, headerless one-column list as a child of this control. It hooks
        /// the handlers that hide the list, apply a choice and copy its contents.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateFilterList() {
            // The previous drop-down is disposed before it is replaced, so its handlers and window
            // do not linger.
            if (this.FilterList != null && !this.FilterList.IsDisposed) {
                this.FilterList.Dispose();
            }
            this.FilterList = new System.Windows.Forms.ListView();
            this.FilterList.View = System.Windows.Forms.View.Details;
            this.FilterList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            // The column starts at 20 pixels. ShowFilterList widens it to the header column's
            // width and autosizes it.
            this.FilterList.Columns.Add("", 20, System.Windows.Forms.HorizontalAlignment.Left);
            this.FilterList.Visible = false;
            // As a child of this control, its Location is in this control's client coordinates,
            // which is how ShowFilterList places it under the header column.
            this.FilterList.Parent = this;
            this.FilterList.MultiSelect = true;
            this.FilterList.FullRowSelect = true;
            // Leaving the drop-down hides it, activating a row applies the selection, and Ctrl+C
            // copies its contents.
            this.FilterList.Leave += new System.EventHandler(this.FilterListLeave);
            this.FilterList.ItemActivate += new System.EventHandler(this.FilterListItemActivate);
            this.FilterList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterListKeyDown);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterSettings));
            this.headerImages = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            this.headerImages.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject(Resources2.StringTable.Get(18756));
            this.headerImages.TransparentColor = System.Drawing.Color.Transparent;
            this.headerImages.Images.SetKeyName(0, Resources2.StringTable.Get(18824));
            this.headerImages.Images.SetKeyName(1, Resources2.StringTable.Get(18848));
            this.headerImages.Images.SetKeyName(2, Resources2.StringTable.Get(18874));
            this.headerImages.Images.SetKeyName(3, Resources2.StringTable.Get(18914));
            this.headerImages.Images.SetKeyName(4, Resources2.StringTable.Get(18950));
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListKeyDown);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Releases components, which owns headerImages, before the base control is disposed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Ctrl+C while the drop-down has focus copies all of the drop-down's rows, not only the
        /// selected ones.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FilterListKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (e.KeyCode == System.Windows.Forms.Keys.C && e.Control) {
                this.CopyListToClipboard(this.FilterList);
            }
        }
        /// <summary>
        /// Keyboard shortcuts for the main list. The ResultListView subclass gets none of them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ListKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (this is Controls.ResultListView) {
                return;
            }
            // Ctrl+C copies every row currently shown, selected or not, as both text and CSV.
            if (e.KeyCode == System.Windows.Forms.Keys.C && e.Control) {
                this.CopyToClipboard();
            }
            // Ctrl+A selects each shown row one by one. Rows hidden by filters stay unselected.
            if (e.KeyCode == System.Windows.Forms.Keys.A && e.Control) {
                foreach (System.Windows.Forms.ListViewItem item in this.Items) {
                    item.Selected = true;
                }
            }
        }
        /// <summary>
        /// The point is stored before the base call, which raises MouseDown, so handlers of that
        /// event already get the new point from the GetClicked* methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
            this.lastClickX = e.X;
            this.lastClickY = e.Y;
            base.OnMouseDown(e);
        }
        /// <summary>
        /// A cell whose Tag is a string gets the hand cursor. Every other point, including empty
        /// space, gets the default cursor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
            base.OnMouseMove(e);
            System.Windows.Forms.ListViewItem.ListViewSubItem subItem = this.GetSubItemAt(e.X, e.Y);
            if (subItem != null && subItem.Tag is string) {
                this.Cursor = System.Windows.Forms.Cursors.Hand;
                return;
            }
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Focus leaving the drop-down closes it without applying anything.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FilterListLeave(object sender, System.EventArgs e) {
            this.FilterList.Hide();
        }
        /// <summary>
        /// Applies the drop-down choice. Row 0 is the fixed first entry that ShowFilterList adds,
        /// and choosing it drops the sorter and all filters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FilterListItemActivate(object sender, System.EventArgs e) {
            if (this.FilterList.SelectedIndices[0] == 0) {
                this.ListViewItemSorter = null;
                this.ClearFilters();
            } else {
                // For any other row, the sorter is set to the drop-down's column and to the
                // header's current direction.
                this.ListViewItemSorter = new ListViewSortingBasic.ListViewColumnComparer(this.filterListColumn, this.Header.GetSortAscending(), this);
                // The filter text starts with one resource string. Each selected row's text is
                // then appended, followed by another resource string.
                string filterText = Resources2.StringTable.Get(16130);
                foreach (int index in this.FilterList.SelectedIndices) {
                    filterText = filterText + this.FilterList.Items[index].Text + Resources2.StringTable.Get(14228);
                }
                // Drops the final character, which is the last separator. This assumes the
                // separator string is one character long.
                filterText = filterText.Remove(filterText.Length - 1, 1);
                // Only the header's filter text is set here.
                this.Header.Filters.SetFilter(this.filterListColumn, filterText);
            }
            this.FilterList.Hide();
        }
        /// <summary>
        /// Builds a header line and one line per selected row. The separator inside any cell is
        /// replaced by a resource string, so it cannot split a cell.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual string CreateRowText(string separator, System.Windows.Forms.ListView list) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(Resources2.StringTable.Get(6544));
            foreach (System.Windows.Forms.ColumnHeader column in list.Columns) {
                builder.Append(column.Text.Replace(separator, Resources2.StringTable.Get(13898)) + separator);
            }
            // Remove(Length - 1, 1) takes off the trailing separator before the line ending is
            // appended. With no columns, it removes the last character of the leading text
            // instead.
            builder.Remove(builder.Length - 1, 1).Append(Resources2.StringTable.Get(18974));
            // Rows are taken in Items order, and unselected rows are skipped.
            foreach (System.Windows.Forms.ListViewItem item in list.Items) {
                if (item.Selected) {
                    for (int subItemIndex = 0; subItemIndex < item.SubItems.Count; subItemIndex++) {
                        builder.Append(item.SubItems[subItemIndex].Text.Replace(separator, Resources2.StringTable.Get(13898)) + separator);
                    }
                    builder.Remove(builder.Length - 1, 1).Append(Resources2.StringTable.Get(18974));
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Writes the header line and every row of list, with columns in display order, cells
        /// joined by separator, and each row ended by a resource-table line ending.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual string CreateLVText(string separator, System.Windows.Forms.ListView list) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Maps DisplayIndex to column index. The SortedList keeps its keys ascending, so
            // Values yields the columns in the order shown on screen. If two columns share a
            // DisplayIndex, only the first is kept.
            System.Collections.SortedList columnOrder = new System.Collections.SortedList();
            foreach (System.Windows.Forms.ColumnHeader column in list.Columns) {
                if (!columnOrder.ContainsKey(column.DisplayIndex)) {
                    columnOrder.Add(column.DisplayIndex, column.Index);
                }
            }
            foreach (int columnIndex in columnOrder.Values) {
                string headerText = this.Columns[columnIndex].Text;
                // When the first column's header, in lowercase, starts with one resource string,
                // another resource string is put in front of it.
                if (columnIndex == 0 && headerText.ToLower().StartsWith(Resources2.StringTable.Get(18982))) {
                    headerText = Resources2.StringTable.Get(16494) + headerText;
                }
                builder.Append(headerText + separator);
            }
            builder.Remove(builder.Length - 1, 1).Append(Resources2.StringTable.Get(18974));
            foreach (System.Windows.Forms.ListViewItem item in list.Items) {
                foreach (int columnIndex in columnOrder.Values) {
                    // A row with fewer sub-items than a column's index skips that cell, so its
                    // line has fewer fields and the later cells shift left.
                    if (columnIndex < item.SubItems.Count) {
                        builder.Append(item.SubItems[columnIndex].Text + separator);
                    }
                }
                // Each row loses its trailing separator before the line ending is added.
                builder.Remove(builder.Length - 1, 1).Append(Resources2.StringTable.Get(18974));
            }
            return builder.ToString();
        }
        /// <summary>
        /// Single-row variant: the cells of item in display order, with no header line, ending with
        /// the resource line ending.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual string CreateLVText(string separator, System.Windows.Forms.ListView list, System.Windows.Forms.ListViewItem item) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Collections.SortedList columnOrder = new System.Collections.SortedList();
            foreach (System.Windows.Forms.ColumnHeader column in list.Columns) {
                if (!columnOrder.ContainsKey(column.DisplayIndex)) {
                    columnOrder.Add(column.DisplayIndex, column.Index);
                }
            }
            foreach (int columnIndex in columnOrder.Values) {
                if (columnIndex < item.SubItems.Count) {
                    builder.Append(item.SubItems[columnIndex].Text + separator);
                }
            }
            builder.Remove(builder.Length - 1, 1).Append(Resources2.StringTable.Get(18974));
            return builder.ToString();
        }
        /// <summary>
        /// Puts the whole of list on the clipboard in two formats: plain text using one resource
        /// separator and CSV using another. A pasting program can then choose either format.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CopyListToClipboard(System.Windows.Forms.ListView list) {
            string plainText = this.CreateLVText(Resources2.StringTable.Get(18990), list);
            string csvText = this.CreateLVText(Resources2.StringTable.Get(13898), list);
            System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
            data.SetData(System.Windows.Forms.DataFormats.Text, true, plainText);
            data.SetData(System.Windows.Forms.DataFormats.CommaSeparatedValue, true, csvText);
            // Passing true keeps the data on the clipboard after the application exits.
            System.Windows.Forms.Clipboard.SetDataObject(data, true);
        }
        /// <summary>
        /// Works like CopyListToClipboard but for one row, and without the header line.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CopyRowToClipboard(System.Windows.Forms.ListView list, System.Windows.Forms.ListViewItem item) {
            string plainText = this.CreateLVText(Resources2.StringTable.Get(18990), list, item);
            string csvText = this.CreateLVText(Resources2.StringTable.Get(13898), list, item);
            System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
            data.SetData(System.Windows.Forms.DataFormats.Text, true, plainText);
            data.SetData(System.Windows.Forms.DataFormats.CommaSeparatedValue, true, csvText);
            System.Windows.Forms.Clipboard.SetDataObject(data, true);
        }
        /// <summary>
        /// Copies every row shown in this list, not only the selection. CopyAllToClipboard does
        /// exactly the same.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CopyToClipboard() {
            this.CopyListToClipboard(this);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CopyAllToClipboard() {
            this.CopyListToClipboard(this);
        }
        /// <summary>
        /// Copies one row's cells, in display order, as text and CSV.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CopyItemToClipboard(System.Windows.Forms.ListViewItem item) {
            this.CopyRowToClipboard(this, item);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnHandleCreated(System.EventArgs e) {
            base.OnHandleCreated(e);
        }
        /// <summary>
        /// Releases the header's hold on its window and drops the reference. The next
        /// AddFilterColumn then builds a new header.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnHandleDestroyed(System.EventArgs e) {
            if (this.Header != null) {
                this.Header.ReleaseHandle();
                this.Header = null;
            }
            base.OnHandleDestroyed(e);
        }
        /// <summary>
        /// The ResultListView subclass gets plain base handling. For this class, message 516 is
        /// handled specially, every other message goes to the base first, and then the switch below
        /// reacts to a few of them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void WndProc(ref System.Windows.Forms.Message m) {
            if (this is Controls.ResultListView) {
                base.WndProc(ref m);
                return;
            }
            // For message 516, the base handler runs only when no row is selected, and then no
            // menu is shown. With a selection, the base handler is skipped and the menu opens at
            // the click point.
            if (m.Msg == 516) {
                bool showMenu = true;
                if (this.SelectedIndices.Count == 0) {
                    base.WndProc(ref m);
                    showMenu = false;
                }
                // The menu is rebuilt on every such message, so its enabled states reflect the
                // current rows, selection and filters.
                this.createDynamicContextMenu();
                // lParam packs the point: the low 16 bits are X and the bits above them are Y. For
                // lParam 0x00C80064, X is 100 and Y is 200.
                System.Drawing.Point clickPoint = new System.Drawing.Point((int)m.LParam & 65535, (int)m.LParam >> 16);
                // The point becomes the last click, so the menu actions hit-test the cell under
                // the pointer.
                this.lastClickX = clickPoint.X;
                this.lastClickY = clickPoint.Y;
                if (showMenu) {
                    if (this.ContextMenuStrip != null) {
                        this.ContextMenuStrip.Show(this, clickPoint);
                    } else if (this.ContextMenu != null) {
                        this.ContextMenu.Show(this, clickPoint);
                    }
                }
            } else {
                base.WndProc(ref m);
            }
            switch (m.Msg) {
            // Message 276 hides the filter drop-down.
            case 276:
                this.FilterList.Visible = false;
                break;
            // Message 20 carries a device context in WParam. After base handling, the sorted
            // column is shaded and the empty-list message is drawn.
            case 20:
                // Shading happens only in details view with a header, and uses the size the header
                // reports for sortColumn.
                if (this.shadeSortedColumn && this.Header != null && this.View == System.Windows.Forms.View.Details) {
                    System.Drawing.Size columnSize = this.Header.Sizes.GetColumnSize(this.sortColumn);
                    System.Drawing.Graphics.FromHdc(m.WParam).FillRectangle(new System.Drawing.SolidBrush(this.shadeColor), columnSize.Height, this.Top, columnSize.Width, this.Height);
                }
                // The message is drawn only while EmptyMessage is non-empty and the list has no
                // rows. The control's graphics are first cleared to BackColor.
                if (this.EmptyMessage.Length > 0 && this.Items.Count == 0) {
                    System.Drawing.Font messageFont = new System.Drawing.Font(Resources2.StringTable.Get(18996), 12f);
                    System.Drawing.Graphics graphics = this.CreateGraphics();
                    graphics.Clear(this.BackColor);
                    System.Drawing.SizeF messageSize = graphics.MeasureString(this.EmptyMessage, messageFont);
                    // Text wider than the control is clamped to the control's width, so it wraps
                    // inside the layout box instead of running past the edges.
                    if (messageSize.Width > (float)this.Width) {
                        messageSize.Width = (float)this.Width;
                    }
                    if (graphics != null) {
                        // The text is centred: for a control 400 pixels wide and text 120 pixels
                        // wide, X is 200 - 60 = 140. The brush is black at alpha 150 of 255, so
                        // the text appears grey.
                        graphics.DrawString(this.EmptyMessage, messageFont, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(150, System.Drawing.Color.Black)), new System.Drawing.RectangleF((float)(this.Width / 2) - messageSize.Width / 2f, (float)(this.Height / 2) - messageSize.Height / 2f, messageSize.Width, (float)this.Height));
                    }
                }
                break;
            // Message 78 is passed on only when the notification comes from this control's header
            // window.
            case 78:
                Frames.FrameInfo headerNotify = (Frames.FrameInfo)m.GetLParam(typeof(Frames.FrameInfo));
                if (this.Header != null && headerNotify.Origin.Handle == this.Header.Handle) {
                    this.NotifyHeaderMessage(headerNotify);
                }
                break;
            // Message 8270 carries custom-draw data when this control is the origin and the code
            // is -12. NotifyCustomDraw's return value goes back as the message result.
            case 8270:
                Frames.FrameInfo reflectedNotify = (Frames.FrameInfo)m.GetLParam(typeof(Frames.FrameInfo));
                if (reflectedNotify.Origin.Handle == this.Handle && reflectedNotify.Origin.Depth == -12) {
                    ItemMetrics.ItemStateInfo customDraw = (ItemMetrics.ItemStateInfo)m.GetLParam(typeof(ItemMetrics.ItemStateInfo));
                    m.Result = (System.IntPtr)(int)this.NotifyCustomDraw(customDraw);
                }
                break;
            }
        }
        /// <summary>
        /// Draws one page: the title, then the next slice of the grid from Print. The slice cursor
        /// in printRow and printColumn carries the job from page to page.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PrintDocumentPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) {
            int marginWidth = e.MarginBounds.Width;
            int marginHeight = e.MarginBounds.Height;
            // Only on the first page of a job (cursor at 0,0) is the printable area captured. Each
            // column is then narrowed to at most that width minus 5, so each column fits on a page
            // by itself and Print always advances. The narrowing also changes the on-screen
            // widths.
            if (this.printColumn == 0 && this.printRow == 0) {
                this.printAvailableWidth = marginWidth;
                this.printAvailableHeight = marginHeight;
                foreach (System.Windows.Forms.ColumnHeader column in this.Columns) {
                    if (column.Width > this.printAvailableWidth - 5) {
                        column.Width = this.printAvailableWidth - 5;
                    }
                }
            }
            System.Drawing.StringFormat titleFormat = new System.Drawing.StringFormat();
            titleFormat.Alignment = System.Drawing.StringAlignment.Center;
            // The title sits in a 40-pixel band 30 pixels below the top of the page, centred
            // across the full page width.
            System.Drawing.Rectangle titleBounds = new System.Drawing.Rectangle(0, 30, e.PageBounds.Width, 40);
            e.Graphics.DrawString(Resources2.StringTable.Get(19010) + this.pageNumber.ToString(), this.Font, new System.Drawing.SolidBrush(System.Drawing.Color.Black), titleBounds, titleFormat);
            // Moves the origin to the margin corner, so Print draws from (0,0).
            e.Graphics.TranslateTransform(e.MarginBounds.X, (float)e.MarginBounds.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
            // Print returns false while slices remain, and each such page increments the page
            // number.
            if (!this.Print(e.Graphics, marginWidth - 5)) {
                e.HasMorePages = true;
                this.pageNumber++;
            } else {
                // On the last slice, the page number and row cursor are reset for the next job.
                e.HasMorePages = false;
                this.pageNumber = 1;
                this.printRow = 0;
            }
            // A cancelled page also rewinds the row cursor.
            if (e.Cancel) {
                this.printRow = 0;
            }
        }
        /// <summary>
        /// Draws one slice of columns and rows, then moves the cursor on. Slices go column block by
        /// column block across the same rows before moving down. At least one row is required,
        /// because the row height comes from Items[0].
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool Print(System.Drawing.Graphics graphics, int pagewidth) {
            int printedWidth = 0;
            int printedHeight = 0;
            int lastColumn = 0;
            int lastRow = 0;
            int totalWidth = 0;
            int columnIndex;
            // Adds column widths from printColumn onward until the total exceeds
            // printAvailableWidth. With 500 available and widths 200, 200 and 200, the totals are
            // 200, 400 and 600, so columns 0 and 1 print and printedWidth is 400.
            for (columnIndex = this.printColumn; columnIndex < this.Columns.Count; columnIndex++) {
                totalWidth += this.GetCellBounds(0, columnIndex, pagewidth).Width;
                if (totalWidth > this.printAvailableWidth) {
                    lastColumn = columnIndex - 1;
                    printedWidth = totalWidth - this.GetCellBounds(0, columnIndex, pagewidth).Width;
                    break;
                }
            }
            // The loop ran off the end, so every remaining column fits.
            if (columnIndex == this.Columns.Count) {
                lastColumn = columnIndex - 1;
                printedWidth = totalWidth;
            }
            // Counts the rows that fit under the header. With a height of 1000 and rows 20 high,
            // 1000 / 20 - 2 = 48, so rows printRow to printRow + 48 print, clipped to the last
            // row.
            lastRow = this.printRow + this.printAvailableHeight / this.Items[0].Bounds.Height - 2;
            if (lastRow >= this.Items.Count) {
                lastRow = this.Items.Count - 1;
            }
            // Height of the grid lines: the printed rows plus one for the header row, times the
            // row height.
            printedHeight = (lastRow - this.printRow + 2) * this.Items[0].Bounds.Height;
            System.Drawing.StringFormat cellFormat = new System.Drawing.StringFormat();
            cellFormat.Alignment = System.Drawing.StringAlignment.Center;
            // Header cells are drawn grey in the first row band, shifted left so that the slice's
            // first column starts at X 0.
            for (int column = this.printColumn; column <= lastColumn; column++) {
                string headerText = this.Columns[column].Text;
                System.Drawing.Color headerBackColor = System.Drawing.Color.LightGray;
                System.Drawing.Color headerForeColor = System.Drawing.Color.Black;
                System.Drawing.Rectangle headerBounds = this.GetCellBounds(0, column, pagewidth);
                headerBounds.X = headerBounds.X - this.GetCellBounds(0, this.printColumn, pagewidth).X;
                headerBounds.Y = 0;
                int headerTop = headerBounds.Top;
                headerBounds.Offset(0, -headerBounds.Y);
                headerBounds.Height += headerTop;
                graphics.FillRectangle(new System.Drawing.SolidBrush(headerBackColor), headerBounds);
                graphics.DrawString(headerText, this.Font, new System.Drawing.SolidBrush(headerForeColor), headerBounds, cellFormat);
            }
            graphics.DrawLine(System.Drawing.Pens.Black, 0, 0, printedWidth, 0);
            // Cells are shifted in X like the header. In Y they are shifted so that printRow lands
            // one row height below the top, under the header band.
            for (int row = this.printRow; row <= lastRow; row++) {
                for (int column = this.printColumn; column <= lastColumn; column++) {
                    string cellText = this.Items[row].SubItems[column].Text;
                    System.Drawing.Color cellBackColor = System.Drawing.Color.White;
                    System.Drawing.Color cellForeColor = this.Items[row].SubItems[column].ForeColor;
                    System.Drawing.Rectangle cellBounds = this.GetCellBounds(row, column, pagewidth);
                    cellBounds.X = cellBounds.X - this.GetCellBounds(0, this.printColumn, pagewidth).X;
                    cellBounds.Y = cellBounds.Y - (this.GetCellBounds(this.printRow, 0, pagewidth).Y - this.Items[0].Bounds.Height);
                    graphics.FillRectangle(new System.Drawing.SolidBrush(cellBackColor), cellBounds);
                    // Column 0 gets the row's small image in a square at its left edge, and the
                    // text box is narrowed by that square. An invalid image index throws and is
                    // swallowed, leaving the text box unchanged.
                    if (this.SmallImageList != null && column == 0 && this.SmallImageList.Images.Count >= this.Items[row].ImageIndex) {
                        try {
                            graphics.DrawImage(this.SmallImageList.Images[this.Items[row].ImageIndex], cellBounds.X, cellBounds.Y, cellBounds.Height, cellBounds.Height);
                            cellBounds.X += cellBounds.Height;
                            cellBounds.Width -= cellBounds.Height;
                        } catch {
                        }
                    }
                    graphics.DrawString(cellText, this.Font, new System.Drawing.SolidBrush(cellForeColor), cellBounds, cellFormat);
                }
            }
            // Horizontal rules: the top of each printed row and the bottom of the last one.
            for (int row = this.printRow; row <= lastRow; row++) {
                System.Drawing.Rectangle rowBounds = this.GetCellBounds(row, 0, pagewidth);
                rowBounds.Y = rowBounds.Y - (this.GetCellBounds(this.printRow, 0, pagewidth).Y - this.Items[0].Bounds.Height);
                if (row == lastRow) {
                    graphics.DrawLine(System.Drawing.Pens.Black, 0, rowBounds.Bottom, printedWidth, rowBounds.Bottom);
                }
                graphics.DrawLine(System.Drawing.Pens.Black, 0, rowBounds.Top, printedWidth, rowBounds.Top);
            }
            // Vertical rules: the left edge of the slice's first column and the right edge of each
            // column, from the top down to printedHeight.
            for (int column = this.printColumn; column <= lastColumn; column++) {
                System.Drawing.Rectangle columnBounds = this.GetCellBounds(0, column, pagewidth);
                columnBounds.X = columnBounds.X - this.GetCellBounds(0, this.printColumn, pagewidth).X;
                columnBounds.Y = columnBounds.Y - (this.GetCellBounds(this.printRow, 0, pagewidth).Y - this.Items[0].Bounds.Height);
                if (column == this.printColumn) {
                    graphics.DrawLine(System.Drawing.Pens.Black, columnBounds.Left, 0, columnBounds.Left, printedHeight);
                }
                graphics.DrawLine(System.Drawing.Pens.Black, columnBounds.Right, 0, columnBounds.Right, printedHeight);
            }
            // Advances to the next column block on the same rows. Once all columns are done, it
            // goes back to column 0 and down to the next row block. After the last row it rewinds
            // the rows and returns true.
            this.printColumn = lastColumn + 1;
            if (this.printColumn >= this.Columns.Count) {
                this.printColumn = 0;
                this.printRow = lastRow + 1;
                if (this.printRow >= this.Items.Count) {
                    this.printRow = 0;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Builds the cell rectangle from the row's on-screen bounds, with X moved by the column's
        /// offset and the width set to the column's width.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected System.Drawing.Rectangle GetCellBounds(int row, int column, int pageWidth) {
            System.Drawing.Rectangle bounds = this.Items[row].Bounds;
            int columnWidth = this.Columns[column].Width;
            int columnOffset = this.ColumnOffset(column);
            bounds.X += columnOffset;
            bounds.Width = columnWidth;
            return bounds;
        }
        /// <summary>
        /// Answers custom-draw notifications. The stage code in info.Area.Index picks the branch,
        /// and the returned flag tells the list whether to send further notifications.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual ListViewFilter.W32_CDRF NotifyCustomDraw(ItemMetrics.ItemStateInfo info) {
            switch (info.Area.Index) {
            // Stage 1 in details view asks for per-item notifications.
            case 1:
                if (this.View == System.Windows.Forms.View.Details) {
                    return ListViewFilter.W32_CDRF.CDRF_NOTIFYITEMDRAW;
                }
                break;
            // Stage 65537 asks for more notifications only for an unselected row while
            // HighlightUnselectedItems is set. The suppression flag is cleared first.
            case 65537:
                if (info.Area.Row < this.Items.Count) {
                    System.Windows.Forms.ListViewItem item = this.Items[info.Area.Row];
                    if (this.HighlightUnselectedItems && !item.Selected) {
                        this.selectionSuppressed = false;
                        if (item.Selected || this.HighlightUnselectedItems) {
                            if (!this.selectionSuppressed) {
                                return ListViewFilter.W32_CDRF.CDRF_NOTIFYITEMDRAW;
                            }
                        }
                    }
                }
                break;
            // Stage 196609 reads the sub-item after index info.Right. If the list has focus and
            // that sub-item's ForeColor is red, a selected row is deselected, selectionSuppressed
            // is set, and the sub-item gets the highlight background. In every other case, a row
            // is re-selected after a suppression and the flag is cleared.
            case 196609:
                if (this.Items[info.Area.Row].SubItems.Count > info.Right + 1) {
                    if (this.Focused && this.Items[info.Area.Row].SubItems[info.Right + 1].ForeColor == System.Drawing.Color.Red) {
                        if (this.Items[info.Area.Row].Selected || this.selectionSuppressed) {
                            this.Items[info.Area.Row].Selected = false;
                            this.selectionSuppressed = true;
                            this.Items[info.Area.Row].SubItems[info.Right + 1].BackColor = System.Drawing.SystemColors.Highlight;
                            break;
                        }
                    }
                    if (this.selectionSuppressed) {
                        this.Items[info.Area.Row].Selected = true;
                        this.selectionSuppressed = false;
                    }
                } else if (this.selectionSuppressed) {
                    this.Items[info.Area.Row].Selected = true;
                    this.selectionSuppressed = false;
                }
                break;
            }
            return ListViewFilter.W32_CDRF.CDRF_DODEFAULT;
        }
        /// <summary>
        /// Acts on header notifications: info.Origin.Depth holds the code and info.Width the column
        /// index. The parent's cursor shows waiting while each action runs, so the control needs a
        /// parent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void NotifyHeaderMessage(Frames.FrameInfo info) {
            switch (info.Origin.Depth) {
            // Codes -322 and -302 sort by the column. The header marks the column, the comparer
            // takes the header's direction, and the cached sort fields are refreshed before Sort
            // runs.
            case -322:
            case -302:
                this.Parent.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                // SetSortColumn runs before GetSortAscending, so the direction read afterwards is
                // whatever the header holds after marking the column.
                this.Header.SetSortColumn(this.sortColumn = info.Width);
                this.ListViewItemSorter = new ListViewSortingBasic.ListViewColumnComparer(info.Width, this.Header.GetSortAscending(), this);
                this.sortAscending = this.Header.GetSortAscending();
                this.sortDataType = this.Header.DataTypes.GetDataType(this.sortColumn);
                this.Sort();
                this.Parent.Cursor = System.Windows.Forms.Cursors.Default;
                break;
            // Code -313 toggles the drop-down. A request for the same column while it is open
            // closes it; any other request rebuilds it and opens it for that column.
            case -313:
                this.Parent.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                if (info.Width == this.filterColumnIndex && this.FilterList.Visible) {
                    this.FilterList.Visible = false;
                } else {
                    this.filterColumnIndex = info.Width;
                    this.ShowFilterList(this.filterColumnIndex);
                }
                this.Parent.Cursor = System.Windows.Forms.Cursors.Default;
                break;
            // Code -312 with a negative column clears all filters. Otherwise, the column's header
            // text is re-parsed, but only while filter controls are shown. Either way, the sorter
            // is dropped and the rows are re-filtered.
            case -312:
                this.Parent.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                if (info.Width < 0) {
                    this.activeFilters.Clear();
                } else if (this.showFilterControls) {
                    this.ApplyColumnFilter(info.Width);
                }
                this.ListViewItemSorter = null;
                this.FilterUpdate();
                this.Parent.Cursor = System.Windows.Forms.Cursors.Default;
                break;
            }
        }
        /// <summary>
        /// Re-parses the header's filter text for one column into activeFilters, with the same
        /// operator rules as SetColumnFilter. It does not re-filter; the caller runs FilterUpdate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void ApplyColumnFilter(int column) {
            foreach (FilterSettings.ColumnFilter existing in this.activeFilters) {
                if (existing.Column == column) {
                    this.activeFilters.Remove(existing);
                    break;
                }
            }
            // Empty header text only removes the column's filter.
            string filterText = this.Header.Filters.GetFilter(column);
            if (filterText.Length > 0) {
                FilterSettings.ColumnFilter filter;
                filter.Column = column;
                filter.Text = filterText;
                filter.FilterType = ListViewFilter.LVFFilterType.Includes;
                filter.DataType = this.Header.DataTypes.GetDataType(column);
                switch (filterText[0]) {
                case '=':
                    filter.FilterType = ListViewFilter.LVFFilterType.Equal;
                    filter.Text = filterText.Remove(0, 1);
                    break;
                case '!':
                    filter.FilterType = ListViewFilter.LVFFilterType.NotEqual;
                    filter.Text = filterText.Remove(0, 1);
                    break;
                case '>':
                    if (filterText.Length > 1 && filterText[1] == '=') {
                        filter.FilterType = ListViewFilter.LVFFilterType.GreaterEqual;
                        filter.Text = filterText.Remove(0, 2);
                    } else {
                        filter.FilterType = ListViewFilter.LVFFilterType.Greater;
                        filter.Text = filterText.Remove(0, 1);
                    }
                    break;
                case '<':
                    if (filterText.Length > 1 && filterText[1] == '=') {
                        filter.FilterType = ListViewFilter.LVFFilterType.LessEqual;
                        filter.Text = filterText.Remove(0, 2);
                    } else {
                        filter.FilterType = ListViewFilter.LVFFilterType.Less;
                        filter.Text = filterText.Remove(0, 1);
                    }
                    break;
                }
                this.activeFilters.Add(filter);
            }
        }
        /// <summary>
        /// Returns true when the row passes one filter. The comparison is computed once for
        /// ordering filters, or once per '+'-separated part for equal, not-equal and include
        /// filters, and FilterType then maps it to a bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected bool MatchesFilter(System.Windows.Forms.ListViewItem item, FilterSettings.ColumnFilter filter) {
            int comparison = 0;
            // Ordering filters compare the whole Text. For ">10" on a Number column, a cell "12"
            // compares 12 with 10, gives 1, and passes.
            if (filter.FilterType != ListViewFilter.LVFFilterType.Equal && filter.FilterType != ListViewFilter.LVFFilterType.NotEqual && filter.FilterType != ListViewFilter.LVFFilterType.Includes) {
                comparison = this.ignoreCase ? this.CompareValues(this.GetCellText(item, filter.Column).ToLower(), filter.Text.ToLower(), filter, true) : this.CompareValues(this.GetCellText(item, filter.Column), filter.Text, filter, true);
            } else {
                string filterText = filter.Text;
                // Parts are tried in order, and the loop stops at the first part that compares
                // equal. With the text "red+blue", an Equal filter passes a cell "blue", while a
                // NotEqual filter with the same text fails it, because one part matched.
                char[] separators = new char[]{'+'};
                foreach (string part in filterText.Split(separators)) {
                    comparison = this.ignoreCase ? this.CompareValues(this.GetCellText(item, filter.Column).ToLower(), part.ToLower(), filter, true) : this.CompareValues(this.GetCellText(item, filter.Column), part, filter, true);
                    if (comparison == 0) {
                        break;
                    }
                }
            }
            // Maps the sign of the comparison to a result. The default case treats any other
            // filter type as a test for equality.
            switch (filter.FilterType) {
            case ListViewFilter.LVFFilterType.Equal:
                return comparison == 0;
            case ListViewFilter.LVFFilterType.Includes:
                return comparison == 0;
            case ListViewFilter.LVFFilterType.NotEqual:
                return comparison != 0;
            case ListViewFilter.LVFFilterType.Greater:
                return comparison > 0;
            case ListViewFilter.LVFFilterType.GreaterEqual:
                return comparison >= 0;
            case ListViewFilter.LVFFilterType.Less:
                return comparison < 0;
            case ListViewFilter.LVFFilterType.LessEqual:
                return comparison <= 0;
            default:
                return comparison == 0;
            }
        }
        /// <summary>
        /// Re-applies activeFilters. With filters, each shown row and each hidden row is tested
        /// against all of them: passing rows become Items and failing rows become hiddenItems. With
        /// no filters, all hidden rows return. Sorting, grid lines, status text and the callbacks
        /// then follow, in that order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void FilterUpdate() {
            // Scrolls to the first row before the rows change.
            if (this.Items.Count > 0) {
                this.EnsureVisible(0);
            }
            // BeginUpdate and EndUpdate bracket all the row moves, so the list repaints once.
            this.BeginUpdate();
            bool itemsChanged = false;
            if (this.activeFilters.Count != 0) {
                this.filteredOutItems.Clear();
                System.Collections.ArrayList visibleItems = new System.Collections.ArrayList();
                // A row stops being tested at its first failing filter and moves to
                // filteredOutItems. Passing rows keep their current order.
                foreach (System.Windows.Forms.ListViewItem item in this.Items) {
                    bool matches = true;
                    foreach (FilterSettings.ColumnFilter filter in this.activeFilters) {
                        if (!this.MatchesFilter(item, filter)) {
                            this.filteredOutItems.Add(item);
                            matches = false;
                            itemsChanged = true;
                            break;
                        }
                    }
                    if (matches) {
                        visibleItems.Add(item);
                    }
                }
                // Hidden rows are re-tested. Those that pass every filter join the shown rows,
                // after the ones already visible.
                System.Collections.ArrayList stillHidden = new System.Collections.ArrayList();
                foreach (System.Windows.Forms.ListViewItem hiddenItem in this.hiddenItems) {
                    bool matches = true;
                    foreach (FilterSettings.ColumnFilter filter in this.activeFilters) {
                        if (!this.MatchesFilter(hiddenItem, filter)) {
                            matches = false;
                            break;
                        }
                    }
                    if (matches) {
                        visibleItems.Add(hiddenItem);
                        itemsChanged = true;
                    } else {
                        stillHidden.Add(hiddenItem);
                    }
                }
                // The new hidden list is the still-failing old hidden rows plus the newly failed
                // rows. For example, 10 rows with 3 failing give 7 shown and 3 hidden, and
                // removing the filter later brings all 10 back.
                this.hiddenItems = stillHidden;
                this.hiddenItems.AddRange(this.filteredOutItems);
                this.filteredOutItems.Clear();
                // Items is emptied and refilled with a single AddRange.
                this.Items.Clear();
                this.Items.AddRange((System.Windows.Forms.ListViewItem[])visibleItems.ToArray(typeof(System.Windows.Forms.ListViewItem)));
            } else {
                // With no filters, the hidden rows are appended after the shown ones and the
                // hidden list is emptied.
                itemsChanged = this.hiddenItems.Count > 0;
                this.Items.AddRange((System.Windows.Forms.ListViewItem[])this.hiddenItems.ToArray(typeof(System.Windows.Forms.ListViewItem)));
                this.hiddenItems.Clear();
            }
            // Sort runs only if a row moved in or out, which puts returned rows back in the
            // sorter's order.
            if (itemsChanged) {
                this.Sort();
            }
            if (this.Items.Count == 0) {
                this.GridLines = false;
            } else {
                this.GridLines = this.ShowGridLines;
            }
            this.EndUpdate();
            // The status text and the callbacks come after EndUpdate, so both see the final rows.
            this.UpdateStatusText();
            if (this.filterUpdated != null) {
                this.filterUpdated();
            }
        }
        /// <summary>
        /// Rebuilds and opens the drop-down for a column. It holds a fixed first entry, an optional
        /// entry for empty cells, and then each distinct value of the column in sorted order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void ShowFilterList(int column) {
            this.filterListColumn = column;
            // The old drop-down is hidden and then replaced by a new one from CreateFilterList.
            this.FilterList.Hide();
            this.CreateFilterList();
            // Only column 0 shows the list's small images.
            if (column == 0) {
                this.FilterList.SmallImageList = this.SmallImageList;
            } else {
                this.FilterList.SmallImageList = null;
            }
            bool hasEmptyValues = false;
            Rectangles.Bounds columnBounds = this.Header.Sizes.GetColumnBounds(column);
            // Placed just under the header column, overlapping its bottom edge by 2 pixels, with
            // the column's width and a fixed height of 300.
            this.FilterList.Location = new System.Drawing.Point(columnBounds.Left, columnBounds.Bottom - 2);
            this.FilterList.Width = this.Header.Sizes.GetColumnSize(column).Width;
            if (this.FilterList.Columns[0].Width < this.Header.Sizes.GetColumnSize(column).Width) {
                this.FilterList.Columns[0].Width = this.Header.Sizes.GetColumnSize(column).Width;
            }
            this.FilterList.Height = 300;
            System.Collections.Hashtable imageIndexes = new System.Collections.Hashtable();
            System.Collections.ArrayList values = new System.Collections.ArrayList();
            // Only the rows shown now are scanned, so values of rows hidden by other filters do
            // not appear.
            for (int index = 0; index < this.Items.Count; index++) {
                if (this.Items[index].SubItems.Count >= column + 1) {
                    if (this.Items[index].SubItems[column].Text != "") {
                        // Values are de-duplicated by lowercased text with trailing blanks
                        // trimmed, and the first spelling and the first row's image index win. For
                        // example, "Red", "red " and "Blue" give the entries "Red" and "Blue".
                        if (!imageIndexes.ContainsKey(this.Items[index].SubItems[column].Text.TrimEnd().ToLower())) {
                            imageIndexes.Add(this.Items[index].SubItems[column].Text.TrimEnd().ToLower(), this.Items[index].ImageIndex);
                            values.Add(this.Items[index].SubItems[column].Text);
                        }
                    } else {
                        // An empty cell, or a row too short to have this column, adds the entry
                        // for empty values instead of a value.
                        hasEmptyValues = true;
                    }
                } else {
                    hasEmptyValues = true;
                }
            }
            // Sorted with the object comparer for this column.
            values.Sort(new ListViewSortingObjects.ListViewObjectComparer(column, this));
            this.FilterList.BeginUpdate();
            // Entry 0 is the fixed first row, which FilterListItemActivate treats as clearing all
            // filters.
            this.FilterList.Items.Add(Resources2.StringTable.Get(19026));
            if (hasEmptyValues) {
                this.FilterList.Items.Add(Resources2.StringTable.Get(19040));
            }
            foreach (string value in values) {
                System.Windows.Forms.ListViewItem valueItem = new System.Windows.Forms.ListViewItem(value);
                // When the column's flag from AddFilterColumn is set, each entry gets the image
                // index stored under its lowercased key.
                if ((bool)this.columnNumeric[column]) {
                    valueItem.ImageIndex = (int)imageIndexes[value.TrimEnd().ToLower()];
                }
                this.FilterList.Items.Add(valueItem);
            }
            imageIndexes.Clear();
            values.Clear();
            // A width of -1 sizes the column to its longest entry.
            this.FilterList.Columns[0].Width = -1;
            this.FilterList.EndUpdate();
            // Reserves 5 pixels, or 17 when the entries are taller than the list. If autosizing
            // left the column narrower than the header column's width minus the reserve, it is
            // widened to that.
            int widthReserve = 5;
            if (this.FilterList.Items[0].Bounds.Height * this.FilterList.Items.Count > this.FilterList.Height) {
                widthReserve = 17;
            }
            if (this.FilterList.Columns[0].Width < this.Header.Sizes.GetColumnSize(column).Width - widthReserve) {
                this.FilterList.Columns[0].Width = this.Header.Sizes.GetColumnSize(column).Width - widthReserve;
            }
            // Shown on top and focused, so moving focus away fires FilterListLeave and closes it.
            this.FilterList.Visible = true;
            this.FilterList.BringToFront();
            this.FilterList.Focus();
        }
        /// <summary>
        /// Column 0 reads the row's own text. A missing sub-item or a null row gives the empty
        /// string, which filters then compare like any other value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string GetCellText(System.Windows.Forms.ListViewItem item, int column) {
            if (item != null) {
                if (column == 0) {
                    return item.Text;
                }
                if (column < item.SubItems.Count && item.SubItems[column] != null) {
                    return item.SubItems[column].Text;
                }
            }
            return "";
        }
        /// <summary>
        /// Compares a cell value (left) with filter text (right) according to the filter's data
        /// type, returning a sign like CompareTo. With prefixOnly, a longer left is first cut to
        /// right's length.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int CompareValues(string left, string right, FilterSettings.ColumnFilter filter, bool prefixOnly) {
            // filter is a copy, so forcing String here for include filters does not change the
            // caller's entry.
            if (filter.FilterType == ListViewFilter.LVFFilterType.Includes) {
                filter.DataType = ListViewFilter.LVFDataType.String;
            }
            // When right equals a particular resource string, only an empty left compares equal,
            // and anything else compares greater.
            if (right == Resources2.StringTable.Get(19056)) {
                if (left == "") {
                    return 0;
                }
                return 1;
            }
            ListViewFilter.LVFDataType dataType = filter.DataType;
            // Strings, with prefixOnly: "apple pie" against "apple" compares "apple" with "apple"
            // and gives 0, so "=apple" passes it. Include filters ask only whether right occurs
            // anywhere in left.
            if (dataType == ListViewFilter.LVFDataType.String) {
                if (filter.FilterType != ListViewFilter.LVFFilterType.Includes) {
                    if (prefixOnly && left.Length > right.Length) {
                        return left.Substring(0, right.Length).CompareTo(right);
                    }
                    return left.CompareTo(right);
                }
                if (left.ToLower().IndexOf(right.ToLower()) >= 0) {
                    return 0;
                }
                return 1;
            }
            // Numbers (and Auto): commas become dots, and if both sides are numeric, each is
            // parsed up to its first space. "1,5 kg" against "2" compares 1.5 with 2 and gives -1.
            // If either side is not numeric, the string rules apply.
            if (dataType == ListViewFilter.LVFDataType.Number || dataType == ListViewFilter.LVFDataType.Auto) {
                try {
                    string leftText = left.Replace(',', '.');
                    string rightText = right.Replace(',', '.');
                    bool leftNumeric = ListViewSortingBasic.ListViewColumnComparer.IsNumeric(leftText);
                    bool rightNumeric = ListViewSortingBasic.ListViewColumnComparer.IsNumeric(rightText);
                    if (leftNumeric & rightNumeric) {
                        if (leftText.IndexOf(' ') >= 0) {
                            this.numericLeft = double.Parse(leftText.Substring(0, leftText.IndexOf(' ')), Utilities.AppHelper.NumberFormat);
                        } else {
                            this.numericLeft = double.Parse(leftText, Utilities.AppHelper.NumberFormat);
                        }
                        if (rightText.IndexOf(' ') >= 0) {
                            this.numericRight = double.Parse(rightText.Substring(0, rightText.IndexOf(' ')), Utilities.AppHelper.NumberFormat);
                        } else {
                            this.numericRight = double.Parse(rightText, Utilities.AppHelper.NumberFormat);
                        }
                        return this.numericLeft.CompareTo(this.numericRight);
                    }
                    if (filter.FilterType != ListViewFilter.LVFFilterType.Includes) {
                        if (prefixOnly && left.Length > right.Length) {
                            return left.Substring(0, right.Length).CompareTo(right);
                        }
                        return left.CompareTo(right);
                    }
                    if (left.ToLower().IndexOf(right.ToLower()) >= 0) {
                        return 0;
                    }
                    return 1;
                } catch (System.Exception) {
                    return 0;
                }
            }
            // Dates: when neither side is empty or equal to a particular resource string, both are
            // parsed. A side that does not parse becomes DateTime.MaxValue, so it sorts after
            // every real date. Otherwise the string rules apply.
            if (dataType == ListViewFilter.LVFDataType.Date) {
                if (left != Resources2.StringTable.Get(19072) && right != Resources2.StringTable.Get(19072) && left != "" && right != "") {
                    try {
                        this.dateLeft = System.DateTime.Parse(left);
                    } catch {
                        this.dateLeft = System.DateTime.MaxValue;
                    }
                    try {
                        this.dateRight = System.DateTime.Parse(right);
                    } catch {
                        this.dateRight = System.DateTime.MaxValue;
                    }
                    return System.DateTime.Compare(this.dateLeft, this.dateRight);
                }
                if (filter.FilterType != ListViewFilter.LVFFilterType.Includes) {
                    if (prefixOnly && left.Length > right.Length) {
                        return left.Substring(0, right.Length).CompareTo(right);
                    }
                    return left.CompareTo(right);
                }
                if (left.ToLower().IndexOf(right.ToLower()) >= 0) {
                    return 0;
                }
                return 1;
            }
            // Any other data type compares equal.
            return 0;
        }
        /// <summary>
        /// The live list of boxed ColumnFilter entries. Assigning a new list replaces the filters,
        /// but the rows are not re-filtered until FilterUpdate runs.
        /// </summary>
        public System.Collections.ArrayList Filters {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.activeFilters;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.activeFilters = value;
            }
        }
        [System.ComponentModel.Browsable(false), System.ComponentModel.Description("The ListViewFilterHeader instance for access to the Names, Sizes, DataType, and Filter entries by column.")]
        public ListViewFilterHeader FilterHeader {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.Header;
            }
        }
        [System.ComponentModel.Browsable(false), System.ComponentModel.Description("The LVFDataType associated with the current column that is being sorted.")]
        public ListViewFilter.LVFDataType SortDataType {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.sortDataType;
            }
        }
        /// <summary>
        /// Setting a new value passes it to the header, when one exists, and repaints.
        /// </summary>
        [System.ComponentModel.Description("In Details mode, the header will display filter controls."), System.ComponentModel.Category("Behavior"), System.ComponentModel.DefaultValue(false)]
        public bool ShowFilterControls {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.showFilterControls;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                if (this.showFilterControls != value) {
                    this.showFilterControls = value;
                    if (this.Header != null) {
                        this.Header.SetFilterControls(this.showFilterControls);
                    }
                    this.Refresh();
                }
            }
        }
        /// <summary>
        /// Changing the value re-filters at once with the new case rule.
        /// </summary>
        [System.ComponentModel.Category("Behavior"), System.ComponentModel.DefaultValue(false), System.ComponentModel.Description("Treat filter strings case-insensitive for comparison.")]
        public bool IgnoreCase {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.ignoreCase;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                if (this.ignoreCase != value) {
                    this.ignoreCase = value;
                    this.FilterUpdate();
                }
            }
        }
        /// <summary>
        /// Repaints on change. WndProc shades the column only in details view.
        /// </summary>
        [System.ComponentModel.Category("Appearance"), System.ComponentModel.DefaultValue(true), System.ComponentModel.Description("In Details mode, the sorted column will be shaded.")]
        public bool ShadeSortedColumn {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.shadeSortedColumn;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                if (this.shadeSortedColumn != value) {
                    this.shadeSortedColumn = value;
                    this.Refresh();
                }
            }
        }
        /// <summary>
        /// Every assignment repaints, even when the color is the same.
        /// </summary>
        [System.ComponentModel.Category("Appearance"), System.ComponentModel.Description("Color of the shaded column in details mode")]
        public System.Drawing.Color ShadeColor {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.shadeColor;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.shadeColor = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Ignored for the current column, for an index at or past the column count, or when no
        /// header exists. Otherwise the header is marked and, in details view, the rows are
        /// re-sorted with the installed sorter.
        /// </summary>
        [System.ComponentModel.Category("Behavior"), System.ComponentModel.DefaultValue(0), System.ComponentModel.Description("The sorted column when in details mode.")]
        public int SortColumn {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.sortColumn;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                if (this.sortColumn != value && value < this.Columns.Count && this.Header != null) {
                    this.Header.SetSortColumn(this.sortColumn = value);
                    if (this.View == System.Windows.Forms.View.Details) {
                        this.Sort();
                    }
                }
            }
        }
        /// <summary>
        /// Ignored when unchanged or when no header exists. Otherwise the header gets the new
        /// direction, and details view re-sorts.
        /// </summary>
        [System.ComponentModel.Category("Behavior"), System.ComponentModel.DefaultValue(false), System.ComponentModel.Description("The order of the current sort. True is ascending."), System.ComponentModel.Browsable(false)]
        public bool SortAscending {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.sortAscending;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                if (this.sortAscending != value && this.Header != null) {
                    this.Header.SetSortAscending(this.sortAscending = value);
                    if (this.View == System.Windows.Forms.View.Details) {
                        this.Sort();
                    }
                }
            }
        }
        /// <summary>
        /// Appends the enabled built-in entries to the context menu in three groups: print, preview
        /// and page setup; then export and copy; then include, exclude and clear. Separators are
        /// added between the groups.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void createDynamicContextMenu() {
            // On the first call with a menu, the number of its own entries is recorded. From then
            // on, everything after them is treated as built-in and rebuilt.
            if (!this.dynamicMenuBuilt && this.dynamicMenuStart == -1 && this.ContextMenuStrip != null) {
                this.dynamicMenuBuilt = true;
                this.dynamicMenuStart = this.ContextMenuStrip.Items.Count;
            }
            // With no ContextMenuStrip, the entries go into a new strip.
            System.Windows.Forms.ContextMenuStrip menu = this.ContextMenuStrip;
            if (menu == null) {
                menu = new System.Windows.Forms.ContextMenuStrip();
            }
            // The built-in items of the last build are removed first. The separator splits the
            // strip's own items from the built-in ones. It is added only when the strip has items
            // of its own and at least one built-in action is switched on.
            if (this.dynamicMenuBuilt && this.dynamicMenuStart >= 0) {
                for (int index = menu.Items.Count - 1; index >= this.dynamicMenuStart; index--) {
                    menu.Items.RemoveAt(index);
                }
                if (this.dynamicMenuStart > 0 && (this.canCopy || this.canExcludeFilter || this.canExport || this.canIncludeFilter || this.canPageSetup || this.canPrint || this.canPrintPreview || this.canClearFilter)) {
                    menu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                }
            }
            // Print, preview, export and copy are added disabled when the list has no rows. Page
            // setup is always enabled.
            if (this.canPrint) {
                menu.Items.Add(Resources2.StringTable.Get(19092), this.headerImages.Images[1], new System.EventHandler(this.contextMenuPrintClick));
                if (this.Items.Count == 0) {
                    menu.Items[menu.Items.Count - 1].Enabled = false;
                }
            }
            if (this.canPrintPreview) {
                menu.Items.Add(Resources2.StringTable.Get(19106), this.headerImages.Images[2], new System.EventHandler(this.contextMenuPrintPreviewClick));
                if (this.Items.Count == 0) {
                    menu.Items[menu.Items.Count - 1].Enabled = false;
                }
            }
            if (this.canPageSetup) {
                menu.Items.Add(Resources2.StringTable.Get(19136), this.headerImages.Images[3], new System.EventHandler(this.ContextMenuPageSetupClick));
            }
            // Adds a separator after the print group when any later entry is switched on.
            if (this.canPrint || this.canPrintPreview || this.canPageSetup) {
                if (this.canExport || this.canCopy || this.canIncludeFilter || this.canExcludeFilter || this.canClearFilter || this.canCopy) {
                    menu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                }
            }
            if (this.canExport) {
                menu.Items.Add(Resources2.StringTable.Get(19160), this.headerImages.Images[4], new System.EventHandler(this.contextMenuExportListClick));
                if (this.Items.Count == 0) {
                    menu.Items[menu.Items.Count - 1].Enabled = false;
                }
            }
            if (this.canCopy) {
                menu.Items.Add(Resources2.StringTable.Get(19186), this.headerImages.Images[0], new System.EventHandler(this.contextMenuCopyClick));
                if (this.Items.Count == 0) {
                    menu.Items[menu.Items.Count - 1].Enabled = false;
                }
            }
            // Adds a separator after the export and copy group.
            if (this.canExport || this.canCopy) {
                if (this.canIncludeFilter || this.canExcludeFilter || this.canClearFilter || this.canCopy) {
                    menu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                }
            }
            // Include and exclude need a selected row, and they filter on the column under the
            // last click.
            if (this.canIncludeFilter) {
                menu.Items.Add(Resources2.StringTable.Get(19198), null, new System.EventHandler(this.contextMenuIncludeFilterClick));
                if (this.SelectedItems.Count == 0) {
                    menu.Items[menu.Items.Count - 1].Enabled = false;
                }
            }
            if (this.canExcludeFilter) {
                menu.Items.Add(Resources2.StringTable.Get(19238), null, new System.EventHandler(this.contextMenuExcludeFilterClick));
                if (this.SelectedItems.Count == 0) {
                    menu.Items[menu.Items.Count - 1].Enabled = false;
                }
            }
            if (this.canClearFilter) {
                menu.Items.Add(Resources2.StringTable.Get(19278), null, new System.EventHandler(this.ContextMenuClearFilterClick));
                if (this.activeFilters.Count == 0) {
                    menu.Items[menu.Items.Count - 1].Enabled = false;
                }
            }
        }
        /// <summary>
        /// Once the print dialog is accepted, starts a job from the first page and first row. An
        /// empty list only shows a message box, and any error is shown as a message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void contextMenuPrintClick(object sender, System.EventArgs e) {
            if (this.Items.Count == 0) {
                System.Windows.Forms.MessageBox.Show(Resources2.StringTable.Get(19308), Resources2.StringTable.Get(19340));
                return;
            }
            try {
                this.pageNumber = 1;
                this.printRow = 0;
                if (this.printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    this.printDocument.Print();
                }
            } catch (System.Exception ex) {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Preview runs the same PrintPage handler, so the cursor is reset to the first page and
        /// row before the dialog opens.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void contextMenuPrintPreviewClick(object sender, System.EventArgs e) {
            if (this.Items.Count == 0) {
                System.Windows.Forms.MessageBox.Show(Resources2.StringTable.Get(19308), Resources2.StringTable.Get(19340));
                return;
            }
            try {
                this.pageNumber = 1;
                this.printRow = 0;
                this.printPreviewDialog.ShowDialog();
            } catch (System.Exception ex) {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// The dialog edits printDocument's settings, which printing and preview then use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void ContextMenuPageSetupClick(object sender, System.EventArgs e) {
            try {
                this.pageSetupDialog.ShowDialog();
            } catch (System.Exception ex) {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Exports all shown rows as text joined by a resource separator to a file the user picks.
        /// It then passes the file name, wrapped in a resource string on each side, to
        /// Process.Start. Cancelling the dialog or having an empty list stops it before anything is
        /// written.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void contextMenuExportListClick(object sender, System.EventArgs e) {
            if (this.Items.Count == 0) {
                System.Windows.Forms.MessageBox.Show(Resources2.StringTable.Get(19308), Resources2.StringTable.Get(19340));
                return;
            }
            string fileFilter = Resources2.StringTable.Get(19360);
            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
            saveDialog.FileName = "";
            saveDialog.Filter = fileFilter;
            saveDialog.Title = Resources2.StringTable.Get(19410);
            if (saveDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
                return;
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            string exportText = this.CreateLVText(Resources2.StringTable.Get(1788), this);
            try {
                // The file is overwritten rather than appended, and written in Encoding.Default.
                System.IO.StreamWriter writer = new System.IO.StreamWriter(saveDialog.FileName, false, System.Text.Encoding.Default);
                writer.Write(exportText);
                writer.Close();
                // Process.Start runs half a second after the writer is closed.
                System.Threading.Thread.Sleep(500);
                System.Diagnostics.Process.Start(Resources2.StringTable.Get(19476) + saveDialog.FileName + Resources2.StringTable.Get(19476));
            } catch (System.Exception) {
                // A failure in writing the file or in starting it shows one fixed message.
                System.Windows.Forms.MessageBox.Show(Resources2.StringTable.Get(19482), Resources2.StringTable.Get(19566));
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Puts the same clipboard contents as CopyToClipboard, but does nothing for an empty list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void contextMenuCopyClick(object sender, System.EventArgs e) {
            if (this.Items.Count == 0) {
                return;
            }
            string plainText = this.CreateLVText(Resources2.StringTable.Get(18990), this);
            string csvText = this.CreateLVText(Resources2.StringTable.Get(13898), this);
            System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
            data.SetData(System.Windows.Forms.DataFormats.Text, true, plainText);
            data.SetData(System.Windows.Forms.DataFormats.CommaSeparatedValue, true, csvText);
            System.Windows.Forms.Clipboard.SetDataObject(data, true);
        }
        /// <summary>
        /// Keeps only rows whose value in the clicked column equals one of the selected rows'
        /// values. The new filter replaces the column's old one, is mirrored into the header text,
        /// and is applied.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void contextMenuIncludeFilterClick(object sender, System.EventArgs e) {
            // Any exception ends the action silently. A click outside a cell gives column -1, so
            // SubItems[-1] throws and nothing changes.
            try {
                int row = 0;
                int column = 0;
                this.GetClickedCell(ref row, ref column);
                System.Collections.Hashtable values = new System.Collections.Hashtable();
                FilterSettings.ColumnFilter filter;
                filter.Column = column;
                filter.FilterType = ListViewFilter.LVFFilterType.Equal;
                filter.Text = Resources2.StringTable.Get(16130);
                filter.DataType = this.Header.DataTypes.GetDataType(column);
                foreach (System.Windows.Forms.ListViewItem item in this.Items) {
                    // Collects the distinct texts of the selected rows in that column. Hashtable
                    // key order is not selection order, so the values can appear in the filter
                    // text in any order.
                    if (item.Index <= this.Items.Count && item.Selected && !values.ContainsKey(item.SubItems[column].Text)) {
                        values.Add(item.SubItems[column].Text, null);
                    }
                }
                foreach (string value in values.Keys) {
                    filter.Text += value;
                    filter.Text += Resources2.StringTable.Get(14228);
                }
                // The trailing separator is cut as one character.
                if (filter.Text.EndsWith(Resources2.StringTable.Get(14228))) {
                    filter.Text = filter.Text.Substring(0, filter.Text.Length - 1);
                }
                foreach (FilterSettings.ColumnFilter existing in this.activeFilters) {
                    if (existing.Column == column) {
                        this.activeFilters.Remove(existing);
                        break;
                    }
                }
                this.activeFilters.Add(filter);
                this.Header.Filters.SetFilter(column, filter.Text);
                this.FilterUpdate();
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Builds the filter the same way as the include action, but starts its text with a
        /// different resource string. The remaining steps, including the silent catch, are the
        /// same.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void contextMenuExcludeFilterClick(object sender, System.EventArgs e) {
            try {
                int row = 0;
                int column = 0;
                System.Collections.Hashtable values = new System.Collections.Hashtable();
                this.GetClickedCell(ref row, ref column);
                FilterSettings.ColumnFilter filter;
                filter.Column = column;
                filter.FilterType = ListViewFilter.LVFFilterType.Equal;
                filter.Text = Resources2.StringTable.Get(19584);
                filter.DataType = this.Header.DataTypes.GetDataType(column);
                foreach (System.Windows.Forms.ListViewItem item in this.Items) {
                    if (item.Index <= this.Items.Count && item.Selected && !values.ContainsKey(item.SubItems[column].Text)) {
                        values.Add(item.SubItems[column].Text, null);
                    }
                }
                foreach (string value in values.Keys) {
                    filter.Text += value;
                    filter.Text += Resources2.StringTable.Get(14228);
                }
                if (filter.Text.EndsWith(Resources2.StringTable.Get(14228))) {
                    filter.Text = filter.Text.Substring(0, filter.Text.Length - 1);
                }
                foreach (FilterSettings.ColumnFilter existing in this.activeFilters) {
                    if (existing.Column == column) {
                        this.activeFilters.Remove(existing);
                        break;
                    }
                }
                this.activeFilters.Add(filter);
                this.Header.Filters.SetFilter(column, filter.Text);
                this.FilterUpdate();
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Removes the filter on the clicked column, blanks its header text and re-filters. Other
        /// columns keep their filters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void ContextMenuClearFilterClick(object sender, System.EventArgs e) {
            int row = 0;
            int column = 0;
            this.GetClickedCell(ref row, ref column);
            foreach (FilterSettings.ColumnFilter existing in this.activeFilters) {
                if (existing.Column == column) {
                    this.activeFilters.Remove(existing);
                    break;
                }
            }
            this.Header.Filters.SetFilter(column, "");
            this.FilterUpdate();
        }
    }
}
