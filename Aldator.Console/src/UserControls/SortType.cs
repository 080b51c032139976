/*
 * Enumerates the kinds of value a user control can sort by.
 */
using System;

namespace Aldator.Console.UserControls
{
    enum SortType 
    {
        StringSort,
        IntSort,
        DecimalSort,
        TimespanSort,
        IPAddressSort
    }
}
