/*
 * Carries the grid cell that a click selected, and its position in the grid's item list, to
 * handlers of the grid's selection event.
 */
using System;

namespace Aldator.Console.UserControls
{
    /// <summary>
    /// Summary description for SelectedGridItemChangedEventArgs.
    /// </summary>
    public class SelectedGridItemChangedEventArgs : System.EventArgs
    {
        private StatusGridItem _selectedItem;
        /// <summary>
        /// -1 is only the field default; the constructor always overwrites it.
        /// </summary>
        private int _index = -1;

        public SelectedGridItemChangedEventArgs(StatusGridItem selectedItem, int index)
        {
            _selectedItem = selectedItem;
            _index = index;
        }

        public StatusGridItem SelectedItem
        {
            get { return _selectedItem; }
        }

        public int SelectedIndex
        {
            get { return _index; }
        }
    }
}
