namespace DotNetBrowser.UserControls
{
    /// <summary>How an object-list column sorts; the columns name it in their Tag.</summary>
    internal enum SortType
    {
        StringSort,
        IntSort,
        BoolSort,
        DecimalSort,
        TimespanSort,
        DatetimeSort
    }
}
