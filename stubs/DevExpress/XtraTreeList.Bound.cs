// Stand-in for DevExpress.XtraTreeList's bound mode (not served): a tree built from a list data source
// (KeyFieldName / ParentFieldName, the root's parent value RootValue), rebuilt when the list changes;
// a node's Id is its item's index in the list. Raises GetStateImage, SelectionChanged and PopupMenuShowing.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum TreeListViewStyle { Default, TreeList, TreeView }

    public class GetStateImageEventArgs : EventArgs
    {
        public GetStateImageEventArgs(TreeListNode node) { Node = node; NodeImageIndex = -1; }
        public TreeListNode Node { get; }
        public int NodeImageIndex { get; set; }
    }
    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public Point Point { get; set; }
        public bool Allow { get; set; } = true;
        public Utils.Menu.DXPopupMenu Menu { get; } = new Utils.Menu.DXPopupMenu();
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public partial class TreeList
    {
        private object _dataSource;
        private bool _boundHooked;
        private bool _rebuilding;

        public string KeyFieldName { get; set; } = "ID";
        public string ParentFieldName { get; set; } = "ParentID";
        public string TreeViewFieldName { get; set; }
        public string ImageIndexFieldName { get; set; }
        public object RootValue { get; set; }
        public object StateImageList { get; set; }
        public object MenuManager { get; set; }
        public bool ActiveFilterEnabled { get; set; }
        public int FixedLineWidth { get; set; }
        public int HorzScrollStep { get; set; }
        public int MinWidth { get; set; }
        public int TreeLevelWidth { get; set; }
        public TreeListViewStyle ViewStyle { get; set; }
        public dynamic OptionsFilter { get; } = new OptionsBag();

        public event GetStateImageEventHandler GetStateImage;
        public event EventHandler SelectionChanged;
        public event PopupMenuShowingEventHandler PopupMenuShowing;

        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource is IBindingList old) old.ListChanged -= OnListChanged;
                _dataSource = value;
                if (_dataSource is IBindingList list) list.ListChanged += OnListChanged;
                if (!_boundHooked)
                {
                    _boundHooked = true;
                    TreeView.AfterSelect += (s, e) => { if (!_rebuilding) SelectionChanged?.Invoke(this, EventArgs.Empty); };
                }
                RebuildBound();
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (InvokeRequired) BeginInvoke((MethodInvoker)RebuildBound); else RebuildBound();
        }

        private static object Field(object item, string name) =>
            name == null || item == null ? null : TypeDescriptor.GetProperties(item)[name]?.GetValue(item);

        /// <summary>Builds the nodes from the list: each item under the item whose key is its parent value.</summary>
        private void RebuildBound()
        {
            var list = _dataSource as IList;
            object focusedKey = FocusedNode?.Key;
            _rebuilding = true;
            TreeView.BeginUpdate();
            Nodes.Clear();
            if (list != null)
            {
                var nodes = new TreeListNode[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    var values = Columns.Select(c => Field(item, c.FieldName) ?? Field(item, TreeViewFieldName)).ToArray();
                    if (values.Length == 0) values = new[] { Field(item, TreeViewFieldName) };
                    nodes[i] = new TreeListNode(this, values) { Id = i, Key = Field(item, KeyFieldName) };
                }
                for (int pass = 0, placed = 0; placed < list.Count && pass < list.Count + 1; pass++)
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (nodes[i].TreeNode.Parent != null || nodes[i].TreeNode.TreeView != null) continue;
                        object parent = Field(list[i], ParentFieldName);
                        var parentNode = nodes.FirstOrDefault(n => n != nodes[i] && Equals(n.Key, parent));
                        if (parentNode == null && (Equals(parent, RootValue) || RootValue == null || pass > 0)) { Nodes.Add(nodes[i]); placed++; }
                        else if (parentNode != null && (parentNode.TreeNode.TreeView != null)) { parentNode.Nodes.Add(nodes[i]); placed++; }
                    }
                foreach (var n in nodes)
                {
                    var args = new GetStateImageEventArgs(n);
                    // Raised once for each node per rebuild, not while drawing as in DevExpress,
                    // so a node's state image stays fixed until the next rebuild.
                    GetStateImage?.Invoke(this, args);
                    n.StateImageIndex = args.NodeImageIndex;
                }
                // Every rebuild expands all nodes, whereas a DevExpress tree starts collapsed
                // unless expanded in code.
                TreeView.ExpandAll();
            }
            TreeView.EndUpdate();
            var focused = focusedKey == null ? null : FindNodeByKeyID(focusedKey);
            if (focused != null) FocusedNode = focused;
            _rebuilding = false;
            if (focusedKey != null && focused == null) SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public TreeListNode FindNodeByKeyID(object key)
        {
            return AllNodes(Nodes).FirstOrDefault(n => Equals(n.Key, key));
        }

        private static System.Collections.Generic.IEnumerable<TreeListNode> AllNodes(TreeListNodes nodes)
        {
            foreach (var n in nodes)
            {
                yield return n;
                foreach (var c in AllNodes(n.Nodes)) yield return c;
            }
        }

        public void RefreshDataSource() { RebuildBound(); }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right && PopupMenuShowing != null)
                PopupMenuShowing(this, new PopupMenuShowingEventArgs { Point = e.Location });
        }
    }

}

namespace DevExpress.XtraTreeList.Nodes
{
    public partial class TreeListNode
    {
        public int Id { get; internal set; } = -1;
        internal object Key { get; set; }
        public int StateImageIndex { get; set; } = -1;
        public TreeListNode ParentNode => TreeNode.Parent?.Tag as TreeListNode;
        public void Expand() { TreeNode.Expand(); }
    }
}
