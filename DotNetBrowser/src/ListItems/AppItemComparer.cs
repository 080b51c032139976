/*
 * Sorts the application list by one column for a ListView. The name column is compared as text,
 * and the other columns as numbers when both cells parse. Descending order negates the result.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace DotNetBrowser.ListItems
{
    /// <summary>
    /// Orders the application list by one column: the name as text, the other columns as numbers.
    /// </summary>
    public class AppItemComparer : IComparer
    {
        private readonly int _column;
        private readonly SortOrder _order;

        public AppItemComparer(int column, SortOrder order)
        {
            _column = column;
            _order = order;
        }

        public int Compare(object x, object y)
        {
            string a = CellText((ListViewItem)x), b = CellText((ListViewItem)y);
            ulong na, nb;
            // Column 1 with "9" and "10" compares 9 < 10, while text order would put "10" first.
            // If either cell fails to parse, as an empty cell does, the text comparison is used.
            int result = _column > 0 && ulong.TryParse(a, out na) && ulong.TryParse(b, out nb)
                ? na.CompareTo(nb)
                : string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
            return _order == SortOrder.Descending ? -result : result;
        }

        private string CellText(ListViewItem item)
        {
            // A row without that column, such as one without stats, sorts as an empty string.
            return _column < item.SubItems.Count ? item.SubItems[_column].Text : string.Empty;
        }
    }
}
