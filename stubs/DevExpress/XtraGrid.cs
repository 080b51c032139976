// Stand-in for DevExpress.XtraGrid (not served): a grid control and its grid view on a DataGridView.
// The view's columns (field name, caption, visible index) become the DataGridView's columns; rows come
// from the data source; row handles are row indices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill, AutoGenerateColumns = false, ReadOnly = true, AllowUserToAddRows = false,
            AllowUserToDeleteRows = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = SystemColors.Window,
        };
        private BaseView _mainView;
        private object _dataSource;

        public GridControl() { Controls.Add(Grid); }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();
        public dynamic EmbeddedNavigator { get; } = new OptionsBag();

        public BaseView MainView
        {
            get { return _mainView; }
            set { _mainView = value; if (value != null) { value.GridControl = this; if (!ViewCollection.Contains(value)) ViewCollection.Add(value); } }
        }

        public object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; (MainView as GridView)?.Bind(); }
        }

        public void RefreshDataSource() { (MainView as GridView)?.Bind(); }
        public void BeginInit() { }
        public void EndInit() { (MainView as GridView)?.BuildColumns(); }
        /// <summary>
        /// Empty here, so nothing is held back between the calls; DevExpress suspends repainting of
        /// the grid until EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    public enum ColumnSortMode { Default, Value, DisplayText, Custom }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        private bool _visible;
        public string Name { get; set; }
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public bool Visible { get { return _visible || VisibleIndex >= 0; } set { _visible = value; if (!value) VisibleIndex = -1; else if (VisibleIndex < 0) VisibleIndex = int.MaxValue; } }
        public Type UnboundDataType { get; set; }
        public ColumnSortMode SortMode { get; set; }
        /// <summary>
        /// Never evaluated here: BuildColumns binds every column by FieldName, whereas DevExpress
        /// computes an unbound column's values from this expression.
        /// </summary>
        public string UnboundExpression { get; set; }
        public ColumnSortOrder SortOrder { get; set; }
        public dynamic AppearanceCell { get; } = new OptionsBag();
        public dynamic AppearanceHeader { get; } = new OptionsBag();
        public dynamic OptionsColumn { get; } = new OptionsBag();
        public dynamic OptionsFilter { get; } = new OptionsBag();
        public dynamic DisplayFormat { get; } = new OptionsBag();
        public GridView View { get; internal set; }
    }

    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
    public enum ColumnSortOrder { None, Ascending, Descending }

    public class GridColumnCollection : List<GridColumn>
    {
        private readonly GridView _view;
        internal GridColumnCollection(GridView view) { _view = view; }
        public new void Add(GridColumn c) { c.View = _view; base.Add(c); }
        public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName || c.Name == fieldName);
        public GridColumn ColumnByFieldName(string fieldName) => this[fieldName];
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public GridControl GridControl { get; set; }
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    public class ColumnView : BaseView { }

    public class CustomColumnSortEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        public int ListSourceRowIndex1 { get; set; }
        public int ListSourceRowIndex2 { get; set; }
        public int Result { get; set; }
        public bool Handled { get; set; }
        public ColumnSortOrder SortOrder { get; set; }
    }
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
}

namespace DevExpress.Data
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs() { }
        public CollectionChangeAction Action { get; set; }
        public int ControllerRow { get; set; }
    }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public int RowHandle { get; set; } = GridControl_InvalidRowHandle;
        public GridColumn Column { get; set; }
        public bool InRow => RowHandle >= 0;
        public bool InRowCell => RowHandle >= 0 && Column != null;
        internal const int GridControl_InvalidRowHandle = -2147483648;
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum GridMenuType { User, Column, Group, Row, Summary, AutoFilter }

    public class GridViewMenu : DXPopupMenu { }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public GridMenuType MenuType { get; set; }
        public GridViewMenu Menu { get; set; }
        public GridHitInfo HitInfo { get; set; }
        public Point Point { get; set; }
        public bool Allow { get; set; } = true;
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class ColumnHeaderCustomDrawEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }
        public Graphics Graphics { get; set; }
        public Rectangle Bounds { get; set; }
        public bool Handled { get; set; }
        public Utils.Drawing.HeaderObjectInfoArgs Info { get; } = new Utils.Drawing.HeaderObjectInfoArgs();
        public dynamic Appearance { get; } = new OptionsBag();
        public dynamic Cache { get; } = new OptionsBag();
        /// <summary>
        /// Draws nothing here; in DevExpress this paints the header in its default look.
        /// </summary>
        public void DefaultDraw() { }
    }
    public delegate void ColumnHeaderCustomDrawEventHandler(object sender, ColumnHeaderCustomDrawEventArgs e);

    /// <summary>The grid view: columns over the grid control's DataGridView; row handles are row indices.</summary>
    public class GridView : ColumnView
    {
        public const int InvalidRowHandle = GridHitInfo.GridControl_InvalidRowHandle;

        public GridView() { Columns = new GridColumnCollection(this); }
        public GridView(IContainer container) : this() { container?.Add(this); }

        public GridColumnCollection Columns { get; }
        public dynamic OptionsView { get; } = new OptionsBag();
        public dynamic OptionsSelection { get; } = new OptionsBag();
        public dynamic OptionsCustomization { get; } = new OptionsBag();
        public dynamic OptionsBehavior { get; } = new OptionsBag();
        public dynamic OptionsMenu { get; } = new OptionsBag();
        public dynamic OptionsFind { get; } = new OptionsBag();
        public dynamic OptionsDetail { get; } = new OptionsBag();
        public dynamic OptionsPrint { get; } = new OptionsBag();
        public dynamic Appearance { get; } = new OptionsBag();
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public int ColumnPanelRowHeight { get; set; }
        public int FooterPanelHeight { get; set; }
        public int GroupRowHeight { get; set; }
        public int LevelIndent { get; set; }
        public int PreviewIndent { get; set; }
        public int RowHeight { get; set; }
        public int ViewCaptionHeight { get; set; }

        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event SelectionChangedEventHandler SelectionChanged;
        /// <summary>
        /// Never raised by this stub, so a column with SortMode Custom sorts no differently;
        /// DevExpress raises it to compare two values while sorting.
        /// </summary>
        public event CustomColumnSortEventHandler CustomColumnSort;
        public event ColumnHeaderCustomDrawEventHandler CustomDrawColumnHeader;
        public event EventHandler FocusedRowChanged;

        private DataGridView Grid => GridControl?.Grid;
        private bool _hooked;

        internal void BuildColumns()
        {
            var g = Grid;
            if (g == null) return;
            g.Columns.Clear();
            foreach (var c in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
                g.Columns.Add(new DataGridViewTextBoxColumn { Name = c.Name ?? c.FieldName, HeaderText = c.Caption ?? c.FieldName, DataPropertyName = c.FieldName, MinimumWidth = Math.Max(2, c.MinWidth), FillWeight = Math.Max(1, c.Width), Tag = c });
            if (!_hooked)
            {
                _hooked = true;
                // Both events fire on every selection change of the DataGridView, with empty event
                // data; DevExpress raises FocusedRowChanged only when the focused row moves, and
                // passes the previous and new row handles.
                g.SelectionChanged += (s, e) => { SelectionChanged?.Invoke(this, new SelectionChangedEventArgs()); FocusedRowChanged?.Invoke(this, EventArgs.Empty); };
                g.MouseUp += OnGridMouseUp;
            }
        }

        internal void Bind()
        {
            var g = Grid;
            if (g == null) return;
            if (g.Columns.Count == 0) BuildColumns();
            object ds = GridControl.DataSource;
            g.DataSource = null;
            if (ds != null) g.DataSource = ds is IList || ds is IListSource ? ds : ds is ICollection c ? new ArrayList(c) : (object)new BindingSource(ds, null);
        }

        private void OnGridMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            var hit = Grid.HitTest(e.X, e.Y);
            var info = new GridHitInfo { RowHandle = hit.RowIndex >= 0 ? hit.RowIndex : InvalidRowHandle, Column = hit.ColumnIndex >= 0 ? Grid.Columns[hit.ColumnIndex].Tag as GridColumn : null };
            if (hit.RowIndex >= 0 && !Grid.Rows[hit.RowIndex].Selected) { Grid.ClearSelection(); Grid.Rows[hit.RowIndex].Selected = true; }
            // A right click outside any row, including on a column header, gives GridMenuType.User
            // here; DevExpress reports Column for a header.
            var args = new PopupMenuShowingEventArgs { MenuType = hit.RowIndex >= 0 ? GridMenuType.Row : GridMenuType.User, Menu = new GridViewMenu(), HitInfo = info, Point = e.Location };
            PopupMenuShowing?.Invoke(this, args);
            if (!args.Allow || args.Menu.Items.Count == 0) return;
            var menu = new ContextMenuStrip();
            foreach (var mi in args.Menu.Items)
            {
                var item = new ToolStripMenuItem(mi.Caption) { Enabled = mi.Enabled, Tag = mi };
                item.Click += (s, a) => ((DXMenuItem)((ToolStripItem)s).Tag).PerformClick();
                menu.Items.Add(item);
            }
            menu.Show(Grid, e.Location);
        }

        public int RowCount => Grid?.Rows.Count ?? 0;
        public int DataRowCount => RowCount;
        public int SelectedRowsCount => Grid?.SelectedRows.Count ?? 0;
        public int FocusedRowHandle
        {
            get { return Grid?.CurrentRow?.Index ?? InvalidRowHandle; }
            set { if (Grid != null && value >= 0 && value < Grid.Rows.Count) { Grid.ClearSelection(); Grid.Rows[value].Selected = true; Grid.CurrentCell = Grid.Rows[value].Cells.Count > 0 ? Grid.Rows[value].Cells[0] : null; } }
        }

        public int[] GetSelectedRows() => Grid == null ? new int[0] : Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
        public object GetRow(int rowHandle) => Grid != null && rowHandle >= 0 && rowHandle < Grid.Rows.Count ? Grid.Rows[rowHandle].DataBoundItem : null;
        public object GetFocusedRow() => GetRow(FocusedRowHandle);
        /// <summary>
        /// Reads a public property of the bound object by reflection, so a row with no such
        /// property, such as a DataRowView, gives null here, unlike DevExpress.
        /// </summary>
        public object GetRowCellValue(int rowHandle, string fieldName) { var r = GetRow(rowHandle); return r?.GetType().GetProperty(fieldName)?.GetValue(r); }
        /// <summary>
        /// Always false, since this stub has no grouping; likewise ExpandAllGroups, ClearSorting
        /// and BestFitColumns below do nothing, while DevExpress expands group rows, removes column
        /// sorting and resizes columns to their content.
        /// </summary>
        public bool IsGroupRow(int rowHandle) => false;
        public bool IsDataRow(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount;
        public bool IsValidRowHandle(int rowHandle) => IsDataRow(rowHandle);
        public void SelectRow(int rowHandle) { if (IsDataRow(rowHandle)) Grid.Rows[rowHandle].Selected = true; }
        public void UnselectRow(int rowHandle) { if (IsDataRow(rowHandle)) Grid.Rows[rowHandle].Selected = false; }
        public void ClearSelection() { Grid?.ClearSelection(); }
        public void SelectAll() { Grid?.SelectAll(); }
        public void RefreshData() { Grid?.Refresh(); (Grid?.DataSource as BindingSource)?.ResetBindings(false); if (Grid?.DataSource is IList) Bind(); }
        public void ClearSorting() { }
        public void BestFitColumns() { }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void BeginDataUpdate() { }
        public void EndDataUpdate() { RefreshData(); }
        public void ExpandAllGroups() { }
        /// <summary>
        /// Column is never set here, unlike DevExpress, which reports the column under the point.
        /// </summary>
        public GridHitInfo CalcHitInfo(Point pt)
        {
            var hit = Grid.HitTest(pt.X, pt.Y);
            return new GridHitInfo { RowHandle = hit.RowIndex >= 0 ? hit.RowIndex : InvalidRowHandle };
        }
    }
}
