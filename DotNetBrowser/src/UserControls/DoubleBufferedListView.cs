using System.ComponentModel;
using System.Windows.Forms;

namespace DotNetBrowser.UserControls
{
    /// <summary>A list view that paints through a back buffer, so a large virtual list does not flicker.</summary>
    internal class DoubleBufferedListView : ListView
    {
        public DoubleBufferedListView(IContainer container)
        {
            if (container != null) container.Add(this);
            DoubleBuffered = true;
        }

        /// <summary>
        /// Sizes the columns to their headers from the header texts alone: Mono's list view measures
        /// the items as well, which a virtual list cannot enumerate.
        /// </summary>
        public new void AutoResizeColumns(ColumnHeaderAutoResizeStyle headerAutoResize)
        {
            if (headerAutoResize != ColumnHeaderAutoResizeStyle.HeaderSize || !VirtualMode)
            {
                base.AutoResizeColumns(headerAutoResize);
                return;
            }
            foreach (ColumnHeader column in Columns)
            {
                column.Width = TextRenderer.MeasureText(column.Text, Font).Width + 12;
            }
        }
    }
}
