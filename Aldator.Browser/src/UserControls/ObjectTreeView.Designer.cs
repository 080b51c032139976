namespace Aldator.Browser.UserControls
{
    partial class ObjectTreeView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private enum ViewerImageListIndex
        {
            Class = 0,
            Property = 1,
            Field = 2,
        }

        private DevExpress.XtraTreeList.Nodes.TreeListNode _lastSelectedNode;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectTreeView));
            treeList = new DevExpress.XtraTreeList.TreeList();
            memberName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            memberSize = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            memberValue = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            memberType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            svgImageCollection = new DevExpress.Utils.SvgImageCollection(components);
            ((System.ComponentModel.ISupportInitialize)treeList).BeginInit();
            ((System.ComponentModel.ISupportInitialize)svgImageCollection).BeginInit();
            SuspendLayout();
            // 
            // treeList
            // 
            treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { memberName, memberSize, memberValue, memberType });
            treeList.Dock = System.Windows.Forms.DockStyle.Fill;
            treeList.Location = new System.Drawing.Point(0, 0);
            treeList.Name = "treeList";
            treeList.OptionsBehavior.Editable = false;
            treeList.OptionsMenu.ShowExpandCollapseItems = false;
            treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            treeList.OptionsSelection.MultiSelect = true;
            treeList.OptionsView.ShowIndicator = false;
            treeList.SelectImageList = svgImageCollection;
            treeList.Size = new System.Drawing.Size(601, 595);
            treeList.TabIndex = 0;
            treeList.BeforeExpand += treeList_BeforeExpand;
            // 
            // memberName
            // 
            memberName.Caption = "Name";
            memberName.FieldName = "Name";
            memberName.Name = "memberName";
            memberName.OptionsColumn.AllowEdit = false;
            memberName.OptionsColumn.AllowMove = false;
            memberName.Visible = true;
            memberName.VisibleIndex = 0;
            // 
            // memberSize
            // 
            memberSize.Caption = "Size (bytes)";
            memberSize.FieldName = "Size";
            memberSize.Name = "memberSize";
            memberSize.OptionsColumn.AllowEdit = false;
            memberSize.Visible = true;
            memberSize.VisibleIndex = 1;
            // 
            // memberValue
            // 
            memberValue.Caption = "Value";
            memberValue.FieldName = "Value";
            memberValue.Name = "memberValue";
            memberValue.OptionsColumn.AllowEdit = false;
            memberValue.OptionsColumn.AllowMove = false;
            memberValue.Visible = true;
            memberValue.VisibleIndex = 2;
            // 
            // memberType
            // 
            memberType.Caption = "Type";
            memberType.FieldName = "Type";
            memberType.Name = "memberType";
            memberType.OptionsColumn.AllowEdit = false;
            memberType.Visible = true;
            memberType.VisibleIndex = 3;
            // 
            // svgImageCollection
            // 
            svgImageCollection.Add("symbol-class", (DevExpress.Utils.Svg.SvgImage)resources.GetObject("svgImageCollection.symbol-class"));
            svgImageCollection.Add("symbol-property", (DevExpress.Utils.Svg.SvgImage)resources.GetObject("svgImageCollection.symbol-property"));
            svgImageCollection.Add("symbol-field", (DevExpress.Utils.Svg.SvgImage)resources.GetObject("svgImageCollection.symbol-field"));
            // 
            // ObjectTreeView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(treeList);
            Name = "ObjectTreeView";
            Size = new System.Drawing.Size(601, 595);
            ((System.ComponentModel.ISupportInitialize)treeList).EndInit();
            ((System.ComponentModel.ISupportInitialize)svgImageCollection).EndInit();
            ResumeLayout(false);
        }

        #endregion
        private DevExpress.XtraTreeList.TreeList treeList;
        private DevExpress.XtraTreeList.Columns.TreeListColumn memberName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn memberValue;
        private DevExpress.XtraTreeList.Columns.TreeListColumn memberType;
        private DevExpress.Utils.SvgImageCollection svgImageCollection;
        private DevExpress.XtraTreeList.Columns.TreeListColumn memberSize;
    }
}
