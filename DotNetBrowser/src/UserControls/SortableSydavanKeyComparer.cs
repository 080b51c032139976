/*
 * Orders SortableSydavanKey items by their SortingValue, choosing how to compare from the sort
 * column's Tag and flipping the sign for descending order. The constructor reads the column, order
 * and Tag once from an ObjectListSortParams, so later changes to that column's Tag do not affect
 * an existing comparer. Compare unboxes both SortingValue objects to the type matching the chosen
 * sort kind; the decimal, time span and date cases return only -1, 0 or 1.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DotNetBrowser.UserControls
{
    /// <summary>
    /// Compares SortableSydavanKeys.
    /// </summary>
    internal class SortableSydavanKeyComparer : IComparer<SortableSydavanKey>
    {


        private int _col;
        private SortType _sortType;
        private SortOrder _order = SortOrder.Ascending;

        /// <summary>
        /// Constructs an instance of SortableSydavanKeyComparer.
        /// </summary>
        public SortableSydavanKeyComparer(ObjectListSortParams sortParams)
        {
            _col = sortParams.Column;
            _order = sortParams.Order;
            // The column's Tag must be a string naming a SortType member with exact casing, since
            // this Enum.Parse overload is case-sensitive; any other Tag makes the constructor
            // throw.
            _sortType = (SortType)Enum.Parse(typeof(SortType), (String)sortParams.ListView.Columns[sortParams.Column].Tag);
        }

        /// <summary>
        /// Compares two objects of type SortableSydavanKey.
        /// </summary>
        public int Compare(SortableSydavanKey x, SortableSydavanKey y)
        {
            int result = 0;

            switch (_sortType)
            {
                case SortType.StringSort:
                    // String.Compare is culture-sensitive and orders a null value before any
                    // string, with two nulls equal.
                    result = String.Compare((String)x.SortingValue, (String)y.SortingValue);
                    break;
                case SortType.IntSort:
                    Int32 xInt = 0;
                    Int32 yInt = 0;
                    // Each SortingValue must be a boxed Int32; a boxed long, a boxed short or null
                    // makes the unboxing cast throw instead of comparing.
                    xInt = (Int32)x.SortingValue;
                    yInt = (Int32)y.SortingValue;
                    
                    result = xInt.CompareTo(yInt);
                    
                    break;
                case SortType.BoolSort:
                    Boolean xBool = false;
                    Boolean yBool = false;
                    xBool = (Boolean)x.SortingValue;
                    yBool = (Boolean)y.SortingValue;

                    result = xBool.CompareTo(yBool);

                    break;
                case SortType.DecimalSort:
                    decimal xDec = 0.0M;
                    decimal yDec = 0.0M;
                    xDec = (decimal)x.SortingValue;
                    yDec = (decimal)y.SortingValue;

                    // Only the sign of the difference is kept, e.g. 2.5 and 1.0 give 1.5 and a
                    // result of 1.
                    decimal decDif = xDec - yDec;
                    if (decDif > 0)
                    {
                        result = 1;
                    }
                    else if (decDif < 0)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                    break;

                case SortType.TimespanSort:
                    TimeSpan xTimeSpan = TimeSpan.MinValue;
                    TimeSpan yTimeSpan = TimeSpan.MinValue;
                    xTimeSpan = (TimeSpan)x.SortingValue;
                    yTimeSpan = (TimeSpan)y.SortingValue;

                    if (xTimeSpan > yTimeSpan)
                    {
                        result = 1;
                    }
                    else if (xTimeSpan < yTimeSpan)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }

                    break;


                case SortType.DatetimeSort:
                    DateTime xDateTime = DateTime.MinValue;
                    DateTime yDateTime = DateTime.MinValue;
                    xDateTime = (DateTime)x.SortingValue;
                    yDateTime = (DateTime)y.SortingValue;

                    if (xDateTime > yDateTime)
                    {
                        result = 1;
                    }
                    else if (xDateTime < yDateTime)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }

                    break;
                // A SortType value with no case here throws NotImplementedException at the first
                // comparison, not in the constructor.
                default:
                    throw new NotImplementedException("Unknown sort type.");

            }

            // Negating reverses the order, e.g. ascending 3 against 5 gives -1 and descending
            // gives 1; any order other than Descending, None included, sorts ascending.
            if (_order == SortOrder.Descending)
            {
                result = -result;
            }

            return result;
        }

  


    }
}
