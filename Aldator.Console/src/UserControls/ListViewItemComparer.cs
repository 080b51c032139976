/*
 * Compares two ListView rows by the text or tag of one column, for use as a ListView sort
 * comparer. The constructor fixes the column, the direction and the comparison kind once, and the
 * column header's Tag picks the kind. Compare then switches on that kind for every pair of rows.
 * Cells that cannot be read as the chosen kind compare as zero or a minimum value instead of
 * failing. A descending order comes from negating the ascending result.
 */
using System.Collections;
using System.Windows.Forms;

namespace Aldator.Console.UserControls
{
  /// <summary>
  ///  This class is an implementation of the 'IComparer' interface.
  ///  It was copied from an example at the web site:
  ///  http://msdn.microsoft.com/library/en-us/dnwinforms/html/listviewsort.asp
  /// </summary>
  class ListViewItemComparer : IComparer
  {
    private int _col;
    private SortType _sortType;
    private SortOrder _order = SortOrder.Ascending;

    public ListViewItemComparer(int column, SortOrder order, ListView listView)
    {
      _col = column;
      _order = order;

      // A header with no Tag sorts as plain text; otherwise the Tag must be a string holding a
      // SortType member name, which is parsed here once.
      if (listView.Columns[column].Tag == null)
        _sortType = SortType.StringSort;
      else
        _sortType = (SortType)System.Enum.Parse(typeof(SortType), (string)listView.Columns[column].Tag);
    }

    public int Compare(object x, object y)
    {
      int returnVal = 0;

      switch (_sortType)
      {
        case SortType.StringSort:
          returnVal = string.Compare(((ListViewItem)x).SubItems[_col].Text,
            ((ListViewItem)y).SubItems[_col].Text);
          break;

        // TryParse leaves zero when parsing fails, so "12" against "n/a" compares as 12 against 0
        // and returns 1.
        case SortType.IntSort:
          long x1 = 0;
          long y1 = 0;
          try
          {
            if (x != null)
              long.TryParse(((ListViewItem)x).SubItems[_col].Text, out x1);
            if (y != null)
              long.TryParse(((ListViewItem)y).SubItems[_col].Text, out y1);
          }
          catch
          {
            // Invalid cell value -- display as zero.
          }

          returnVal = x1.CompareTo(y1);
          break;

        case SortType.DecimalSort:
          decimal x2 = 0;
          decimal y2 = 0;
          try
          {
            if (x != null)
              decimal.TryParse(((ListViewItem)x).SubItems[_col].Text, out x2);
            if (y != null)
              decimal.TryParse(((ListViewItem)y).SubItems[_col].Text, out y2);
          }
          catch
          {
            // Invalid cell value -- display as zero.
          }

          // Taking the sign of the difference maps any ordering to exactly -1, 0 or 1.
          decimal delta = x2 - y2;
          if (delta > 0)
            returnVal = 1;
          else if (delta < 0)
            returnVal = -1;
          else
            returnVal = 0;
          break;

        case SortType.TimespanSort:
          // Use tag values instead of cell text.
          System.TimeSpan x3 = System.TimeSpan.MinValue;
          // Items whose sub-item Tag is not a TimeSpan keep MinValue, so in ascending order they
          // sort before every real duration.
          System.TimeSpan y3 = System.TimeSpan.MinValue;
          try
          {
            if (x != null && ((ListViewItem)x).SubItems[_col].Tag is System.TimeSpan)
              x3 = (System.TimeSpan)((ListViewItem)x).SubItems[_col].Tag;
            if (y != null && ((ListViewItem)y).SubItems[_col].Tag is System.TimeSpan)
              y3 = (System.TimeSpan)((ListViewItem)y).SubItems[_col].Tag;
          }
          catch
          {
            // Invalid cell value -- display as zero.
          }

          if (x3 > y3)
            returnVal = 1;
          else if (x3 < y3)
            returnVal = -1;
          else
            returnVal = 0;
          break;

        case SortType.IPAddressSort:
          System.Version x4 = null;
          System.Version y4 = null;

          try
          {
            string text = ((ListViewItem)x).SubItems[_col].Text;
            int index = text.IndexOfAny(ipAddressDelimiters);
            if (index > 0)
              text = text.Substring(0, index);
            x4 = new System.Version(text);
          }
          catch
          {
            // Invalid cell value -- display as zero.
            x4 = new System.Version(0, 0, 0, 0);
          }

          try
          {
            string text = ((ListViewItem)y).SubItems[_col].Text;
            int index = text.IndexOfAny(ipAddressDelimiters);
            if (index > 0)
              text = text.Substring(0, index);
            y4 = new System.Version(text);
          }
          catch
          {
            // Invalid cell value -- display as zero.
            y4 = new System.Version(0, 0, 0, 0);
          }

          returnVal = x4.CompareTo(y4);
          break;

        default:
          throw new System.NotImplementedException("Unknown sort type.");
      }

      // Determine whether the sort order is descending.
      if (_order == SortOrder.Descending)
        // Invert the value returned by String.Compare.
        returnVal = -returnVal;
      return returnVal;
    }

    /// <summary>
    /// These characters end the address part of a cell, and both IP parsing blocks use them.
    /// </summary>
    static private char[] ipAddressDelimiters = { ',', ' ', '\t' };
  }
}
