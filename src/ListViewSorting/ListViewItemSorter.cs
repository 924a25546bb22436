/*
 * Sorts ListView rows by one column, taking the sort column, the direction and the column data
 * types from filter settings given at construction. Compare picks a numeric, text or date
 * comparison based on the column's type. Rows that lack the column sort first when ascending. On a
 * date tie, Compare moves to the next column, compares again through itself, then restores its own
 * state, so one instance should not serve two sorts at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ListViewSorting
{
    /// <summary>
    /// Column types looked up during date tie-breaks are cached in Types, keyed by column index.
    /// </summary>
    class ListViewItemSorter : IComparer<ListViewItem>
    {
        /// <summary>
        /// An out-of-range column index is sorted as text, and the sort column's type is seeded
        /// into the cache so tie-break lookups can find it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ListViewItemSorter(int a, bool b, Columns.FilterSettings c)
        {
            this.ascending = true;

            this.col = a;
            this.ascending = b;
            this.filter = c;
            if (this.col >= 0 && this.col < this.filter.columnInfo.columnsType.Count)
            {
                this.type = this.filter.columnInfo.columnsType.GetDataType(this.col);
            }
            else
            {
                this.type = ListViewFilter.LVFDataType.String;
            }

            this.Types = new Hashtable();
            this.Types.Add(this.col, this.type);
        }

        /// <summary>
        /// Accepts an optional leading minus, digits and at most one dot after the first character;
        /// a space after any digit ends the check early, so "50.30 MM" counts as numeric.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsNumeric(string str)
        {
            try
            {
                if (str.Length==0) return false;
                int nDot = 0;
                bool fDigit = false;
                for (int i = 0; i < str.Length; ++i)
                {
                    if (Char.IsDigit(str[i]))
                    {
                        fDigit = true;
                        continue;
                    }
                    if (i == 0 && str[i] == '-') continue;

                    if (i > 0 && str[i] == '.') // like 50.55.55
                    {
                        nDot++;
                        if (nDot > 1) return false;
                        continue;
                    }

                    if (fDigit && str[i] == ' ') // like "50.30 MM"
                    {
                        return true;
                    }
                    return false;
                }

                // Reached only when every character passed the loop; a lone "-" passes the loop
                // but fails here.
                double.Parse(str, Utilities.AppHelper.NumberFormat);
                return true;
            }
            catch { return false; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Compare(ListViewItem x, ListViewItem y)
        {
            // A negative column means there is no sort column, so every pair is equal.
            if (col < 0) return 0;

            // When only one row has a subitem at the column, that shorter row goes first ascending
            // and last descending.
            if (x.SubItems.Count < col+1 && y.SubItems.Count >= col+1)
            {
                if (!ascending) return 1;
                return -1;
            }
            if (x.SubItems.Count >= col+1 && y.SubItems.Count < col+1)
            {
                if (!ascending) return -1;
                return 1;
            }
            if (x.SubItems.Count < col+1 && y.SubItems.Count < col+1) return 0;

            if (type==ListViewFilter.LVFDataType.Auto || type == ListViewFilter.LVFDataType.Number)
            {
                int Result = 0;
                try
                {
                    // With this replacement, "1,234.5" becomes "1.234.5", which has two dots and
                    // so is compared as text.
                    string sx = x.SubItems[col].Text.Replace(',', '.');    // Decimal dot character for ru-RU setting is comma instead of a dot
                    string sy = y.SubItems[col].Text.Replace(',', '.');

                    bool IsDouble_X = IsNumeric(sx);
                    bool IsDouble_Y = IsNumeric(sy);

                    if (IsDouble_X && IsDouble_Y)
                    {
                        double dx;
                        // Only the text before the first space is parsed, so "50.30 MM" compares
                        // as 50.30.
                        if (sx.IndexOf(' ') >= 0) dx = double.Parse(sx.Substring(0, sx.IndexOf(' ')), Utilities.AppHelper.NumberFormat);
                        else dx = double.Parse(sx, Utilities.AppHelper.NumberFormat);
                        double dy;
                        if (sy.IndexOf(' ') >= 0) dy = double.Parse(sy.Substring(0, sy.IndexOf(' ')), Utilities.AppHelper.NumberFormat);
                        else dy = double.Parse(sy, Utilities.AppHelper.NumberFormat);
                        if (ascending)
                        {
                            if (dx < dy) return -1;
                            if (dx > dy) return 1;
                        }
                        else
                        {
                            if (dx < dy) return 1;
                            if (dx > dy) return -1;
                        }
                        return 0;
                    }
                    else
                    {
                        if (ascending) Result = String.Compare(sx, sy);
                        else Result = String.Compare(sy, sx);
                    }
                }
                catch (Exception) { }
                // If parsing throws, Result is still 0 and the pair counts as equal.
                return Result;
            }
            else
            if (type == ListViewFilter.LVFDataType.String)
            {
                // Uses String.Compare's culture-sensitive ordering, negated for descending.
                return String.Compare(x.SubItems[col].Text, y.SubItems[col].Text) * (ascending ? +1 : -1);               
            }
            else
            if (type == ListViewFilter.LVFDataType.Date)
            {
                string sx = x.SubItems[col].Text;
                string sy = y.SubItems[col].Text;
                // Two non-empty dates are parsed and compared; an empty date sorts first
                // ascending, and two empty dates fall through to 0.
                if (sx != "" && sy != "")
                {
                    try
                    {
                        DateTime fDate = Convert.ToDateTime(sx);
                        DateTime lDate = Convert.ToDateTime(sy);
                        int result = DateTime.Compare(fDate, lDate) * (ascending ? +1 : -1);
                        // Only x's subitem count is checked here; if y lacks the next column, the
                        // missing-column rules in the recursive call decide.
                        if (result == 0 && x.SubItems.Count > col + 1)
                        {   // Next column compare if previous columns equals
                            // col and type are shared fields, so they are switched to the next
                            // column for the recursive call and restored right after it; a next
                            // date column can chain the tie-break further.
                            col = col + 1;

                            ListViewFilter.LVFDataType oldCType = type;
                            // The next column's type comes from the cache, or is looked up once
                            // (text when out of range) and then stored.
                            if (Types.Contains(this.col))
                                type = (ListViewFilter.LVFDataType)Types[this.col];
                            else
                            {
                                if (col >= 0 && col < this.filter.columnInfo.columnsType.Count)
                                {
                                    type = this.filter.columnInfo.columnsType.GetDataType(this.col);
                                }
                                else
                                {
                                    type = ListViewFilter.LVFDataType.String;
                                }

                                Types.Add(this.col, this.type);
                            }


                            result = Compare(x, y);
                            col = col - 1;
                            type = oldCType;

                            return result;
                        }
                        return result;
                    }
                    catch { /* Convert.ToDateTime raises exception if Datetime contains not only date/time/sec, in this case, just ignore data (that should not be an exception in normal case, bun for fail-safe) */ }
                }
                else
                {
                    if (sx == "")
                    {
                        if (!ascending) return 1;
                        return -1;
                    }
                    else
                    if (sy == "")
                    {
                        if (!ascending) return -1;
                        return 1;
                    }
                }
            }
            
            // Reached when date parsing fails, and for any data type not handled above.
            return 0;
        }
        int col;
        bool ascending;
        Columns.FilterSettings filter;
        ListViewFilter.LVFDataType type;
        Hashtable Types;
    }
}
