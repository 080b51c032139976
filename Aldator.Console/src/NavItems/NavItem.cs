/*
 * Base class for navigation tree entries. All items share one flat list. Each item points to its
 * parent through ParentNavId and finds its TreeList node by NavId, so the tree structure is held
 * in Guids rather than object references. Property edits go through SetField, which raises
 * PropertyChanged. The detail tab is built once, on first access, by the subclass factory.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using DevExpress.XtraTreeList.Nodes;
using Aldator.Console.UserControls;
using DevExpress.XtraTreeList;

namespace Aldator.Console.NavItems
{
    /// <summary>
    /// An item in the navigation tree
    /// </summary>
    [DebuggerDisplay("{Text}")]
    abstract class NavItem : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        DetailTab _detailTab = null;

        private Guid _navId;
        private Guid _parentNavId;
        private string _text;
        int _imageIndex;


        public TreeList TreeList { get; set; }
        public IList<NavItem> NavItems { get; set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the old one under the default
        /// comparer, so setting the same Text twice sends only one notification. CallerMemberName
        /// supplies the property name.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Each item gets a fresh NavId. ParentNavId starts empty, which marks a root item until
        /// the caller assigns a parent.
        /// </summary>
        public NavItem(TreeList parent, IList<NavItem> navItems)
        {
            TreeList = parent;
            NavItems = navItems;
            _navId = Guid.NewGuid();
            _parentNavId = Guid.Empty;
        }

        public Guid NavId
        {
            get { return this._navId; }
            set { SetField(ref _navId, value); }
        }
        public Guid ParentNavId
        {
            get { return this._parentNavId; }
            set { SetField(ref _parentNavId, value); }
        }
        public string Text
        {
            get { return this._text; }
            set { SetField(ref _text, value); }
        }

        public int ImageIndex
        {
            get { return this._imageIndex; }
            // This setter stores the value without going through SetField, so it raises no
            // PropertyChanged. It pushes the index straight to the tree node when one exists;
            // before the node exists it only stores the value.
            set
            {
                _imageIndex = value;
                TreeListNode node = TreeList.FindNodeByKeyID(NavId);
                if(node != null)
                {
                    node.StateImageIndex = value;
                }
            }
        }

        public IEnumerable<NavItem> Children
        {
            // Scans the whole shared list on every enumeration and yields, in list order, the
            // items whose ParentNavId equals this NavId.
            get
            {
                foreach (var child in NavItems)
                {
                    if (child.ParentNavId == NavId)
                    {
                        yield return child;
                    }
                }
            }
        }

        internal DetailTab DetailTab
        {
            get
            {
                // Created on first access and cached for the rest of the item's lifetime.
                if (_detailTab == null)
                {
                    _detailTab = CreateDetailTab();
                }
                return _detailTab;
            }
        }

        internal TreeListNode TreeListNode
        {
            // Looked up on every call. Returns null when the tree has no node keyed by this NavId.
            get { return TreeList.FindNodeByKeyID(NavId); }
        }

        internal virtual void OnSelected()
        {
            // do nothing by default
        }

        protected abstract DetailTab CreateDetailTab();

        internal abstract string TitleText { get; }

        protected virtual void Dispose(bool disposing) { }

        /// <summary>
        /// Subclasses unhook their event handlers in Dispose(bool). There is no finalizer, so this
        /// public method is the only caller.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
