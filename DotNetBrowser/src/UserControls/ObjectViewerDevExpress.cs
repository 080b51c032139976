/*
 * Shows an object as an expandable tree of its members in a DevExpress tree list, with Name, Size,
 * Value and Type columns. SetSelectedObject clears or rebuilds the tree; DisplayObject adds a root
 * row, and ShowChildMembers adds two levels below it from expando properties, dictionary entries,
 * session items, enumerated elements or reflected fields and properties. Each node's Tag holds its
 * live value, and the BeforeExpand handler reads those Tags to fill deeper levels only when a node
 * is opened. GetDisplayValue turns values into cell text, and a right-click menu copies one row to
 * the clipboard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web.SessionState;
using System.Dynamic;

namespace DotNetBrowser.UserControls
{
    using System.ComponentModel;
    using System.Windows.Forms;

    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraTreeList.Nodes;
 

    /// <summary>
    /// Displays details about an object by displaying information about its properties, fields, array elements, and dictionary entries.
    /// </summary>
    public class ObjectViewerDevExpress : UserControl
    {
        /// <summary>
        /// Row that had focus before a right-click moved focus to the clicked cell; the menu's
        /// Closed handler puts focus back on it unless a menu item was chosen.
        /// </summary>
        private TreeListNode   _lastSelectedNode;
        /// <summary>
        /// Italic font built on first need and reused for every cell that shows the failure marker;
        /// Dispose releases it.
        /// </summary>
        private System.Drawing.Font _italicFont;

        #region Constructor and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectViewerDevExpress"/> class.
        /// </summary>
        public ObjectViewerDevExpress()
        {
            // Builds the tree, its columns, the image list and the context menu, and wires the
            // NodeCellStyle, BeforeExpand and MouseUp handlers.
            InitializeComponent();
        }
        #endregion 

        #region Methods

        //---------------------------------------------------------------
        public void SetSelectedObject(object selectedObject, string objectName, Dictionary<string, long> sessionItemSizes)
        {
            // A null object only empties the tree; the Size column keeps whatever visibility it
            // already had.
            if (selectedObject == null)
            {
                this.treeList.ClearNodes();
            }
            else
            {
                // The Size column is shown only when a size map is given. Sizes are filled in only
                // when the root object is a session collection, because calls below the root pass
                // no map.
                if (sessionItemSizes == null)
                {
                    this.treeList.Columns["Size"].Visible = false;
                }
                else
                {
                    this.treeList.Columns["Size"].Visible = true;
                }

                DisplayObject(selectedObject, objectName, sessionItemSizes);
            }
        }

        // TREE
        //---------------------------------------------------------------
        public string[] CreateRowRecord( string name, long size, string value, string type )
        {
            // A negative size means no size and gives an empty cell, e.g. -1 gives "" while 2048
            // gives "2048".
            string sizeStr = (size < 0 ? string.Empty : size.ToString());

            // Element order must match the tree's column order Name, Size, Value, Type set in
            // InitializeComponent, because AppendNode fills columns by position.
            return new string[]{ name, sizeStr, value, type };
        }
      
        //---------------------------------------------------------------
        private void DisplayObject(object selectedObject, string objectName, Dictionary<string, long> sessionItemSizes)
        {
            try
            {
                // Begin/EndUnboundLoad bracket all node creation so the tree updates once; the
                // finally makes sure EndUnboundLoad runs even if building rows throws partway
                // through.
                this.treeList.BeginUnboundLoad();

                // Clears the tree
                this.treeList.ClearNodes();

                if (selectedObject != null)
                {
                    // The root row has no size (-1) and shows the object's full type name.
                    string[] rowRecord = CreateRowRecord(objectName, -1, GetDisplayValue(selectedObject), selectedObject.GetType().ToString());

                    TreeListNode rootNode = this.treeList.AppendNode(rowRecord, null);
                    rootNode.ImageIndex = (int)ViewerImageListIndex.Class;
                    rootNode.SelectImageIndex = (int)ViewerImageListIndex.Class;
                    // Tag keeps the live object; ShowChildMembers and the BeforeExpand handler
                    // read it later to build child rows.
                    rootNode.Tag = selectedObject;
                    // recurse=true fills the root's children and each of their children as well,
                    // so first-level rows already show expand buttons where they have members.
                    ShowChildMembers(rootNode, true, sessionItemSizes);
                    rootNode.Expanded = true;
                }
            }
            finally
            {
                this.treeList.EndUnboundLoad();
            }
        }

        //---------------------------------------------------------------
        /// <summary>
        /// Displayes the child properties, fields, array items, and dictionary items of an object 
        /// </summary>
        /// <param name="parentNode">The node that represents the object.</param>
        private void ShowChildMembers(TreeListNode parentNode, bool recurse, Dictionary<string, long> sessionItemSizes)
        {
            // Tag is never null here: every caller passes only nodes whose Tag was checked as
            // non-null.
            Type type = parentNode.Tag.GetType();

            // if parentNode represents a data type with no members, retun immediately
            if(
                type.IsPrimitive ||
                type.IsEnum ||
                type == typeof(string) ||
                type == typeof(Guid) ||
                type == typeof(decimal))
            {
                // String is enumerable, so leaving it out of this test would make the IEnumerable
                // branch list its characters as rows.
                return;
            }

            // Branch order matters: expando objects, dictionaries and session collections are all
            // enumerable, so each is tested before the general IEnumerable branch to get
            // key-labelled rows instead of numbered ones.
            if (parentNode.Tag is System.Dynamic.ExpandoObject)
            {
                // show the children as properties
                foreach (KeyValuePair<string, object> kvp in ((ExpandoObject)parentNode.Tag))
                {
                    // A null value gets an empty Type cell while its Value cell shows null.
                    string[] rowRecord = CreateRowRecord(kvp.Key, -1, GetDisplayValue(kvp.Value), (kvp.Value == null ? "" : kvp.Value.GetType().ToString()));
                    TreeListNode childNode = this.treeList.AppendNode(rowRecord, parentNode);
                    childNode.ImageIndex = (int)ViewerImageListIndex.Property;
                    childNode.SelectImageIndex = (int)ViewerImageListIndex.Property;
                    childNode.Tag = kvp.Value;
                    if (recurse && kvp.Value != null)
                    {
                        // Calls from here pass recurse=false and no size map, so at most two
                        // levels are built below the starting node; deeper levels come from
                        // BeforeExpand.
                        ShowChildMembers(childNode, false, null);
                    }
                }
            }
            else if( parentNode.Tag is IDictionary )
            {
                // display the dictionary items
                foreach (DictionaryEntry de in (IDictionary)parentNode.Tag)
                {
                    // Keys go through GetDisplayValue and brackets, so a string key id shows as
                    // ["id"] and an int key 7 as [7].
                    string[] rowRecord = CreateRowRecord("[" + GetDisplayValue(de.Key) + "]", -1, GetDisplayValue(de.Value), (de.Value == null ? "" : de.Value.GetType().ToString()));
                    TreeListNode childNode = this.treeList.AppendNode(rowRecord, parentNode);
                    childNode.ImageIndex = (int)ViewerImageListIndex.Field;
                    childNode.SelectImageIndex = (int)ViewerImageListIndex.Field;
                    childNode.Tag = de.Value;
                    if(recurse && childNode.Tag != null)
                    {
                        ShowChildMembers(childNode, false, null);
                    }
                }
            }
            else if ( parentNode.Tag is SessionStateItemCollection)
            {
                // display the session variables
                SessionStateItemCollection sessionCollection = (SessionStateItemCollection)parentNode.Tag;
                int index = 0;
                // Enumerating the session collection yields its key names; each value is then read
                // by key.
                foreach (string key in sessionCollection)
                {
                    long size = -1;
                    long sizeValue;

                    // Sizes are matched by key name; a key absent from the map, or no map at all,
                    // leaves size at -1 and the Size cell blank.
                    if (sessionItemSizes != null && sessionItemSizes.TryGetValue(key, out sizeValue))
                    {
                        size = sizeValue;
                    }

                    // Unlike the other branches, a null session value reports the type
                    // System.Object instead of an empty string.
                    string[] rowRecord = CreateRowRecord("[" + GetDisplayValue(key) + "]", size, GetDisplayValue(sessionCollection[key]), (sessionCollection[key] == null ? "System.Object" : sessionCollection[key].GetType().ToString()));
                    TreeListNode childNode = this.treeList.AppendNode(rowRecord, parentNode);
                    childNode.ImageIndex = (int)ViewerImageListIndex.Field;
                    childNode.SelectImageIndex = (int)ViewerImageListIndex.Field;

                    childNode.Tag = sessionCollection[key];
                    if (recurse && childNode.Tag != null)
                    {
                        ShowChildMembers(childNode, false, null);
                    }
                    index ++;
                }
            }
            else if( typeof(IEnumerable).IsAssignableFrom(parentNode.Tag.GetType()) )
            {
                // display the array items
                IEnumerable list = (IEnumerable)parentNode.Tag;
                int index = 0;
                // Rows are labelled by zero-based position in enumeration order, e.g. a three-item
                // list gives [0], [1], [2].
                foreach(object o in list)
                {
                    string[] rowRecord = CreateRowRecord("[" + (index).ToString() + "]", -1, GetDisplayValue(o), (o == null ? "" : o.GetType().ToString()));
                    TreeListNode childNode = this.treeList.AppendNode(rowRecord, parentNode);
                    childNode.ImageIndex = (int)ViewerImageListIndex.Field;
                    childNode.SelectImageIndex = (int)ViewerImageListIndex.Field;

                    childNode.Tag = o;
                    if(recurse && childNode.Tag != null)
                    {
                        ShowChildMembers(childNode, false, null);
                    }
                    index ++;
                }
            }
            else
            {
                // Asks for public and non-public, instance and static members; FlattenHierarchy
                // adds inherited public and protected static ones. Only fields and properties
                // become rows.
                foreach (System.Reflection.MemberInfo mi in type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy | BindingFlags.NonPublic | BindingFlags.Static))
                {
                    object miValue = null;
                    string valueType = null;
                    ViewerImageListIndex imageIndex = ViewerImageListIndex.Field;

                    if (mi.MemberType == MemberTypes.Field)
                    {
                        imageIndex = ViewerImageListIndex.Field;

                        FieldInfo fi = (FieldInfo)mi;
                        // Private fields get the private icon; internal fields (IsAssembly) share
                        // the protected icon with protected ones.
                        if (fi.IsPrivate)
                        {
                            imageIndex = ViewerImageListIndex.FieldPrivate;

                            // the following are compiler generated private fields that a user should never see
                            if ((mi.Name.EndsWith(">k__BackingField")) || (mi.Name.EndsWith(">i__Field")))
                            {
                                // The value of such a field still appears through the row of the
                                // property it belongs to.
                                continue;
                            }
                        }
                        else if (fi.IsFamily || fi.IsAssembly)
                        {
                            imageIndex = ViewerImageListIndex.FieldProtected;
                        }
                        else
                        {
                            imageIndex = ViewerImageListIndex.Field;
                        }

                        try
                        {
                            // For a static field the instance argument is ignored. A read that
                            // throws is replaced by a marker string, which GetDisplayValue later
                            // quotes and NodeCellStyle shows in italics.
                            miValue = fi.GetValue(parentNode.Tag);
                        }
                        catch
                        {
                            miValue = "Unable to display value";
                        }

                        valueType = fi.FieldType.ToString();
                    }
                    else if (mi.MemberType == MemberTypes.Property)
                    {
                        imageIndex = ViewerImageListIndex.Property;

                        PropertyInfo pi = (PropertyInfo)mi;

                        // Indexers need index arguments that cannot be supplied here, so they get
                        // no row.
                        if( pi.GetIndexParameters().Length != 0 )
                        {
                            continue;
                        }

                        try
                        {
                            // This runs the property's getter, so showing an object executes each
                            // of its non-indexed getters; a getter that throws, or a property with
                            // no getter, yields the marker string.
                            miValue = pi.GetValue(parentNode.Tag, null);
                        }
                        catch
                        {
                            miValue = "Unable to display value";
                        }

                        valueType = pi.PropertyType.ToString();
                    }
                    else
                    {
                        // Methods, constructors, events and nested types produce no row.
                        continue;
                    }

                    string[] rowRecord = CreateRowRecord(mi.Name, -1, GetDisplayValue(miValue), valueType);
                    TreeListNode childNode = this.treeList.AppendNode(rowRecord, parentNode);
                    childNode.ImageIndex = (int)imageIndex;
                    childNode.SelectImageIndex = (int)imageIndex;
                    // The marker string also becomes the Tag; as a string it never gets child
                    // rows.
                    childNode.Tag = miValue;
                    if (recurse && childNode.Tag != null )
                    {
                        ShowChildMembers(childNode, false,null);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the value to display for an object.
        /// </summary>
        /// <param name="obj">The object to get the display value for.</param>
        /// <returns>The value to display for the speicied object.</returns>
        private string GetDisplayValue(object obj)
        {
            try
            {
                // Each case returns at once; the outer catch turns any failure, such as a Count
                // that throws, into the quoted marker.
                if( obj == null )
                {
                    return "null";
                }
                else if(obj is string)
                {
                    string sValue = obj as string;
                    // Line breaks, tabs and quotes are escaped and the result wrapped in double
                    // quotes, so a line break shows as the two characters \n inside "...".
                    sValue = sValue.Replace("\r", "\\r");
                    sValue = sValue.Replace("\n", "\\n");
                    sValue = sValue.Replace("\t", "\\t");
                    sValue = sValue.Replace("\"", "\\\"");
                    return "\"" + sValue + "\"";
                }
                else if( typeof(ICollection).IsAssignableFrom(obj.GetType()) )
                {
                    // Any non-generic ICollection, such as an array, list, hashtable or session
                    // collection, shows only its element count, e.g. Count = 3.
                    return "Count = " + ((ICollection)obj).Count;
                }
                else if(obj is ExpandoObject)
                {
                    // An ExpandoObject is not a non-generic ICollection, so it reaches this branch
                    // and is counted through its generic collection interface: 1 gives 1 Property,
                    // while 0 or 2 give 0 Properties or 2 Properties.
                    int propCount = ((ICollection<KeyValuePair<string, object>>)obj).Count;
                    if(propCount == 1)
                    {
                        return propCount.ToString() + " Property";
                    }
                    else
                    {
                        return propCount.ToString() + " Properties";
                    }
                }
                else
                {
                    string value = null;
                    try
                    {
                        // ToString may also return null, which is handled below.
                        value = obj.ToString();
                    }
                    catch
                    {
                        // some objects will throw exceptions when ToString() is called on them.
                        // If ToString() throws an exception, just leave value as null so that
                        // Unable to display value will get returned instead.
                    }

                    // A null result is handled like a throw and yields the quoted marker.
                    if (value != null)
                    {
                        return value;
                    }
                    else
                    {
                        return "\"Unable to display value\"";
                    }
                }
            }
            catch
            {
                 return "\"Unable to display value\"";
            }
            
        }

        // events
        //---------------------------------------------------------------
        private void treeList_BeforeExpand(object sender, BeforeExpandEventArgs e)
        {
            // Before a node opens, each of its children that has no rows yet gets its own children
            // filled, so the next level shows expand buttons; children already filled are skipped
            // by the Count check.
            this.treeList.BeginUnboundLoad();
            try
            {
                foreach (TreeListNode node in e.Node.Nodes)
                {
                    // A child whose object produced no rows keeps a zero Count and is tried again
                    // each time its parent is expanded.
                    if (node.Nodes.Count == 0 && node.Tag != null)
                    {
                        ShowChildMembers(node, false, null);
                    }
                }
            }
            finally
            {
                this.treeList.EndUnboundLoad();
            }
        }

        //---------------------------------------------------------------
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.treeList.Selection.Count > 0)
            {
                TreeListNode node = this.treeList.Selection[0];
                // Copies the four cells in column order Name, Size, Value, Type, separated by
                // tabs, e.g. Count, an empty size, 3, System.Int32; true keeps the data on the
                // clipboard after the application exits.
                Clipboard.SetDataObject(string.Format("{0}\t{1}\t{2}\t{3}", node[0], node[1], node[2], node[3]), true);
            }
        }

        //---------------------------------------------------------------
        private void treeList_MouseUp(object sender, MouseEventArgs e)
        {
            // Only a plain right-click in the tree's regular state opens the menu; clicks with
            // modifier keys or during other tree states are ignored.
            if (e.Button == MouseButtons.Right && Control.ModifierKeys == Keys.None && this.treeList.State == TreeListState.Regular)
            {
                System.Drawing.Point p = this.treeList.PointToClient(Control.MousePosition);
                TreeListHitInfo hit = this.treeList.CalcHitInfo(p);
                if (hit.HitInfoType == HitInfoType.Cell)
                {
                    // The old focus is saved before the clicked row gets focus, so the menu acts
                    // on that row and focus can be restored if the menu is dismissed.
                    _lastSelectedNode = this.treeList.FocusedNode;
                    this.treeList.FocusedNode = hit.Node;
                    this.viewerContextMenu.Show(Control.MousePosition);
                }
            }
        }

        //---------------------------------------------------------------
        private void viewerContextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Dismissing the menu without choosing an item brings focus back to the earlier row;
            // choosing Copy leaves focus on the right-clicked row.
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
            {
                this.treeList.FocusedNode = _lastSelectedNode;
            }
        }

        //---------------------------------------------------------------
        /// <summary>
        /// Copies the selected list item row to the clipboard
        /// </summary>
        public void OnCopyToClipboard()
        {
            // The handler never reads sender or the event args, so passing nulls works; nothing is
            // copied when no row is selected.
            copyToolStripMenuItem_Click(null, null);
        }

        //---------------------------------------------------------------
        private void treeList_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            try
            {
                // Only cells in the Value column are restyled.
                if ( e.Column.FieldName != "Value" )
                {
                    return;
                }

                // Matches the quoted marker from GetDisplayValue; members whose read threw also
                // match, because their stored marker string is quoted when displayed.
                if ( e.Node.GetValue(e.Column)?.ToString() == "\"Unable to display value\"" )
                {
                    if (_italicFont == null)
                    {
                        // Built from the first matching cell's font and then reused, so later
                        // cells get this same italic font even if their own base font differs.
                        _italicFont = new System.Drawing.Font(e.Appearance.Font, System.Drawing.FontStyle.Italic);
                    }
                    e.Appearance.Font = _italicFont;
                }
            }
            catch
            {
            }
        }

        // the following are the images in ViewerImageList
        private enum ViewerImageListIndex
        {
            /// <summary>
            /// Each value is an index into imageList and must match the key order set in
            /// InitializeComponent: class, property, field, protected field, private field.
            /// </summary>
            Class          = 0,
            Property       = 1,
            Field          = 2,
            FieldProtected = 3,
            FieldPrivate   = 4
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
                // The italic font belongs to this control; nulling it after disposal keeps a
                // second Dispose call from disposing it again.
                if(_italicFont != null)
                {
                    _italicFont.Dispose();
                    _italicFont = null;
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectViewerDevExpress));
            this.treeList = new DevExpress.XtraTreeList.TreeList();
            this.memberName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.memberValue = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.memberType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.memberSize = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.viewerContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
            this.viewerContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeList
            // 
            this.treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.memberName,
            this.memberSize,
            this.memberValue,
            this.memberType});
            this.treeList.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeList.Location = new System.Drawing.Point(0, 0);
            this.treeList.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.treeList.LookAndFeel.UseDefaultLookAndFeel = false;
            this.treeList.LookAndFeel.UseWindowsXPTheme = true;
            this.treeList.Name = "treeList";
            this.treeList.OptionsBehavior.Editable = false;
            this.treeList.OptionsCustomization.AllowFilter = false;
            this.treeList.OptionsMenu.EnableColumnMenu = false;
            this.treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeList.OptionsView.ShowIndicator = false;
            this.treeList.SelectImageList = this.imageList;
            this.treeList.Size = new System.Drawing.Size(451, 296);
            this.treeList.TabIndex = 0;
            this.treeList.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.treeList_NodeCellStyle);
            this.treeList.BeforeExpand += new DevExpress.XtraTreeList.BeforeExpandEventHandler(this.treeList_BeforeExpand);
            this.treeList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeList_MouseUp);
            // 
            // memberName
            // 
            this.memberName.Caption = "Name";
            this.memberName.FieldName = "Name";
            this.memberName.Name = "memberName";
            this.memberName.OptionsColumn.AllowMove = false;
            this.memberName.OptionsColumn.AllowSort = false;
            this.memberName.Visible = true;
            this.memberName.VisibleIndex = 0;
            // 
            // memberValue
            // 
            this.memberValue.Caption = "Value";
            this.memberValue.FieldName = "Value";
            this.memberValue.Name = "memberValue";
            this.memberValue.OptionsColumn.AllowMove = false;
            this.memberValue.OptionsColumn.AllowSort = false;
            this.memberValue.Visible = true;
            this.memberValue.VisibleIndex = 2;
            // 
            // memberType
            // 
            this.memberType.Caption = "Type";
            this.memberType.FieldName = "Type";
            this.memberType.Name = "memberType";
            this.memberType.OptionsColumn.AllowMove = false;
            this.memberType.OptionsColumn.AllowSort = false;
            this.memberType.Visible = true;
            this.memberType.VisibleIndex = 3;
            // 
            // memberSize
            // 
            this.memberSize.Caption = "Size (bytes)";
            this.memberSize.FieldName = "Size";
            this.memberSize.Name = "memberSize";
            this.memberSize.OptionsColumn.AllowMove = false;
            this.memberSize.OptionsColumn.AllowSort = false;
            this.memberSize.Visible = true;
            this.memberSize.VisibleIndex = 1;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList.Images.SetKeyName(0, "class.bmp");
            this.imageList.Images.SetKeyName(1, "property.bmp");
            this.imageList.Images.SetKeyName(2, "field.bmp");
            this.imageList.Images.SetKeyName(3, "field_protected.bmp");
            this.imageList.Images.SetKeyName(4, "field_private.bmp");
            // 
            // viewerContextMenu
            // 
            this.viewerContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.viewerContextMenu.Name = "viewerContextMenu";
            this.viewerContextMenu.Size = new System.Drawing.Size(103, 26);
            this.viewerContextMenu.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.viewerContextMenu_Closed);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripMenuItem.Image")));
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.copyToolStripMenuItem.Text = "&Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // ObjectViewerDevExpress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeList);
            this.Name = "ObjectViewerDevExpress";
            this.Size = new System.Drawing.Size(451, 296);
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
            this.viewerContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
        /// <summary>
        /// The columns are added to treeList in the order Name, Size, Value, Type, which
        /// CreateRowRecord and the copy handler rely on.
        /// </summary>
        private TreeList            treeList;
        private IContainer          components;
        private TreeListColumn      memberName;
        private TreeListColumn      memberValue;
        private TreeListColumn      memberType;
        private ContextMenuStrip    viewerContextMenu;
        private ToolStripMenuItem   copyToolStripMenuItem;
        private ImageList imageList;
        private TreeListColumn memberSize;
    }

    /// <summary>
    /// An argument passed to SortableSydavanKey.RetrieveMetadata.
    /// </summary>
    public class RetrieveMetadataWorkItemArgument
    {
        /// <summary>
        /// List item that SortableSydavanKey.UpdateUI fills with the key text, icon and metadata;
        /// UpdateUI stops early if the item is no longer in a list view.
        /// </summary>
        private DotNetBrowser.ListItems.ObjectItem _lvItem = null;
        /// <summary>
        /// Virtual-list index that UpdateUI redraws, and only while it is below the list view's
        /// VirtualListSize; the constructor always replaces the -1.
        /// </summary>
        private int _listViewIndex = -1;

        /// <summary>
        /// Constructs a new instance of RetrieveMetadataWorkItemArgument
        /// </summary>
        /// <param name="lvItem">The list view item to update after metadata is retrieved.</param>
        /// <param name="listViewIndex">The index of the item to redraw after the metadata is retrieved.</param>
        internal RetrieveMetadataWorkItemArgument(DotNetBrowser.ListItems.ObjectItem lvItem, int listViewIndex)
        {
            _lvItem = lvItem;
            _listViewIndex = listViewIndex;
        }

        /// <summary>
        /// The list view item to update after metadata is retrieved.
        /// </summary>
        internal DotNetBrowser.ListItems.ObjectItem ListViewItem
        {
            get
            {
                return _lvItem;
            }
        }

        /// <summary>
        /// The index of the item to redraw after the metadata is retrieved.
        /// </summary>
        public int ListViewIndex
        {
            get
            {
                return _listViewIndex;
            }
        }
    }
}
