/*
 * Holds one grid cell's position in the grid's state list, which chooses how the cell is painted,
 * plus an arbitrary caller object carried alongside it.
 */
using System;

namespace Aldator.Console.UserControls
{
    /// <summary>
    /// Summary description for StatusGridItem.
    /// </summary>
    [Serializable]
    public class StatusGridItem
    {
        private object _tag = null;
        /// <summary>
        /// -1 until set; painting uses the value directly as a state list index.
        /// </summary>
        private int _stateListIndex = -1;

        public StatusGridItem()
        {
        }
        public StatusGridItem(int stateListIndex, object tag)
        {
            _stateListIndex = stateListIndex;
            _tag = tag;
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public int StateListIndex
        {
            get { return _stateListIndex; }
            set { _stateListIndex = value; }
        }
    }
}
