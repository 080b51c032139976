/*
 * Draws a fixed number of colored status cells as a wrapped grid on an inner panel and reports
 * which cell the user clicks. Each item holds an index into the shared state list, and painting
 * looks up that state's colors, symbol and font to draw the cell. The paint handler works out the
 * column and row counts from the panel width and DPI. The mouse handler reuses those counts to map
 * a click back to an item index, so clicks are only mapped correctly after at least one paint.
 * Items are created on Load and resized by CellCount, and CellSize, CellCount and a changed
 * SymbolsVisible force an immediate repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;
using System.Collections.Generic;

namespace Aldator.Console.UserControls 
{
    /// <summary>
    /// Summary description for StatusGrid.
    /// </summary>
    public class StatusGrid : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Raised after a left mouse press inside the grid area selects a cell, before the repaint
        /// that shows the new selection.
        /// </summary>
        public event EventHandler<SelectedGridItemChangedEventArgs> SelectedItemChanged;

        private System.Drawing.Size _cellSize = new Size(10, 10);
        private List<StatusGridItem> _items;
        private List<StatusGridCellState> _states;
        /// <summary>
        /// Number of cells drawn. Painting reduces the column count until it divides this evenly,
        /// which always ends by one column at the latest.
        /// </summary>
        private  int _cellCount = 256;
        /// <summary>
        /// State index given to every item created on Load or by growing CellCount; existing items
        /// keep their own index when this changes.
        /// </summary>
        private int _defaultCellState = 0;
        private bool _symbolsVisible = false;
        /// <summary>
        /// _columnCount and _rowCount are written by the paint handler and read by the click
        /// handler.
        /// </summary>
        private int _columnCount;
        private int _rowCount;
        /// <summary>
        /// -1 means no cell is selected; painting outlines the item whose position equals this
        /// value.
        /// </summary>
        private int _selectedCellIndex = -1;

        public StatusGrid()
        {
            _items = new List<StatusGridItem>();
            _states = new List<StatusGridCellState>();

            InitializeComponent();
        }

        private void StatusGrid_Load(object sender, EventArgs e)
        {
            // In the designer, one gray state with no symbol is added so that items using index 0
            // have a state to paint with.
            if(DesignMode)
            {
                DefaultCellState = 0;
                _states.Add(new StatusGridCellState(
                    Color.DarkGray,
                    "",
                    Color.Transparent,
                    new Point(),
                    new System.Drawing.Font("Arial", 10, FontStyle.Regular),
                    "",
                    false));
            }
            // Any items created earlier by the CellCount setter are discarded, leaving exactly
            // CellCount items, each set to DefaultCellState with no tag.
            Items.Clear();
            for(int i = 0; i < CellCount; i++)
            {
                _items.Add(new StatusGridItem(DefaultCellState, null));
            }
        }

        /// <summary>
        /// Live list handed out directly; callers change a cell by setting an item's StateListIndex
        /// and then refreshing the control, since nothing here notices the change.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<StatusGridItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// States are looked up by position, so each item's StateListIndex must be a valid index
        /// into this list before the grid paints.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<StatusGridCellState> StateList
        {
            get { return _states; }
        }

        public int DefaultCellState
        {
            get { return _defaultCellState; }
            set { _defaultCellState = value; }
        }

        public bool SymbolsVisible
        {
            get { return _symbolsVisible; }
            set 
            {
                bool prevVal = _symbolsVisible;
                _symbolsVisible = value;

                if(prevVal != _symbolsVisible)
                {
                    this.Refresh(); 
                }
            }
        }

        public int CellCount
        {
            get { return _cellCount; }
            set
            {
                _cellCount = value;
                // A positive delta appends default items and a negative one trims from the end;
                // going from 256 to 200 removes items 200 to 255 and keeps the earlier items with
                // their states.
                int itemCountDelta = _cellCount - _items.Count;

                if(itemCountDelta > 0)
                {
                    for(int i = 0; i < itemCountDelta; i++)
                    {
                        _items.Add(new StatusGridItem(DefaultCellState, null));
                    }
                }

                if(itemCountDelta < 0)
                {
                    _items.RemoveRange(_items.Count + itemCountDelta, Math.Abs(itemCountDelta));
                }

                this.Refresh();
            }
        }

        /// <summary>
        /// Setting this does not repaint; the outline moves on the next refresh.
        /// </summary>
        public int SelectedCellIndex
        {
            get { return _selectedCellIndex; }
            set { _selectedCellIndex = value; }
        }

        public Size CellSize
        {
            get { return _cellSize; }
            set 
            { 
                _cellSize = value;
                this.Refresh();
            }
        }

        private void StatusGrid_Resize(object sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Recomputes the layout on every paint from the current panel width, then fills each cell,
        /// outlines the selected one and optionally draws its symbol.
        /// </summary>
        private void panelDrawingArea_PaintEx(object sender, DevExpress.Utils.XtraPaintEventArgs e)
        {
            float scalingFactor = CalculateScalingFactor(e.Cache.DeviceDpi);
            // The cell size is scaled by DPI and truncated to whole pixels.
            Size adjustedCellSize = new Size((int)(_cellSize.Width * scalingFactor), (int)(_cellSize.Height * scalingFactor));

            _columnCount = panelDrawingArea.Width / adjustedCellSize.Width;

            // A panel narrower than one cell gives zero columns; painting stops here and the
            // counts from the previous paint stay in place.
            if (_columnCount == 0)
            {
                return;
            }

            // Columns are reduced until they divide the cell count, so every row is full. A 415
            // pixel panel with 10 pixel cells at 96 DPI fits 41 columns; with 256 cells the loop
            // stops at 32 columns, giving 8 rows.
            while (0 != (_cellCount % _columnCount))
            {
                _columnCount--;
            }

            _rowCount = _cellCount / _columnCount;

            // The panel is resized to fit the rows plus one pixel for the bottom grid line, so 8
            // rows of 10 pixels make it 81 high.
            panelDrawingArea.Height = _rowCount * adjustedCellSize.Height + 1;

            int x = 0;
            int y = 0;

            for (int i = 0; i < _items.Count; i++)
            {
                StatusGridCellState state = _states[_items[i].StateListIndex];

                int row = i / _columnCount;

                x = (i % _columnCount) * adjustedCellSize.Width;
                y = row * adjustedCellSize.Height;

                // Filling one pixel in and one pixel smaller leaves a one-pixel gap on the top and
                // left of each cell, which serves as the grid line.
                e.Cache.FillRectangle(state.BackgroundPen.Brush,
                    x + 1,
                    y + 1,
                    adjustedCellSize.Width - 1,
                    adjustedCellSize.Height - 1);

                if(i == _selectedCellIndex)
                {
                    // The selected cell gets a 2 pixel black outline over its fill.
                    e.Cache.DrawRectangle(
                        x + 1,
                        y + 1,
                        adjustedCellSize.Width - 1,
                        adjustedCellSize.Height - 1,
                        Color.Black,
                        2);
                }

                if (SymbolsVisible)
                {
                    Pen symbolPen = _states[_items[i].StateListIndex].SymbolPen;
                    // The symbol is placed at the state's offset from the cell's top-left corner,
                    // and that offset is not scaled by DPI.
                    e.Cache.DrawString(state.Symbol,
                        state.SymbolFont,
                        state.SymbolPen.Brush,
                        x + state.SymbolPosition.X, y + state.SymbolPosition.Y);
                }
            }
        }

        /// <summary>
        /// Ratio to the 96 DPI baseline; at 120 DPI a 10 pixel cell becomes 12.5, which callers
        /// truncate to 12.
        /// </summary>
        private float CalculateScalingFactor(float currentDpi)
        {
            // If the application is scaled, correct for it
            return currentDpi / 96.0f;
        }

        /// <summary>
        /// Wired to MouseDown, so selection happens on press. It uses the column count from the
        /// last paint to turn the pointer position into an item index.
        /// </summary>
        private void panelDrawingArea_MouseClick(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
            {
                // DPI is read from a Graphics created for this control, which is disposed right
                // after use.
                Graphics gc = CreateGraphics();
                float scalingFactor = CalculateScalingFactor(gc.DpiX);
                gc.Dispose();
                Size adjustedCellSize = new Size(
                    (int)(_cellSize.Width * scalingFactor),
                    (int)(_cellSize.Height * scalingFactor));

                int row = e.Y / adjustedCellSize.Height;
                int col = e.X / adjustedCellSize.Width;

                // With 10 pixel cells and 32 columns, a press at (125, 23) gives row 2, column 12,
                // and index 76.
                int index = (row * _columnCount) + col;

                // Rejects presses below the last row.
                if (index > _items.Count - 1)
                {
                    return;
                }

                // Rejects presses in the strip to the right of the last column, which would
                // otherwise wrap onto the next row: x = 330 gives column 33 when there are only 32
                // columns.
                if (e.X > (_columnCount * adjustedCellSize.Width) - 1)
                {
                    return;
                }

                _selectedCellIndex = index;
                OnSelectedItemChanged(new SelectedGridItemChangedEventArgs(_items[index], index));
                this.Refresh();
            }
        }

        protected virtual void OnSelectedItemChanged(SelectedGridItemChangedEventArgs e)
        {
            // Copying the delegate means a handler removed between the null test and the call
            // cannot cause a call through null.
            EventHandler<SelectedGridItemChangedEventArgs> handler = SelectedItemChanged;

            if(handler != null)
            {
                handler(this, e);
            }
        }

        private void panelDrawingArea_MouseEnter(object sender, EventArgs e)
        {
            panelDrawingArea.Focus();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Drawing surface. Its height is reset on every paint to fit the rows, and anchoring makes
        /// its width follow the control.
        /// </summary>
        private DevExpress.XtraEditors.PanelControl panelDrawingArea;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelDrawingArea = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelDrawingArea)).BeginInit();
            this.SuspendLayout();
            // 
            // panelDrawingArea
            // 
            this.panelDrawingArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDrawingArea.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelDrawingArea.Location = new System.Drawing.Point(0, 0);
            this.panelDrawingArea.Name = "panelDrawingArea";
            this.panelDrawingArea.Size = new System.Drawing.Size(415, 100);
            this.panelDrawingArea.TabIndex = 0;
            this.panelDrawingArea.PaintEx += new DevExpress.Utils.XtraPaintEventHandler(this.panelDrawingArea_PaintEx);
            this.panelDrawingArea.MouseDown += new MouseEventHandler(this.panelDrawingArea_MouseClick);
            this.panelDrawingArea.MouseEnter += new EventHandler(this.panelDrawingArea_MouseEnter);
            // 
            // StatusGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.panelDrawingArea);
            this.DoubleBuffered = true;
            this.Name = "StatusGrid";
            this.Size = new System.Drawing.Size(415, 278);
            this.Load += new System.EventHandler(this.StatusGrid_Load);
            this.Resize += new System.EventHandler(this.StatusGrid_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.panelDrawingArea)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
