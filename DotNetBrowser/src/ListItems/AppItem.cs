/*
 * A ListView row for one application namespace of the store. The row shows the namespace's name,
 * or its AppId when the name is empty. It shows object count and sizes only when the namespace
 * info has stats. The ApplicationNamespace is fetched on first use and cached. ClearApp checks the
 * server connection, clears the namespace, and sets the stat columns to zero.
 */
using System;
using System.Windows.Forms;
using Sydavan.Client;
using Sydavan.ClientMgt;

namespace DotNetBrowser.ListItems
{
    /// <summary>
    /// A row of the application list: one namespace of the store with its object count and sizes.
    /// </summary>
    public class AppItem : ListViewItem
    {
        private readonly NamespaceInfo _info;
        private ApplicationNamespace _appNamespace;

        public AppItem(NamespaceInfo info)
        {
            _info = info;
            Text = string.IsNullOrEmpty(info.Name) ? info.AppId.ToString() : info.Name;
            // The key is the same as the displayed text, so a lookup by key uses the shown name.
            Name = Text;
            ImageIndex = 1;
            // Without stats the row has only the name column, so ClearApp has no columns to reset.
            if (info.HasStats)
            {
                SubItems.Add(info.ObjectCount.ToString());
                SubItems.Add(info.SizeInBytes.ToString());
                SubItems.Add(info.MaxObjSize.ToString());
                SubItems.Add(info.MinObjSize.ToString());
            }
        }

        public uint AppId
        {
            get { return _info.AppId; }
        }

        public string AppName
        {
            get { return Text; }
        }

        /// <summary>The store's namespace of this application.</summary>
        public ApplicationNamespace AppNamespace
        {
            get
            {
                if (_appNamespace == null) _appNamespace = ApplicationNamespace.GetNamespaceFor(_info.AppId);
                return _appNamespace;
            }
        }

        /// <summary>Removes every object of this application from the store.</summary>
        /// <returns>true if the namespace was cleared.</returns>
        public bool ClearApp()
        {
            // When offline, the user is warned and nothing is cleared.
            if (!ServerStatus.CanConnect(true))
            {
                MessageBox.Show(Properties.Resources.WARN_CANT_PERFORM_WHILE_OFFLINE, Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            try
            {
                AppNamespace.Clear();
            }
            catch (StateServerException)
            {
                MessageBox.Show(Properties.Resources.WARN_SERVICE_UNAVAILABLE, Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // The loop starts at 1, which skips the name column and zeroes every stat column.
            for (int i = 1; i < SubItems.Count; i++) SubItems[i].Text = "0";
            return true;
        }
    }
}
