/*
 * Lists server namespaces and lets the user clear one, copy its name or pick a deserializer for
 * it; selection and deserializer changes are reported through events. RefreshList queries the
 * server on a BackgroundWorker while a modal status form blocks input. The completion handler
 * closes that form, filters the results and fills the list. Deserializer choices are kept per app
 * id in frmMain.ApplicationDeserializers, with frmMain.GlobalDeserializer as the fallback. Sort
 * state lives in two fields and is applied by replacing the list's comparer.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DotNetBrowser.ListItems;
using Sydavan.ClientMgt;

namespace DotNetBrowser.UserControls
{
    public partial class AppList : UserControl
    {
        /// <summary>
        /// Column the list is sorted by; 0 until a header is clicked.
        /// </summary>
        private int _listSortColumn;
        private SortOrder _listSortOrder = SortOrder.Ascending;
        /// <summary>
        /// Assigned before the worker starts so the completion handler can close it.
        /// </summary>
        private frmStatus _statusForm;
        
        
        public AppList()
        {
            InitializeComponent();
            this.lvApps.ListViewItemSorter = new AppItemComparer(_listSortColumn, _listSortOrder);
            // Columns are sized to their header text first, so doubling column 0 turns, say, 90
            // pixels into 180.
            lvApps.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            // widen column 0.
            lvApps.Columns[0].Width = lvApps.Columns[0].Width * 2;
        }

        public event EventHandler<AppSelectedEventArgs> AppSelected;
        public event EventHandler<EventArgs> DeserializerChanged;
        public void RefreshList()
        {
            // Warns and stops before any worker or status form is created.
            if(!ServerStatus.CanConnect(true)){
                MessageBox.Show(Properties.Resources.WARN_CANT_PERFORM_WHILE_OFFLINE,
                                Properties.Resources.PRODUCT_NAME,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            var worker = new BackgroundWorker();
            worker.DoWork += namespaceWorker_DoWork;
            worker.RunWorkerCompleted += namespaceWorker_RunWorkerCompleted;
            _statusForm = new frmStatus(Properties.Resources.INFO_QUERYING_SERVER_TITLE,
                            Properties.Resources.INFO_RETRIEVING_NAMESPACES );
            worker.RunWorkerAsync();
            // ShowDialog blocks until the completion handler closes the form.
            _statusForm.ShowDialog(this.ParentForm);
        }
        private void namespaceWorker_DoWork(object sender, DoWorkEventArgs e){
            var store = new Store();
            // Runs off the UI thread; an exception here arrives as e.Error in the completion
            // handler.
            e.Result = store.GetNamespaceInfo();
        }
        private void namespaceWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e){
            if(e.Error != null){
                if(e.Error is Sydavan.Client.StateServerException){
                    MessageBox.Show(Properties.Resources.WARN_SERVICE_UNAVAILABLE,
                                    Properties.Resources.PRODUCT_NAME,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Application.Exit does not end this method, so the lines below still run.
                    Application.Exit();
                } else {
                    MessageBox.Show(string.Format(
                                    Properties.Resources.WARN_CANT_RETRIEVE_APP_NAMES, 
                                    e.Error.Message),
                                    Properties.Resources.PRODUCT_NAME,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Application.Exit();
                }
            }
            _statusForm.Close();
            // The form is closed even on failure; this return keeps the absent result from being
            // read.
            if(e.Error != null) return;

            var namespaces = e.Result as System.Collections.Generic.IList<NamespaceInfo>;
            lvApps.BeginUpdate();
            lvApps.Items.Clear();

            // Requires this control to sit on a frmMain.
            var hideEmpty = ((frmMain)this.ParentForm).mnuHideEmpty.Checked;
            foreach (var ni in namespaces)
            {
                // Only namespaces that report stats with zero objects are hidden; ones without
                // stats stay listed.
                if (hideEmpty && ni.HasStats && ni.ObjectCount == 0) continue;

                // Only names of exactly 46 characters with this prefix are skipped.
                if (ni.Name != null && //hide MR stuff - if MR enabled, would we want to see it?
                    ni.Name.Length == 46 && ni.Name.StartsWith("MapReduce_")) continue;
                
                if (ni.Name != null &&
                    ni.Name.StartsWith("TagDictionary ")) continue; // hide Sydavan log/dictionary caches
                
                var lvi = new AppItem(ni);
                lvApps.Items.Add(lvi);
            }
            lvApps.EndUpdate();
        }
        public bool SelectByAppId(uint appId){
            // An already-selected match returns true without raising AppSelected again. Otherwise
            // setting Selected raises SelectedIndexChanged, and with MultiSelect off it replaces
            // the old selection. Returns false when no item has the id.
            if(lvApps.SelectedItems.Count > 0 && ((AppItem)lvApps.SelectedItems[0]).AppId == appId)
                return true;
            foreach(AppItem item in lvApps.Items){
                if(item.AppId == appId){
                    item.Selected = true;
                    return true;
                }
            }
            return false;
        }
        protected virtual void OnAppSelected(AppSelectedEventArgs e) {
            var handler = AppSelected;
            if(handler != null) handler(this, e);
        }
        protected virtual void OnDeserializerChanged(EventArgs e) {
            var handler = DeserializerChanged;
            if(handler != null) handler(this, e);
        }

        #region events
        private void toolRefreshAppList_Click(object sender, EventArgs e){
            RefreshList();
        }
        private void toolClearApp_Click(object sender, EventArgs e){
            if(lvApps.SelectedItems.Count == 0) return;
            var app = lvApps.SelectedItems[0] as AppItem;
            if(app != null && app.ClearApp()){
                // Re-runs the selection handler so listeners reload the cleared app; it ignores
                // its arguments.
                lvApps_SelectedIndexChanged(null, null);
            }
        }
        private void lvApps_SelectedIndexChanged(object sender, EventArgs e){
            // Deselection also fires this event and is ignored, so listeners keep the last app.
            if(lvApps.SelectedIndices.Count == 0) return;
            var s = new AppSelectedEventArgs((AppItem)lvApps.SelectedItems[0]);
            OnAppSelected(s);
            lvApps.Focus();
        }
        private void clearToolStripMenuItem_Click(object sender, EventArgs e){
            toolClearApp_Click(null, null);
        }
        public void copyNameToolStripMenuItem_Click(object sender, EventArgs e){
            if(lvApps.SelectedItems.Count == 0) 
                return;
            Clipboard.SetDataObject(((AppItem)lvApps.SelectedItems[0]).Text, true);
        }
        private void selectDeserializerMenuItem_Click(object sender, EventArgs e){
            if(lvApps.SelectedItems.Count == 0) return;
            var app = lvApps.SelectedItems[0] as AppItem;
            if(app != null){
                DeserializerProviderBase deserializer;
                // Apps without an entry start the dialog from the global deserializer.
                if(!frmMain.ApplicationDeserializers.TryGetValue(app.AppId, out deserializer)){
                    deserializer = frmMain.GlobalDeserializer;
                }
                var dialog = new frmCustomDeserialization(deserializer,
                        "Select a .NET method for the Object Browser to use when deserializing objects in the '" + app.AppName + "' namespace.");
                if(dialog.ShowDialog() == DialogResult.OK) {
                    // Compared by reference: choosing the global provider removes the entry, so
                    // lookups fall back to the global one.
                    if(!ReferenceEquals(dialog.SelectedProvider, frmMain.GlobalDeserializer)){
                        // only store if it's different from global
                        frmMain.ApplicationDeserializers[app.AppId] = dialog.SelectedProvider;
                    } else {
                        frmMain.ApplicationDeserializers.Remove(app.AppId);
                    }
                    OnDeserializerChanged(new EventArgs());
                }
                // Disposed whether or not OK was pressed.
                dialog.Dispose();
            }
        }
        private void DefaultDeserializerMenuItemClicked(object sender, EventArgs e){
            if(lvApps.SelectedItems.Count == 0) return;
            var app = lvApps.SelectedItems[0] as AppItem;
            if(app != null){
                // remove from deserializer list
                frmMain.ApplicationDeserializers.Remove(app.AppId);
                OnDeserializerChanged(new EventArgs());
            }
        }
        private void CustomDeserializerMenuItemClicked(object sender, EventArgs e){
            if(lvApps.SelectedItems.Count == 0) return;
            var app = lvApps.SelectedItems[0] as AppItem;
            if(app != null){
                var mi = sender as ToolStripMenuItem;
                if(mi == null) return;
                // The chosen config travels in the menu item's Tag; a sender or Tag of another
                // type does nothing.
                var deserializer = mi.Tag as CustomDeserializationConfig;
                if(deserializer == null) return;
                frmMain.ApplicationDeserializers[app.AppId] = deserializer;
                OnDeserializerChanged(new EventArgs());
            }
        }
        /// <summary>
        /// The current column flips direction, and any other column starts ascending: clicking
        /// column 2 twice sorts it ascending, then descending.
        /// </summary>
        private void lvApps_ColumnClick(object sender, ColumnClickEventArgs e) {
            // sort direction
            if(e.Column == _listSortColumn) {
                // toggle sort direction
                _listSortOrder = _listSortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            }else{
                _listSortOrder = SortOrder.Ascending;
            }
            _listSortColumn = e.Column;
            // Assigning a new comparer makes the ListView re-sort at once.
            lvApps.ListViewItemSorter = new AppItemComparer(_listSortColumn, _listSortOrder);
        }
        #endregion
    }
}
