/*
 * Three event-argument classes each hold one read-only value fixed at construction: a nullable
 * StateServerKey for a selected object, an integer object count, and an AppItem for a selected
 * app.
 */
using System;
using Sydavan.Client;
using DotNetBrowser.ListItems;

namespace DotNetBrowser
{
    public class ObjectSelectedEventArgs : System.EventArgs
    {
        protected Nullable<StateServerKey> _selectedItem;

        /// <summary>
        /// A null key is stored as given, so SelectedItem can report that no key came with the
        /// event.
        /// </summary>
        public ObjectSelectedEventArgs(Nullable<StateServerKey> selectedItem)
        {
            _selectedItem = selectedItem;
        }

        public Nullable<StateServerKey> SelectedItem
        {
            get { return _selectedItem; }
        }
    }

    public class ObjectCountChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Protected, so derived classes can change the count even though ObjectCount has no
        /// setter.
        /// </summary>
        protected int _objectCount;

        public ObjectCountChangedEventArgs(int objectCount)
        {
            _objectCount = objectCount;
        }

        public int ObjectCount
        {
            get { return _objectCount; }
        }
    }

    public class AppSelectedEventArgs : System.EventArgs
    {
        protected AppItem _selectedItem;

        public AppSelectedEventArgs(AppItem selectedItem)
        {
            _selectedItem = selectedItem;
        }

        public AppItem SelectedItem
        {
            get { return _selectedItem; }
        }
    }
}
