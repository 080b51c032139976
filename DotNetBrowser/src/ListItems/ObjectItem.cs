using System;
using System.Windows.Forms;
using Sydavan.Client;

namespace DotNetBrowser.ListItems
{
    /// <summary>
    /// A row of the object list: the object's name and the 13 metadata columns, filled once the
    /// metadata has been read.
    /// </summary>
    public class ObjectItem : ListViewItem
    {
        private const int ColumnCount = 14;

        public ObjectItem()
        {
            for (int i = 1; i < ColumnCount; i++) SubItems.Add(string.Empty);
        }

        public void SetSubItemText(int column, object value)
        {
            if (column < 0 || column >= SubItems.Count) return;
            SubItems[column].Text = value == null ? string.Empty : value.ToString();
        }

        /// <summary>Shows the metadata in the columns after the name, in the list's column order.</summary>
        public void UpdateSubItems(ExtendedObjectMetadata meta)
        {
            SetSubItemText(1, decimal.Round((decimal)meta.ObjectSize / 1024, 2));
            SetSubItemText(2, meta.TimeoutTimeSpan);
            SetSubItemText(3, meta.TimeoutType);
            SetSubItemText(4, meta.IsReplicationAllowed ? "Yes" : "No");
            SetSubItemText(5, meta.PreemptionPriority == ObjectPreemptionPriority.NormalPreemption ? "Normal" : "Not Removable");
            SetSubItemText(6, meta.BackingStoreMode);
            SetSubItemText(7, meta.BackingStoreInterval);
            SetSubItemText(8, meta.AllowRemoteAccess ? "Yes" : "No");
            SetSubItemText(9, meta.DefaultCoherencyPolicy);
            SetSubItemText(10, meta.CoherencyInterval);
            SetSubItemText(11, meta.IsProxy ? "Yes" : "No");
            SetSubItemText(12, meta.CreateTime.ToLocalTime());
            SetSubItemText(13, meta.UpdateTime.ToLocalTime());
        }
    }
}
