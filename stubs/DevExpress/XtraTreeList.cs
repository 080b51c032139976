// Stand-in for DevExpress.XtraTreeList (not served): a tree with columns, built on a TreeView whose
// node text lists the visible columns' values in their visible order, under a header of captions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public enum TreeListState { Regular, Editing, ColumnDragging }

    public enum HitInfoType { None, Cell, Column, Button }

    public class TreeListHitInfo
    {
        public HitInfoType HitInfoType { get; internal set; }
        public TreeListNode Node { get; internal set; }
    }

    public class BeforeExpandEventArgs : EventArgs
    {
        public BeforeExpandEventArgs(TreeListNode node) { Node = node; CanExpand = true; }
        public TreeListNode Node { get; private set; }
        public bool CanExpand { get; set; }
    }

    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

    public class GetCustomNodeCellStyleEventArgs : EventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance)
        {
            Node = node; Column = column; Appearance = appearance;
        }
        public TreeListNode Node { get; private set; }
        public TreeListColumn Column { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }

    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

    /// <summary>
    /// These option classes only store values; nothing in this stub reads them. In DevExpress they
    /// change behaviour, for example Editable and MultiSelect.
    /// </summary>
    public class TreeListOptionsBehavior { public bool Editable { get; set; } = true; }
    public class TreeListOptionsCustomization { public bool AllowFilter { get; set; } = true; }
    public class TreeListOptionsMenu { public bool EnableColumnMenu { get; set; } = true; public bool ShowExpandCollapseItems { get; set; } = true; }
    public class TreeListOptionsSelection { public bool EnableAppearanceFocusedCell { get; set; } = true; public bool MultiSelect { get; set; } public bool SelectNodesOnRightClick { get; set; } }
    public class TreeListOptionsView { public bool ShowIndicator { get; set; } = true; public DrawFocusRectStyle FocusRectStyle { get; set; } }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
        private readonly TreeList _owner;
        internal TreeListColumnCollection(TreeList owner) { _owner = owner; }

        public void AddRange(TreeListColumn[] columns) { foreach (var c in columns) Add(c); }

        /// <summary>The column with this field name, or null.</summary>
        public TreeListColumn this[string fieldName]
        {
            get { return this.FirstOrDefault(c => c.FieldName == fieldName); }
        }

        protected override void InsertItem(int index, TreeListColumn item)
        {
            item.TreeList = _owner;
            base.InsertItem(index, item);
            _owner.RefreshTexts();
        }
    }

    /// <summary>A tree whose nodes hold one value per column.</summary>
    public partial class TreeList : UserControl, ISupportInitialize
    {
        private readonly TreeView _tree = new TreeView();
        private readonly Label _header = new Label();
        private int _unboundLoad;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            Nodes = new TreeListNodes(this, null);
            _header.Dock = DockStyle.Top;
            _header.Height = 20;
            _header.BorderStyle = BorderStyle.FixedSingle;
            _header.TextAlign = ContentAlignment.MiddleLeft;
            _tree.Dock = DockStyle.Fill;
            _tree.HideSelection = false;
            _tree.BeforeExpand += (s, e) =>
            {
                var args = new BeforeExpandEventArgs((TreeListNode)e.Node.Tag);
                BeforeExpand?.Invoke(this, args);
                e.Cancel = !args.CanExpand;
            };
            _tree.MouseUp += (s, e) =>
            {
                // A right click always selects the node under the pointer here, whatever
                // OptionsSelection.SelectNodesOnRightClick says. DevExpress selects on right click
                // only when that option is true.
                if (e.Button == MouseButtons.Right)
                {
                    var hit = _tree.GetNodeAt(e.Location);
                    if (hit != null) _tree.SelectedNode = hit;
                }
                var p = PointToClient(_tree.PointToScreen(e.Location));
                OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
            };
            Controls.Add(_tree);
            Controls.Add(_header);
        }

        public TreeListColumnCollection Columns { get; private set; }
        public TreeListNodes Nodes { get; private set; }
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsCustomization OptionsCustomization { get; } = new TreeListOptionsCustomization();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        /// <summary>
        /// Always Regular in this stub. The DevExpress TreeList reports its current state, such as
        /// Editing while a cell editor is open.
        /// </summary>
        public TreeListState State { get { return TreeListState.Regular; } }

        public object SelectImageList
        {
            get { return _tree.ImageList; }
            // Anything other than a WinForms ImageList is dropped to null here. DevExpress also
            // accepts its own image collections.
            set { _tree.ImageList = value as ImageList; }
        }

        public event BeforeExpandEventHandler BeforeExpand;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;

        /// <summary>Adds a node under parent (or at the root) with one value per column, in column order.</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            var values = nodeData as object[] ?? ((nodeData as IEnumerable)?.Cast<object>().ToArray()) ?? new[] { nodeData };
            var node = new TreeListNode(this, values);
            (parentNode == null ? Nodes : parentNode.Nodes).Add(node);
            return node;
        }

        public void ClearNodes() { Nodes.Clear(); }

        public void BeginUnboundLoad() { if (_unboundLoad++ == 0) _tree.BeginUpdate(); }

        public void EndUnboundLoad() { if (_unboundLoad > 0 && --_unboundLoad == 0) _tree.EndUpdate(); }

        public TreeListNode FocusedNode
        {
            get { return _tree.SelectedNode?.Tag as TreeListNode; }
            set { _tree.SelectedNode = value?.TreeNode; }
        }

        /// <summary>The selected nodes: the focused one, if any.</summary>
        public IList<TreeListNode> Selection
        {
            // Holds at most the focused node. The DevExpress Selection can hold many nodes when
            // OptionsSelection.MultiSelect is on.
            get { return FocusedNode == null ? new List<TreeListNode>() : new List<TreeListNode> { FocusedNode }; }
        }

        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            var node = _tree.GetNodeAt(_tree.PointToClient(PointToScreen(pt)));
            // Reports only Cell or None. DevExpress also tells column headers, expand buttons and
            // other areas apart.
            return new TreeListHitInfo { Node = node?.Tag as TreeListNode, HitInfoType = node == null ? HitInfoType.None : HitInfoType.Cell };
        }

        internal IEnumerable<TreeListColumn> VisibleColumns
        {
            get { return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex); }
        }

        internal TreeView TreeView { get { return _tree; } }

        internal void RefreshTexts()
        {
            _header.Text = string.Join("  |  ", VisibleColumns.Select(c => c.Caption));
            foreach (var n in Nodes) n.RefreshText(true);
        }

        /// <summary>Builds the node's text and asks NodeCellStyle for each visible cell's font.</summary>
        internal void Render(TreeListNode node)
        {
            var cells = new List<string>();
            Font font = null;
            foreach (var c in VisibleColumns)
            {
                cells.Add(Convert.ToString(node.GetValue(c)));
                if (NodeCellStyle == null) continue;
                var appearance = new AppearanceObject { Font = Font };
                NodeCellStyle(this, new GetCustomNodeCellStyleEventArgs(node, c, appearance));
                // Only the font is applied, and it goes to the whole node text. DevExpress paints
                // each cell with its full appearance, colours included.
                if (!Equals(appearance.Font, Font)) font = appearance.Font;
            }
            node.TreeNode.Text = string.Join("  |  ", cells);
            node.TreeNode.NodeFont = font;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { RefreshTexts(); }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowMove { get; set; } = true;
        public bool AllowEdit { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public class TreeListColumn
    {
        private bool _visible;
        private int _visibleIndex = -1;

        internal TreeList TreeList { get; set; }
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();

        /// <summary>The column's position in its tree's column collection.</summary>
        public int AbsoluteIndex { get { return TreeList == null ? -1 : TreeList.Columns.IndexOf(this); } }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; TreeList?.RefreshTexts(); }
        }

        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set { _visibleIndex = value; TreeList?.RefreshTexts(); }
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly TreeList _tree;
        private readonly TreeListNode _owner;
        private readonly List<TreeListNode> _nodes = new List<TreeListNode>();

        internal TreeListNodes(TreeList tree, TreeListNode owner) { _tree = tree; _owner = owner; }

        public int Count { get { return _nodes.Count; } }
        public TreeListNode this[int index] { get { return _nodes[index]; } }

        internal void Add(TreeListNode node)
        {
            _nodes.Add(node);
            (_owner == null ? _tree.TreeView.Nodes : _owner.TreeNode.Nodes).Add(node.TreeNode);
        }

        internal void Clear()
        {
            _nodes.Clear();
            (_owner == null ? _tree.TreeView.Nodes : _owner.TreeNode.Nodes).Clear();
        }

        public IEnumerator<TreeListNode> GetEnumerator() { return _nodes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public partial class TreeListNode
    {
        private readonly TreeList _tree;
        private readonly object[] _values;

        internal TreeListNode(TreeList tree, object[] values)
        {
            _tree = tree;
            _values = values;
            TreeNode = new TreeNode { Tag = this };
            Nodes = new TreeListNodes(tree, this);
            tree.Render(this);
        }

        internal TreeNode TreeNode { get; private set; }
        public TreeListNodes Nodes { get; private set; }
        public TreeList TreeList { get { return _tree; } }
        public object Tag { get; set; }

        public int ImageIndex
        {
            get { return TreeNode.ImageIndex; }
            set { TreeNode.ImageIndex = value; }
        }

        public int SelectImageIndex
        {
            get { return TreeNode.SelectedImageIndex; }
            set { TreeNode.SelectedImageIndex = value; }
        }

        public bool Expanded
        {
            get { return TreeNode.IsExpanded; }
            set { if (value) TreeNode.Expand(); else TreeNode.Collapse(); }
        }

        /// <summary>The value in the column at this position of the tree's column collection.</summary>
        public object this[int columnIndex]
        {
            get { return columnIndex >= 0 && columnIndex < _values.Length ? _values[columnIndex] : null; }
        }

        public object GetValue(TreeListColumn column)
        {
            return this[column.AbsoluteIndex];
        }

        internal void RefreshText(bool deep)
        {
            _tree.Render(this);
            if (deep) foreach (var n in Nodes) n.RefreshText(true);
        }
    }
}
