/*
 * Carries a column index, a sort direction and the list view they apply to into
 * SortableSydavanKeyComparer, which reads that column's Tag from the list view to choose how to
 * compare.
 */
using System.Windows.Forms;

namespace DotNetBrowser.UserControls
{
    /// <summary>
    /// Stores the parameters that SortableSydavanKeyComparer needs to sort items in an ObjectList.
    /// </summary>
    internal class ObjectListSortParams
    {

        private int _column;
        /// <summary>
        /// The Ascending initializer is always replaced by the constructor's argument.
        /// </summary>
        private SortOrder _order = SortOrder.Ascending;
        private ListView _listView;

        /// <summary>
        /// Nothing is checked here; the comparer indexes ListView.Columns with column, so it must
        /// be a valid column index and the list view must not be null.
        /// </summary>
        public ObjectListSortParams(int column, SortOrder order, ListView listView)
        {
            _column = column;
            _order = order;
            _listView = listView;
        }
        
        public int Column
        {
            get
            {
                return _column;
            }
        }

        public SortOrder Order
        {
            get
            {
                return _order;
            }
        }

        public ListView ListView
        {
            get
            {
                return _listView;
            }
        }
    }
}
