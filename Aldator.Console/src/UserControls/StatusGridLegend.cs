/*
 * Shows a three-column list of the grid's states that are marked visible in the legend: a painted
 * swatch, the status label, and how many cells currently use that state. Assigning the grid builds
 * the rows, and the owner must call RefreshCounts to update the counts. The swatch column is drawn
 * by hand from the state stored in each row's Tag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraEditors;

namespace Aldator.Console.UserControls 
{
    /// <summary>
    /// Summary description for StatusGridLegend.
    /// </summary>
    public class StatusGridLegend : System.Windows.Forms.UserControl
    {
        private StatusGrid _statusGrid = null;

        public StatusGridLegend()
        {
            InitializeComponent();
        }

        public StatusGrid StatusGrid
        {
            get{ return _statusGrid; }
            set
            {
                _statusGrid = value;
                // Rows are rebuilt from scratch, and assigning null leaves the list empty.
                lvLegend.Items.Clear();

                if(null == _statusGrid)
                {
                    return;
                }

                foreach(StatusGridCellState state in _statusGrid.StateList)
                {
                    if(state.VisibleInLegend)
                    {
                        // The first column's text stays empty because the swatch is painted in its
                        // place; the count shows 0 until RefreshCounts runs.
                        ListViewItem item = new ListViewItem();
                        item.SubItems.Add(state.StatusString);
                        item.SubItems.Add("0");
                        item.Tag = state;
                        lvLegend.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Counts items per state index, then writes each visible state's count into the row at the
        /// same position among the visible states. Rows are matched only by that position, so the
        /// StatusGrid setter must run again after the state list or any VisibleInLegend flag
        /// changes. With states 0 and 2 visible and state 1 hidden, the count for state 2 goes into
        /// row 1.
        /// </summary>
        public void RefreshCounts()
        {
            if(null == _statusGrid)
            {
                return;
            }

            int[] stateCounts = new int[_statusGrid.StateList.Count];

            foreach(StatusGridItem item in _statusGrid.Items)
            {
                int index = item.StateListIndex;
                // Each item's state index is used directly as the array slot.
                stateCounts[index]++;
            }

            int legendCount = 0;

            for(int i = 0; i < stateCounts.Length; i++)
            {
                //no need to show count of items that wont be shown in legend
                if(_statusGrid.StateList[i].VisibleInLegend)
                {
                    lvLegend.Items[legendCount].SubItems[2].Text = stateCounts[i].ToString();
                    legendCount++;
                }
            }
        }

        private void lvLegend_DrawColumnHeader(object sender, System.Windows.Forms.DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void lvLegend_DrawSubItem(object sender, System.Windows.Forms.DrawListViewSubItemEventArgs e)
        {
            // Only the first column is drawn by hand; the label and count columns use default
            // drawing.
            if(0 != e.ColumnIndex)
            {
                e.DrawDefault = true;
                return;
            }

            e.DrawBackground();

            StatusGridCellState state = (StatusGridCellState)e.Item.Tag;

            // Centers the swatch in the column using the unscaled cell size; a 34 pixel column
            // with 10 pixel cells places it at x = 12.
            int xPos = (e.Bounds.Width / 2) - (_statusGrid.CellSize.Width / 2);

            e.Graphics.FillRectangle(state.BackgroundPen.Brush, 
                new Rectangle(xPos, e.Bounds.Y, _statusGrid.CellSize.Width, _statusGrid.CellSize.Height));

            // Symbols follow the grid's SymbolsVisible setting, so the legend matches the cells.
            if(_statusGrid.SymbolsVisible)
            {
                e.Graphics.DrawString(state.Symbol,
                    state.SymbolFont,
                    state.SymbolPen.Brush,
                    xPos + state.SymbolPosition.X,
                    e.Bounds.Y + state.SymbolPosition.Y);
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ListView lvLegend;
		private System.Windows.Forms.ColumnHeader colColor;
		private System.Windows.Forms.ColumnHeader colStatusString;
		private System.Windows.Forms.ColumnHeader colCount;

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
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.lvLegend = new System.Windows.Forms.ListView();
			this.colColor = new System.Windows.Forms.ColumnHeader();
			this.colStatusString = new System.Windows.Forms.ColumnHeader();
			this.colCount = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvLegend
			// 
			this.lvLegend.Columns.AddRange(new 
				System.Windows.Forms.ColumnHeader[] {
														this.colColor,
														this.colStatusString,
														this.colCount});
			this.lvLegend.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvLegend.Location = new System.Drawing.Point(0, 0);
			this.lvLegend.Name = "lvLegend";
			this.lvLegend.OwnerDraw = true;
			this.lvLegend.Size = new System.Drawing.Size(215, 121);
			this.lvLegend.TabIndex = 0;
			this.lvLegend.UseCompatibleStateImageBehavior = false;
			this.lvLegend.View = System.Windows.Forms.View.Details;
			this.lvLegend.DrawColumnHeader += new 
				System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lvLegend_DrawColumnHeader);
			this.lvLegend.DrawSubItem += new 
				System.Windows.Forms.DrawListViewSubItemEventHandler(this.lvLegend_DrawSubItem);
			// 
			// colColor
			// 
			this.colColor.Text = "Icon";
			this.colColor.Width = 34;
			// 
			// colStatusString
			// 
			this.colStatusString.Text = "Status";
			this.colStatusString.Width = 67;
			// 
			// colCount
			// 
			this.colCount.Text = "Count";
			// 
			// StatusGridLegend
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lvLegend);
			this.Name = "StatusGridLegend";
			this.Size = new System.Drawing.Size(215, 121);
			this.ResumeLayout(false);

		}
        #endregion
	}
}
