/*
 * Shows an arbitrary object as a lazily filled tree in a DevExpress TreeList with Name, Size,
 * Value and Type columns. SetSelectedObject resets the tree, builds a root node for the object and
 * fills two levels of members through ShowChildMembers; treeList_BeforeExpand keeps populating one
 * level ahead as the user opens nodes. Every node's Tag holds the live value it represents, and
 * ShowChildMembers reads children from that Tag, so Tags must stay set on every populated node.
 * GetDisplayValue turns each value into the Value text, and the mouse and context-menu handlers
 * move focus so a copy acts on the clicked row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;

namespace Aldator.Browser.UserControls
{
    public partial class ObjectTreeView : XtraUserControl
    {
        public ObjectTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The size dictionary only affects the first level of children, and only when the object
        /// is a session item collection; passing null also hides the Size column.
        /// </summary>
        public void SetSelectedObject(object selectedObject, string objectName,
            Dictionary<string, long> sessionItemSizes)
        {
            if (selectedObject == null)
            {
                treeList.ClearNodes();
                return;
            }

            if (sessionItemSizes == null)
                treeList.Columns["Size"].Visible = false;
            else
                treeList.Columns["Size"].Visible = true;

            DisplayObject(selectedObject, objectName, sessionItemSizes);
        }

        /// <summary>
        /// Fields are returned in the column order Name, Size, Value, Type, which AppendNode maps
        /// to columns by position. Any negative size means no size: -1 gives "", 42 gives "42".
        /// </summary>
        public string[] CreateRowRecord(string name, long size, string value, string type)
        {
            var sizeStr = size < 0 ? string.Empty : size.ToString();
            return new[] { name, sizeStr, value, type };
        }

        private void DisplayObject(object selectedObject, string objectName,
            Dictionary<string, long> sessionItemSizes)
        {
            try
            {
                // Batches node additions so the tree is not redrawn for each appended row.
                treeList.BeginUnboundLoad();

                treeList.ClearNodes();

                if (selectedObject == null)
                {
                    treeList.EndUnboundLoad();
                    return;
                }

                var rowRecord = CreateRowRecord(objectName, -1, GetDisplayValue(selectedObject),
                    selectedObject.GetType().ToString());
                var rootNode = treeList.AppendNode(rowRecord, null);
                rootNode.ImageIndex = (int)ViewerImageListIndex.Class;
                rootNode.SelectImageIndex = (int)ViewerImageListIndex.Class;
                rootNode.Tag = selectedObject;
                // Passing recurse as true fills the children and their children, so the root's
                // children already show expand buttons.
                ShowChildMembers(rootNode, true, sessionItemSizes);
                rootNode.Expanded = true;
            }
            finally
            {
                treeList.EndUnboundLoad();
            }
        }

        /// <summary>
        /// The parent's Tag must not be null, because its runtime type picks the branch. With
        /// recurse true each child is filled one level further using recurse false, so at most two
        /// levels are built per call and the rest waits for BeforeExpand.
        /// </summary>
        private void ShowChildMembers(TreeListNode parentNode, bool recurse,
            Dictionary<string, long> sessionItemSizes)
        {
            var parent = parentNode.Tag;
            var parentType = parent.GetType();

            // Scalars get no child rows. String must stop here because it is IEnumerable and would
            // otherwise be listed character by character.
            if (parentType.IsPrimitive || parentType.IsEnum || parentType == typeof(string) ||
                parentType == typeof(Guid) || parentType == typeof(decimal))
                return;
            // The order of these checks matters: ExpandoObject and the session collection are both
            // enumerable and would fall into the generic IEnumerable branch if tested after it.
            if (parentNode.Tag is System.Dynamic.ExpandoObject)
                foreach (var member in (System.Dynamic.ExpandoObject)parentNode.Tag)
                {
                    var rowRecord = CreateRowRecord(member.Key, -1, GetDisplayValue(member.Value),
                        ReferenceEquals(member.Value, null) ? "" : member.Value.GetType().ToString());
                    var childNode = treeList.AppendNode(rowRecord, parentNode);
                    childNode.ImageIndex = (int)ViewerImageListIndex.Property;
                    childNode.SelectImageIndex = (int)ViewerImageListIndex.Property;
                    childNode.Tag = member.Value;
                    if (recurse && !ReferenceEquals(member.Value, null))
                        ShowChildMembers(childNode, false, null);
                }
            else if (parentNode.Tag is IDictionary)
                foreach (DictionaryEntry item in (IDictionary)parentNode.Tag)
                {
                    // Dictionary entries are named by their key in brackets, for example a key 5
                    // gives "[5]".
                    var rowRecord = CreateRowRecord("[" + GetDisplayValue(item.Key) + "]", -1,
                        GetDisplayValue(item.Value),
                        ReferenceEquals(item.Value, null) ? "" : item.Value.GetType().ToString());
                    var childNode = treeList.AppendNode(rowRecord, parentNode);
                    childNode.ImageIndex = (int)ViewerImageListIndex.Field;
                    childNode.SelectImageIndex = (int)ViewerImageListIndex.Field;
                    childNode.Tag = item.Value;
                    if (recurse && childNode.Tag != null)
                        ShowChildMembers(childNode, false, null);
                }
            else if (parentNode.Tag is System.Web.SessionState.SessionStateItemCollection)
            {
                var sessionCollection = ((System.Web.SessionState.SessionStateItemCollection)parentNode.Tag);
                int i = 0;
                // Enumerating the session collection yields its keys, and each value is read back
                // through the indexer.
                foreach (string key in sessionCollection)
                {
                    long size = -1;
                    // Keys absent from the dictionary keep -1, which CreateRowRecord renders as an
                    // empty Size cell.
                    if (sessionItemSizes != null && sessionItemSizes.TryGetValue(key, out var sizeValue))
                        size = sizeValue;

                    var rowRecord = CreateRowRecord("[" + GetDisplayValue(key) + "]", size,
                        GetDisplayValue(sessionCollection[key]),
                        ReferenceEquals(sessionCollection[key], null) ? "System.Object" : sessionCollection[key].GetType().ToString());
                    var childNode = treeList.AppendNode(rowRecord, parentNode);
                    childNode.ImageIndex = (int)ViewerImageListIndex.Field;
                    childNode.SelectImageIndex = (int)ViewerImageListIndex.Field;
                    childNode.Tag = sessionCollection[key];
                    if (recurse && childNode.Tag != null)
                        ShowChildMembers(childNode, false, null);
                    i++;
                }
            }
            else if (parentNode.Tag is IEnumerable)
            {
                var list = (IEnumerable)parentNode.Tag;
                int i = 0;
                foreach (var member in list)
                {
                    // Plain enumerables have no keys, so rows are named by position: "[0]", "[1]"
                    // and so on.
                    var rowRecord = CreateRowRecord("[" + i.ToString() + "]", -1, GetDisplayValue(member),
                        ReferenceEquals(member, null) ? "" : member.GetType().ToString());
                    var childNode = treeList.AppendNode(rowRecord, parentNode);
                    childNode.ImageIndex = (int)ViewerImageListIndex.Field;
                    childNode.SelectImageIndex = (int)ViewerImageListIndex.Field;
                    childNode.Tag = member;
                    if (recurse && childNode.Tag != null)
                        ShowChildMembers(childNode, false, null);
                    i++;
                }
            }
            else
            {
                // Instance and static, public and non-public members are all listed; only fields
                // and properties produce rows and every other member kind is skipped below.
                var members = parentType.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
                                               BindingFlags.Static | BindingFlags.FlattenHierarchy);
                foreach (var member in members)
                {
                    object value = null;
                    string type = null;
                    var imgIndex = ViewerImageListIndex.Field;
                    if (member.MemberType == MemberTypes.Field)
                    {
                        imgIndex = ViewerImageListIndex.Field;
                        var fi = (FieldInfo)member;
                        // Private fields with these generated-name suffixes hold the data of a
                        // property that is already listed, so they are skipped to avoid duplicate
                        // rows.
                        if (fi.IsPrivate && (member.Name.EndsWith(">k__BackingField") || member.Name.EndsWith(">i__Field")))
                            continue;
                        try
                        {
                            // Reading can throw, for example from a getter; the placeholder text
                            // becomes both the Value and the Tag, which treeList_NodeCellStyle
                            // matches to show it in italics.
                            value = fi.GetValue(parentNode.Tag);
                        }
                        catch
                        {
                            value = "Unable to display value";
                        }

                        type = fi.FieldType.ToString();
                    }
                    else if (member.MemberType == MemberTypes.Property)
                    {
                        imgIndex = ViewerImageListIndex.Property;
                        var pi = (PropertyInfo)member;
                        // Indexed properties have no single value without arguments, so they are
                        // left out.
                        if (pi.GetIndexParameters().Length > 0)
                            continue;
                        try
                        {
                            value = pi.GetValue(parentNode.Tag, null);
                        }
                        catch
                        {
                            value = "Unable to display value";
                        }

                        type = pi.PropertyType.ToString();
                    }
                    else
                        continue;

                    // The Type column shows the declared field or property type, not the runtime
                    // type of the value.
                    var rowRecord = CreateRowRecord(member.Name, -1, GetDisplayValue(value), type);
                    var childNode = treeList.AppendNode(rowRecord, parentNode);
                    childNode.ImageIndex = (int)imgIndex;
                    childNode.SelectImageIndex = (int)imgIndex;
                    childNode.Tag = value;
                    if (recurse && childNode.Tag != null)
                        ShowChildMembers(childNode, false, null);
                }
            }
        }

        private string GetDisplayValue(object obj)
        {
            try
            {
                if (obj is null)
                    return "null";
                // Control characters and quotes are escaped and the result is quoted, so a value
                // of a, newline, b shows as "a\nb" on one line.
                if (obj is string)
                {
                    // Try to do default conversions of specific use
                    var s = obj as string;
                    s = s.Replace("\r", "\\r");
                    s = s.Replace("\n", "\\n");
                    s = s.Replace("\t", "\\t");
                    s = s.Replace("\"", "\\\"");
                    return "\"" + s + "\"";
                }

                // Collections show only their size, for example "Count = 3"; their items appear as
                // child rows.
                if (obj is ICollection)
                {
                    var collection = (ICollection)obj;
                    return string.Format("Count = {0}", collection.Count);
                }

                // ExpandoObject is tested separately because it exposes its count only through the
                // generic interface. A count of 1 gives "1 Property"; 0 or 2 gives "0 Properties"
                // or "2 Properties".
                if (obj is System.Dynamic.ExpandoObject)
                {
                    var properties = (ICollection<KeyValuePair<string, object>>)obj;
                    return properties.Count == 1 ? string.Format("{0} Property", properties.Count) : string.Format("{0} Properties", properties.Count);
                }

                // This is a hack to handle when the .ToString() could thorw an exception
                // This should very rarely happen. If it does, we should reconsider this.
                string str = null;
                try
                {
                    str = obj.ToString();
                }
                catch
                {
                }

                // A ToString that threw or returned null falls through to the quoted placeholder.
                if (str != null)
                    return str;
                return "\"Unable to display value\"";
            }
            catch
            {
                return "\"Unable to display value\"";
            }
        }

        /// <summary>
        /// Before a node opens, each of its children with no rows yet but a non-null value is
        /// filled one level, so the newly visible rows can show expand buttons of their own.
        /// </summary>
        private void treeList_BeforeExpand(object sender, DevExpress.XtraTreeList.BeforeExpandEventArgs e)
        {
            treeList.BeginUnboundLoad();
            try
            {
                foreach (TreeListNode node in e.Node.Nodes)
                {
                    // Children that already have rows are not rebuilt, which keeps repeated
                    // expands from adding duplicate rows.
                    if (node.Nodes.Count == 0 && node.Tag != null)
                        ShowChildMembers(node, false, null);
                }
            }
            finally
            {
                treeList.EndUnboundLoad();
            }
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With multi-select on, only the first selected row is copied, as four tab-separated
            // cells. Passing true keeps the text on the clipboard after the application exits.
            if (treeList.Selection.Count > 0)
            {
                var node = treeList.Selection[0];
                System.Windows.Forms.Clipboard.SetDataObject(String.Format("{0}\t{1}\t{2}\t{3}", node[0], node[1], node[2], node[3]),
                    true);
            }
        }

        private void treeList_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only a plain right-click in the tree's normal state, with no drag or edit in
            // progress, moves focus.
            if (e.Button == System.Windows.Forms.MouseButtons.Right &&
                System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.None &&
                treeList.State == DevExpress.XtraTreeList.TreeListState.Regular)
            {
                var point = treeList.PointToClient(System.Windows.Forms.Control.MousePosition);
                var hitInfo = treeList.CalcHitInfo(point);
                if (hitInfo.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell)
                {
                    // The previous focus is remembered so it can be restored if the context menu
                    // is dismissed without choosing an item.
                    _lastSelectedNode = treeList.FocusedNode;
                    treeList.FocusedNode = hitInfo.Node;
                }
            }
        }

        private void viewerContextMenu_Closed(object sender, System.Windows.Forms.ToolStripDropDownClosedEventArgs e)
        {
            // After an item was clicked the focus stays on the clicked row, so the action keeps
            // its target.
            if (e.CloseReason != System.Windows.Forms.ToolStripDropDownCloseReason.ItemClicked)
                treeList.FocusedNode = _lastSelectedNode;
        }

        /// <summary>
        /// Lets other code trigger the same copy; the handler does not use its sender or event
        /// arguments.
        /// </summary>
        public void OnCopyToClipboard()
        {
            copyToolStripMenuItem_Click(null, null);
        }

        private void treeList_NodeCellStyle(object sender, DevExpress.XtraTreeList.GetCustomNodeCellStyleEventArgs e)
        {
            try
            {
                // Only Value cells are restyled; other columns keep the default appearance.
                if (e.Column.FieldName != "Value")
                    return;
                // Matches the placeholder stored as the Tag when a value could not be read, and
                // shows it in italics.
                if (e.Node.Tag?.ToString() == "Unable to display value")
                    e.Appearance.Font = new System.Drawing.Font(e.Appearance.Font, System.Drawing.FontStyle.Italic);
            }
            catch
            {
            }
        }
    }
}
