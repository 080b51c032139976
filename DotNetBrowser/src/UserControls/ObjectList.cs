using DotNetBrowser.ListItems;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Sydavan.Client;

namespace DotNetBrowser.UserControls
{
    public class ObjectList : UserControl
    {
        public event EventHandler<ObjectSelectedEventArgs> ObjectSelected;
        public event EventHandler<ObjectCountChangedEventArgs> ObjectCountChanged;

        /// <summary>
        /// Maximum number of list view items kept in the item cache.
        /// </summary>
        private const int LISTVIEW_CACHE_SIZE = 1000;

        private AppItem _appItem;
        private List<SortableSydavanKey> _keyList;
        private BoundedCache<StateServerKey, ObjectItem> _itemCache;
        private frmStatus _statusForm;
        private SortOrder _listSortOrder = SortOrder.None;
        private int _listSortColumn = -1;

        /// <summary>
        /// True if we've parsed all the metadata for the purposes of sorting the view.
        /// We store this data in the values of _keyList.
        /// </summary>
        private bool _sortDataRetrieved = false;
        private frmProgress _frmProgress;

        /// <summary>
        /// Used to track whether a RefreshList() call has been executed yet.
        /// </summary>
        private int _refreshId = 0;
        private BackgroundWorker _retrieveMetadataWorker;
        private int _objectMetadataRetrievedCount = 0;

        /// <summary>
        /// User for Sort and Export
        /// </summary>
        private AutoResetEvent _retrievalComplete = new AutoResetEvent(false); 

        /// <summary>
        /// An exception encountered when trying to retrieve metadata during a Sort.
        /// </summary>
        private Exception _metadataRetrievalException = null;
        private Func<ExtendedObjectMetadata, Object> _sortValueExtractor;
        private LifoThreadPool<StateServerKey> _lifoThreadPool;

        private IContainer components;
        private ColumnHeader objectId;
        private ColumnHeader size;
        private ColumnHeader timeout;
        private ColumnHeader timeoutType;
        private ColumnHeader replicationAllowed;
        private ColumnHeader preemptionPriority;
        private ColumnHeader backingStoreMode;
        private ColumnHeader backingStoreInterval;
        private ToolStrip toolStripObjectList;
        private ToolStripButton toolRefreshObjList;
        private ToolStripButton toolDeleteObject;
        private ToolStripButton toolFind;
        private ImageList objectImageList;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem refreshObjectViewToolStripMenuItem;
        private ToolStripMenuItem copyNameToolStripMenuItem;
        private ColumnHeader remoteAccessAllowed;
        private ColumnHeader coherencyPolicy;
        private ColumnHeader coherencyInterval;
        private ColumnHeader isProxy;
        internal DoubleBufferedListView lvObjects;
        private ToolStripMenuItem exportToFileToolStripMenuItem;
        private ToolStripButton toolExport;
        private ColumnHeader createTime;
        private ColumnHeader updateTime;

        public ObjectList()
        {
            InitializeComponent();
            lvObjects.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);

            // double the size of the first column so we can see long names
            lvObjects.Columns[0].Width = lvObjects.Columns[0].Width * 2;
        }

        /// <summary>
        /// Refreshes the list with the objects of the given application.
        /// </summary>
        public void RefreshList(AppItem appItem)
        {
            _refreshId++;
            _appItem = appItem;
            lvObjects.VirtualListSize = 0; // clear the list so the next query can repopulate it
            _listSortOrder = SortOrder.None;
            _listSortColumn = -1;
            _sortDataRetrieved = false;
            if (_lifoThreadPool != null)
            {
                _lifoThreadPool.Dispose();
            }
            _lifoThreadPool = new LifoThreadPool<StateServerKey>();
            OnObjectSelected(new ObjectSelectedEventArgs(null));

            BackgroundWorker queryWorker = new BackgroundWorker();
            queryWorker.DoWork += new DoWorkEventHandler(queryWorker_DoWork);
            queryWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(queryWorker_RunWorkerCompleted);
            _statusForm = new frmStatus(Properties.Resources.INFO_QUERYING_SERVER_TITLE, Properties.Resources.INFO_QUERYING_SERVER);
            queryWorker.RunWorkerAsync(appItem);
            _statusForm.ShowDialog(this.ParentForm);
        }

        public void RefreshList()
        {
            if (_appItem == null)
            {
                return;
            }

            RefreshList(_appItem);
        }

        /// <summary>
        /// Does the actual work of querying the server to retrieve the objects to display.
        /// Note that we don't actually need to retrieve the display attributes because
        /// those get populated later, in lvObjects_RetrieveVirtualItem().
        /// </summary>
        private void queryWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            AppItem ai = e.Argument as AppItem;
            QueryResult results = ai.AppNamespace.Query(null/* no filter */);

            _keyList = new List<SortableSydavanKey>();

            // Construct a bounded cache that stores up to 1,000 items.
            _itemCache = new BoundedCache<StateServerKey, ObjectItem>(LISTVIEW_CACHE_SIZE);

            GC.Collect(); // force the garbage collector to run so the 'results' object is destroyed.

            int count = 0;
            foreach (StateServerKey ssk in (StateServerKeyList)results)
            {
                if (ssk.IsChunkObject)
                {
                    // Don't want these to show up in the ObjectCount, so just ignore them.
                    continue;
                }    
                _keyList.Add(new SortableSydavanKey(ssk));    
                count++;
            }	

            e.Result = _keyList;
        }

        private void queryWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (e.Error is StateServerException)
                {
                    MessageBox.Show(Properties.Resources.WARN_SERVICE_UNAVAILABLE,
                        Properties.Resources.PRODUCT_NAME,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    Application.Exit();
                    return;
                }
                else if (Program.ShowFullErrors)
                {
                    MessageBox.Show(e.Error.ToString());
                    Application.Exit();
                    return;
                }
                else
                {
                    throw e.Error;
                }
            }

            // Be careful - lvObjects.VirtualListSize actually holds the count.
            // _keyList gets trimmed later on when we do a sort (since the list size
            // gets trimmed for certain views).
            List<SortableSydavanKey> keys = e.Result as List<SortableSydavanKey>;
            lvObjects.VirtualListSize = keys.Count;
            OnObjectCountChanged(new ObjectCountChangedEventArgs(lvObjects.VirtualListSize));
            _statusForm.Close();
        }

        /// <summary>
        /// Virtual mode allows us to retrieve the display properties only when they're actually
        /// needed, i.e. when the relevant line is scrolled into view.
        /// </summary>
        private void lvObjects_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // Look for a cached listview item (in case we're re-retrieving a part of
            // the list which is already on the screen). If there is no item in the
            // cache, we need to start a separate thread to retrieve the item (due to
            // the Delegator/Retriever issue - can't make remote calls from here).
            StateServerKey ssk = _keyList[e.ItemIndex].StateServerKey;
            ObjectItem cachedItem = _itemCache[ssk];
            if (cachedItem == null)
            {
                cachedItem = new ObjectItem();
                _itemCache.Set(ssk, cachedItem);
                
                // Pushed once the list has taken the item, so that the work item finds the item's ListView.
                LifoThreadPool<StateServerKey> pool = _lifoThreadPool;
                LifoThreadPoolCallback callback = new LifoThreadPoolCallback(this._keyList[e.ItemIndex].RetrieveMetadata);
                RetrieveMetadataWorkItemArgument arg = new RetrieveMetadataWorkItemArgument(cachedItem, e.ItemIndex);
                lvObjects.BeginInvoke(new MethodInvoker(delegate { pool.PushWorkItem(ssk, callback, arg); }));
                
                // ListView is in virtual mode, so it'll automatically re-retrieve this
                // item once the thread pool has gathered it.
            }
            else
            {
                if (_sortDataRetrieved)
                {
                    // This item was in the cache, but the sort data for it might have gotten
                    // updated, so update the sort value if necessary.
                    cachedItem.SetSubItemText(_listSortColumn, _keyList[e.ItemIndex].SortingValue);
                }
            }

            e.Item = cachedItem;
        }

        /// <summary>
        /// Although this is an event handler method, it's also called directly from the
        /// context menu, so don't make any assumptions about its arguments.
        /// </summary>
        private void lvObjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvObjects.SelectedIndices.Count == 0)
            {
                return;
            }

            ObjectSelectedEventArgs eArg;
            eArg = new ObjectSelectedEventArgs(_keyList[lvObjects.SelectedIndices[0]].StateServerKey);
            OnObjectSelected(eArg);
            lvObjects.Focus();
        }

        public StateServerKey? SelectedItem
        {
            get
            {
                if (_keyList == null || _keyList.Count == 0 || lvObjects.SelectedIndices.Count == 0)
                {
                    return null;
                }
                return _keyList[lvObjects.SelectedIndices[0]].StateServerKey;
            }
        }

        protected virtual void OnObjectCountChanged(ObjectCountChangedEventArgs e)
        {
            // if ObjectCount is subscribed, raise it.
            var handler = ObjectCountChanged;
            handler?.Invoke(this, e);
        }

        protected virtual void OnObjectSelected(ObjectSelectedEventArgs e)
        {
            // if ObjectSelected is subscribed, raise it.
            var handler = ObjectSelected;
            handler?.Invoke(this, e);
        }

        private Func<ExtendedObjectMetadata,Object> GetSortValueExtractor(int columnIndex)
        {
            switch (columnIndex)
            {
                case 0://Object ID
                    return null;
                case 1://Size (KB)
                    return (meta) => { return meta.ObjectSize; };
                case 2://Timeout (HH:MM:SS)
                    return (meta) => { return meta.TimeoutTimeSpan; };
                case 3://Timeout Type
                    return (meta) => { return (int)meta.TimeoutType; };
                case 4://Replication Allowed
                    return (meta) => { return meta.IsReplicationAllowed; };
                case 5://Preemption Priority
                    return (meta) => { return (int)meta.PreemptionPriority; };
                case 6://Backing Store Mode
                    return (meta) => { return (int)meta.BackingStoreMode; };
                case 7://Backing Store Interval
                    return (meta) => { return meta.BackingStoreInterval; };
                case 8://Remote Access Allowed
                    return (meta) => { return meta.AllowRemoteAccess; };
                case 9://Coherency Policy
                    return (meta) => { return (int)meta.DefaultCoherencyPolicy; };
                case 10://Coherency Interval
                    return (meta) => { return meta.CoherencyInterval; };
                case 11://GeoServer Proxy
                    return (meta) => { return meta.IsProxy; };
                case 12://Create Time
                    return (meta) => { return meta.CreateTime; };
                case 13://Update Time
                    return (meta) => { return meta.UpdateTime; };
                default:
                    throw new ArgumentOutOfRangeException("columnIndex");
            }
        }

        private void lvObjects_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (_keyList == null || _keyList.Count == 0)
            {
                return;
            }

            // prompt to warn before performing a sort on a long list, only
            // for the case where we're retrieving the lazy-load data.
            if (lvObjects.VirtualListSize > 100000 && (_sortDataRetrieved == false))
            {
                if (MessageBox.Show(string.Format(Properties.Resources.WARN_CONFIRM_BIG_SORT, lvObjects.VirtualListSize),
                    Properties.Resources.WARN_CONFIRM_BIG_SORT_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }

            //Determine whether the column is the same as the last column clicked.
            if (e.Column == _listSortColumn) //Reverse OrderBy
            {
              // Toggle the sort order.
              if (_listSortOrder == SortOrder.Ascending)
              {
                  _listSortOrder = SortOrder.Descending;
              }
              else
              {
                  _listSortOrder = SortOrder.Ascending;
              }
            }
            else //New Column
            {
              // Sort in ascending order.
              _listSortOrder = SortOrder.Ascending;
              // Mark that sort data needs be retrieved because the column has changed.
              _sortDataRetrieved = false;
            }

            _listSortColumn = e.Column;
            _sortValueExtractor = GetSortValueExtractor(e.Column);
            ObjectListSortParams sortParams = new ObjectListSortParams(_listSortColumn, _listSortOrder, lvObjects);

            _retrieveMetadataWorker = new BackgroundWorker();
            _retrieveMetadataWorker.WorkerReportsProgress = true;
            _retrieveMetadataWorker.WorkerSupportsCancellation = true;
            _retrieveMetadataWorker.DoWork += new DoWorkEventHandler(this.retrieveMetadataWorker_DoWorkMulti);
            _retrieveMetadataWorker.ProgressChanged += new ProgressChangedEventHandler(this.sortWorker_ProgressChanged);
            _retrieveMetadataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.sortWorker_RunWorkerCompleted);
            _retrieveMetadataWorker.RunWorkerAsync(sortParams);

            //Before we actually begin sorting, verify that crucial info has been cached.  
            //It may not be cached and thus may require an expensive retrieval, so
            //wait for that retrieval, display a modal status indicator that offers
            //the ability to cancel.
            _frmProgress = new frmProgress(Properties.Resources.INFO_SORTING_STATUS_TITLE, Properties.Resources.INFO_RETRIEVING_METADATA);
            if (((_sortDataRetrieved == false) && (lvObjects.VirtualListSize > 500)) ||
                 (_sortDataRetrieved && (lvObjects.VirtualListSize > 10000)))
            {//If the list needs to be prepared for sorting, show a progress bar.
                if (_frmProgress.ShowDialog(this.ParentForm) == DialogResult.Cancel)
                {
                    _retrieveMetadataWorker.CancelAsync(); 
                }
            }
        }

        private void retrieveMetadataWorker_DoWorkMulti(object sender, DoWorkEventArgs e)
        {
            ObjectListExportParams exportParams = e.Argument as ObjectListExportParams;
            if (exportParams != null)
            {
                ExportList(exportParams, e);
                return;
            }
            ObjectListSortParams sortParams = (ObjectListSortParams)e.Argument;
            _metadataRetrievalException = null;

            if (!_sortDataRetrieved)
            { //If we haven't retrieved the sort data, retrieve it before sorting.
                //Reset the metadata count.
                Interlocked.Exchange(ref _objectMetadataRetrievedCount, 0);
                foreach (int index in GenerateUniqueShuffledInts(_keyList.Count))
                {
                    if (sortParams.Column == 0)
                    {
                        ThreadPool.QueueUserWorkItem(new WaitCallback(RetrieveStringKeyWorkItem), _keyList[index]);
                    }
                    else
                    {
                        ThreadPool.QueueUserWorkItem(new WaitCallback(RetrieveMetadataWorkItem), _keyList[index]);
                    }
                }
                _retrievalComplete.WaitOne(); //Wait for all of the work items to finish.

                if (_metadataRetrievalException != null)
                {//If there was a problem retrieving the metadata, report it back to the main thread.
                    throw _metadataRetrievalException;
                }
            }

            _retrieveMetadataWorker.ReportProgress(100);

            if (!_retrieveMetadataWorker.CancellationPending)
            {
                //Remove those that weren't available due to being moved or removed from their set
                //while the list was being viewed.
                List<SortableSydavanKey> sortedList = new List<SortableSydavanKey>(_keyList);
                for (int i = (sortedList.Count - 1); i >= 0; i--)
                {
                    if (sortedList[i].Missing)
                    {
                        sortedList.RemoveAt(i);
                    }
                }

                SortableSydavanKeyComparer comparer = new SortableSydavanKeyComparer(sortParams);
                sortedList.Sort(comparer);
                e.Result = sortedList;
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Writes one line per object (its name, then the metadata columns of the list) to the export file.
        /// </summary>
        private void ExportList(ObjectListExportParams exportParams, DoWorkEventArgs e)
        {
            using (var writer = new System.IO.StreamWriter(exportParams.FileName))
            {
                writer.WriteLine(string.Join(",", lvObjects.Columns.Cast<ColumnHeader>().Select(c => CsvField(c.Text))));
                for (int i = 0; i < _keyList.Count; i++)
                {
                    if (_retrieveMetadataWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    StateServerKey key = _keyList[i].StateServerKey;
                    ReadMetadataResult result = DataAccessor.CreateDataAccessor(key.ToManagementKey(), false).ReadMetadata(ReadOptions.ReturnMetadata);
                    if (result.Status == StateServerResult.NotFound)
                    {
                        continue;
                    }
                    ObjectItem item = new ObjectItem();
                    item.Text = key.ToDisplayString() ?? SortableSydavanKey.BytesToHexString(key.ToByteArray());
                    item.UpdateSubItems(result.Metadata);
                    writer.WriteLine(string.Join(",", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => CsvField(s.Text))));
                    if ((i + 1) % 100 == 0)
                    {
                        _retrieveMetadataWorker.ReportProgress((int)((i + 1) * 100L / _keyList.Count));
                    }
                }
            }
        }

        private static string CsvField(string text)
        {
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        private void RetrieveMetadataWorkItem(object sortableSydavanKeyObj)
        {
            if (!_retrieveMetadataWorker.CancellationPending && _metadataRetrievalException == null)
            { //Stuff should not be happening unless they're done.
                SortableSydavanKey src = sortableSydavanKeyObj as SortableSydavanKey;
                try
                {    
                    DataAccessor da = DataAccessor.CreateDataAccessor(src.StateServerKey.ToManagementKey(), false);

                    ReadMetadataResult result = da.ReadMetadata(
                        ReadOptions.ReturnMetadata |
                        ReadOptions.UpdateLastAccessedTime);

                    if (result.Status == StateServerResult.NotFound)
                    {//Report it to the main thread so that it can be removed from the lst.
                        src.Missing = true;
                    }
                    else
                    {
                        src.SortingValue = _sortValueExtractor(result.Metadata);
                    }

                }
                catch (Exception e)
                {
                    _metadataRetrievalException = e; //Stash it for the main thread to analyze and rethrow.
                    //We'll still be be recalculated as "verified completed", so the process will finish eventually.
                }
            }

            int resultCount = Interlocked.Increment(ref _objectMetadataRetrievedCount);//Mark that another one is done.
            if (resultCount % 100 == 0) //Report progress as a percentage every 100 objects completed out of n.
            {
                float percCompFloat = ((float)resultCount/(float)_keyList.Count) * 100;
                int percentCompleted = (int)percCompFloat;
                this._retrieveMetadataWorker.ReportProgress(percentCompleted);
            }

            if (resultCount == _keyList.Count) //If this was the last work item...mark it so the main worker thread can continue.
            {
                _retrievalComplete.Set();
            }
        }

        /// <summary>
        /// Compute the string representiatiosn for String or Binary keys. Avoid lockups related to .ToDisplayString on broken string keys.
        /// </summary>
        private void RetrieveStringKeyWorkItem(object sortableSydavanKeyObj)
        {
            if (!_retrieveMetadataWorker.CancellationPending && _metadataRetrievalException == null)
            { //Stuff should not be happening unless they're done.
                SortableSydavanKey src = sortableSydavanKeyObj as SortableSydavanKey;
                StateServerKey key = src.StateServerKey;
                try
                {   
                    // First try to get a display string for the key. This may fail for 2 reasons:
                    // 1. The key is not a string key
                    // 2. Attempting to get the string throws an exception (known to happen for improperly encoded UTF-8 strings).
                    string objectIdString = key.ToDisplayString();

                    // If it turns out the key is invalid utf-8 and attempting to get the string causes an exception, the
                    // result will be an empty string. In that case, for string keys, mark it as missing so it will get removed after
                    // the sort is complete.
                    if (string.IsNullOrEmpty(objectIdString))
                    {
                        if (key.HasStringKey)
                        {
                            src.Missing = true;
                        }
                        // Instead of displaying nothing, just display the key bytes in hex.
                        objectIdString = SortableSydavanKey.BytesToHexString(key.ToByteArray());
                    }
                    src.SortingValue = objectIdString;
                }
                catch (Exception e)
                {
                    _metadataRetrievalException = e; //Stash it for the main thread to analyze and rethrow.
                    //We'll still be be recalculated as "verified completed", so the process will finish eventually.
                }
            }

            int resultCount = Interlocked.Increment(ref _objectMetadataRetrievedCount);//Mark that another one is done.
            if (resultCount % 100 == 0) //Report progress as a percentage every 100 objects completed out of n.
            {
                float percCompFloat = ((float)resultCount / (float)_keyList.Count) * 100;
                int percentCompleted = (int)percCompFloat;
                this._retrieveMetadataWorker.ReportProgress(percentCompleted);
            }

            if (resultCount == _keyList.Count) //If this was the last work item...mark it so the main worker thread can continue.
            {
                _retrievalComplete.Set();
            }
        }

        private void sortWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_frmProgress != null && _frmProgress.Visible && !_frmProgress.Disposing && e != null)
            {
                _frmProgress.PercentComplete = e.ProgressPercentage;
                if (_frmProgress.PercentComplete >= 100)
                {
                    _frmProgress.btnCancel.Enabled = false; //Prevent interruption of the sorting
                    _frmProgress.lblProgressMsg.Text = Properties.Resources.INFO_SORTING;
                    //Don't touch the modeless window after disable the cancel button; only touch GUI elements...
                }
            }
        }

        private void sortWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _frmProgress.Close();
            _frmProgress = null;

            if (e.Error != null)
            {
                if (e.Error is StateServerException)
                {
                    MessageBox.Show(Properties.Resources.WARN_SERVICE_UNAVAILABLE,
                        Properties.Resources.PRODUCT_NAME,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    Application.Exit();
                    return;
                }
                else if (Program.ShowFullErrors)
                {
                    MessageBox.Show(e.Error.ToString());
                    Application.Exit();
                    return;
                }
                else
                {
                    throw e.Error;
                }
            }

            if (!e.Cancelled)
            {
                _sortDataRetrieved = true;
                lvObjects.VirtualListSize = 0; //Reset the features that SortHelper may have killed
                if (e.Result != null) _keyList = (List<SortableSydavanKey>)e.Result; // an export hands back no list
                lvObjects.VirtualListSize = _keyList.Count;//Recalculate the list based on (possibly) newly deleted items.
            }

            OnObjectCountChanged(new ObjectCountChangedEventArgs(_keyList.Count));
        }

        private void toolRefreshObjList_Click(object sender, EventArgs e)
        {
            RefreshList();
        }

        /// <summary>
        /// Delete the currently selected item(s). Prompts for confirmation before deleting multiple items.
        /// </summary>
        private void toolDeleteObject_Click(object sender, EventArgs e)
        {
            if (lvObjects.SelectedIndices.Count == 0)
            {
                return;
            }

            if (lvObjects.SelectedIndices.Count == 1)
            { // the simple case - delete a single selected object and recalc object count.

                if (_keyList[lvObjects.SelectedIndices[0]].RemoveFromStore(true))
                {
                    _keyList.RemoveAt(lvObjects.SelectedIndices[0]);
                    lvObjects.Invalidate();
                    OnObjectCountChanged(new ObjectCountChangedEventArgs(_keyList.Count));

                    lvObjects.VirtualListSize = _keyList.Count;
                    if (lvObjects.SelectedIndices.Count > 0)
                    {
                        OnObjectSelected(new ObjectSelectedEventArgs(_keyList[lvObjects.SelectedIndices[0]].StateServerKey));
                    }
                    else
                    {
                        OnObjectSelected(new ObjectSelectedEventArgs(null));
                    }
                }
            }
            else if (lvObjects.SelectedIndices.Count > 1)
            {
                int count = lvObjects.SelectedIndices.Count;
                DialogResult result = MessageBox.Show(
                    string.Format(Properties.Resources.WARN_CONFIRM_MULTIPLE_DELETE, count),
                    Properties.Resources.WARN_CONFIRM_DELETE_TITLE, 
                    MessageBoxButtons.YesNo, 
                    MessageBoxIcon.Warning, 
                    MessageBoxDefaultButton.Button2);

                if (result == DialogResult.Yes)
                {
                    int[] targets = new int[count];
                    lvObjects.SelectedIndices.CopyTo(targets, 0);
                    for (int i = count - 1; i >= 0; i--)
                    {
                        _keyList[targets[i]].RemoveFromStore(false);
                        _keyList.RemoveAt(targets[i]);
                    }
                    lvObjects.Invalidate();
                    OnObjectCountChanged(new ObjectCountChangedEventArgs(_keyList.Count));

                    lvObjects.VirtualListSize = _keyList.Count;
                    lvObjects.SelectedIndices.Clear();
                    OnObjectSelected(new ObjectSelectedEventArgs(null));
                }
            }
        }

        /// <summary>
        /// Select the object identified by the passed-in StateServerKey.
        /// </summary>
        public bool SelectByStateServerKey(StateServerKey key)
        {
            if (key.AppId != _appItem.AppId)
            { // Make sure that the object is in the namespace (app)
                return false;
            }

            byte[] targetKey = key.ToByteArray();

            for (int i = 0; i < _keyList.Count; i++)
            {
                if (frmFind.AreByteArraysEqual(_keyList[i].StateServerKey.ToByteArray(), targetKey))
                {
                    lvObjects.SelectedIndices.Clear();
                    lvObjects.SelectedIndices.Add(i);
                    lvObjects.EnsureVisible(i);
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Shows the find dialog and selects the item that was found.
        /// </summary>
        public void toolFind_Click(object sender, EventArgs e)
        {
            if (_keyList == null)
            {
                return;
            }

            frmFind find = new frmFind(lvObjects);
            find.ShowDialog(this.ParentForm);

            if (find.FindResult != null)
            {
                lvObjects.SelectedIndices.Clear();
                find.FindResult.Selected = true;
                find.FindResult.EnsureVisible();
            }
            find.Dispose();
        }

        private void refreshObjectViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            lvObjects_SelectedIndexChanged(null, null);
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolDeleteObject_Click(null, null);
        }

        /// <summary>
        /// Copies the name of the first selected object to the clipboard.
        /// </summary>
        public void copyNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (lvObjects.SelectedIndices.Count == 0)
            {
                return;
            }

            StateServerKey ssk = _keyList[lvObjects.SelectedIndices[0]].StateServerKey;
            ListViewItem item = _itemCache[ssk];
            if (item != null)
            {
                Clipboard.SetDataObject(item.Text, true);
            }
        }

        /// <summary>
        /// Returns a array of randomly ordered, unique ints, from 0 to arrayLength-1.
        /// </summary>
        private int[] GenerateUniqueShuffledInts(int arrayLength)
        {
            int[] result = new int[arrayLength];
            for (int i = 0; i < arrayLength; i++)
            {
                result[i] = i;
            }

            Random rnd = new Random();

            for (int i = 0; i < arrayLength; i++)
            {
                int j = rnd.Next(i, arrayLength);
                if (j != i)
                {
                    int tmp = result[i];
                    result[i] = result[j];
                    result[j] = tmp;
                }
            }

            return result;
        }

        /// <summary>
        /// Exports key and metadata information to a csv (comma-delimited) text file.
        /// </summary>
        private void exportToFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_keyList == null)
            {
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Save Object List";
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            DateTime now = DateTime.Now;
            saveFileDialog.FileName = string.Format("{0}_ObjectList_{1}-{2:00}-{3:00}_{4:00}{5:00}.txt", _appItem.AppName,
                now.Year, now.Month, now.Day, now.Hour, now.Minute);

            if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            // prompt to warn before performing a sort on a long list, only
            // for the case where we're retrieving the lazy-load data.
            if (lvObjects.VirtualListSize > 10000 && (_sortDataRetrieved == false))
            {
                if (MessageBox.Show(string.Format(Properties.Resources.WARN_CONFIRM_BIG_SORT, lvObjects.VirtualListSize),
                    Properties.Resources.WARN_CONFIRM_BIG_SORT_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }

            ObjectListExportParams exportParams = new ObjectListExportParams(saveFileDialog.FileName);

            _retrieveMetadataWorker = new BackgroundWorker();
            _retrieveMetadataWorker.WorkerReportsProgress = true;
            _retrieveMetadataWorker.WorkerSupportsCancellation = true;
            _retrieveMetadataWorker.DoWork += new DoWorkEventHandler(this.retrieveMetadataWorker_DoWorkMulti);
            _retrieveMetadataWorker.ProgressChanged += new ProgressChangedEventHandler(this.sortWorker_ProgressChanged);
            _retrieveMetadataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.sortWorker_RunWorkerCompleted);
            _retrieveMetadataWorker.RunWorkerAsync(exportParams);

            //Before we actually begin sorting, verify that crucial info has been cached.  
            //It may not be cached and thus may require an expensive retrieval, so
            //wait for that retrieval, display a modal status indicator that offers
            //the ability to cancel.
            _frmProgress = new frmProgress(Properties.Resources.INFO_SORTING_STATUS_TITLE, Properties.Resources.INFO_RETRIEVING_METADATA);
            if (((_sortDataRetrieved == false) && (lvObjects.VirtualListSize > 500)) ||
                 (_sortDataRetrieved && (lvObjects.VirtualListSize > 10000)))
            {//If the list needs to be prepared for sorting, show a progress bar.
                if (_frmProgress.ShowDialog(this.ParentForm) == DialogResult.Cancel)
                {
                    _retrieveMetadataWorker.CancelAsync();
                }
            }
        }

        public int RefreshId
        { // Used to signal that RefreshList() has been executed at least once.
            get { return _refreshId; }
            set { _refreshId = value; }
        }

        /// <summary>
        /// Allows us to search for a specific string. Compare object ID.
        /// </summary>
        private void lvObjects_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
        {
            for (int i = 0; i < _keyList.Count; i++)
            {
                StateServerKey key = _keyList[i].StateServerKey;
                string keyString = key.ToDisplayString();

                if (keyString == null)
                {
                    keyString = SortableSydavanKey.BytesToHexString(key.ToByteArray());
                }

                if (string.Compare(e.Text, keyString, true) == 0)
                {
                    e.Index = i;
                    return;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                try
                {
                    if (this._lifoThreadPool != null) this._lifoThreadPool.Dispose();
                    if (this._retrievalComplete != null) this._retrievalComplete.Close();
                    if (this._retrieveMetadataWorker != null) this._retrieveMetadataWorker.Dispose();
                }
                catch
                {
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ObjectList));
            this.lvObjects = new DoubleBufferedListView(this.components);
            this.objectId = new ColumnHeader();
            this.size = new ColumnHeader();
            this.timeout = new ColumnHeader();
            this.timeoutType = new ColumnHeader();
            this.replicationAllowed = new ColumnHeader();
            this.preemptionPriority = new ColumnHeader();
            this.backingStoreMode = new ColumnHeader();
            this.backingStoreInterval = new ColumnHeader();
            this.remoteAccessAllowed = new ColumnHeader();
            this.coherencyPolicy = new ColumnHeader();
            this.coherencyInterval = new ColumnHeader();
            this.isProxy = new ColumnHeader();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.refreshObjectViewToolStripMenuItem = new ToolStripMenuItem();
            this.deleteToolStripMenuItem = new ToolStripMenuItem();
            this.copyNameToolStripMenuItem = new ToolStripMenuItem();
            this.exportToFileToolStripMenuItem = new ToolStripMenuItem();
            this.objectImageList = new ImageList(this.components);
            this.toolStripObjectList = new ToolStrip();
            this.toolRefreshObjList = new ToolStripButton();
            this.toolDeleteObject = new ToolStripButton();
            this.toolFind = new ToolStripButton();
            this.toolExport = new ToolStripButton();
            this.createTime = new ColumnHeader();
            this.updateTime = new ColumnHeader();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStripObjectList.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvObjects
            // 
            this.lvObjects.Columns.AddRange(new ColumnHeader[] {
                this.objectId,
                this.size,
                this.timeout,
                this.timeoutType,
                this.replicationAllowed,
                this.preemptionPriority,
                this.backingStoreMode,
                this.backingStoreInterval,
                this.remoteAccessAllowed,
                this.coherencyPolicy,
                this.coherencyInterval,
                this.isProxy,
                this.createTime,
                this.updateTime});
            this.lvObjects.ContextMenuStrip = this.contextMenuStrip1;
            this.lvObjects.Dock = DockStyle.Fill;
            this.lvObjects.FullRowSelect = true;
            this.lvObjects.HideSelection = false;
            this.lvObjects.Location = new Point(0, 25);
            this.lvObjects.Margin = new Padding(4, 5, 4, 5);
            this.lvObjects.Name = "lvObjects";
            this.lvObjects.Size = new Size(1234, 492);
            this.lvObjects.SmallImageList = this.objectImageList;
            this.lvObjects.TabIndex = 1;
            this.lvObjects.UseCompatibleStateImageBehavior = false;
            this.lvObjects.View = View.Details;
            this.lvObjects.VirtualMode = true;
            this.lvObjects.ColumnClick += new ColumnClickEventHandler(this.lvObjects_ColumnClick);
            this.lvObjects.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.lvObjects_RetrieveVirtualItem);
            this.lvObjects.SearchForVirtualItem += new SearchForVirtualItemEventHandler(this.lvObjects_SearchForVirtualItem);
            this.lvObjects.SelectedIndexChanged += new EventHandler(this.lvObjects_SelectedIndexChanged);
            // 
            // objectId
            // 
            this.objectId.Tag = "StringSort";
            this.objectId.Text = "Object ID";
            this.objectId.Width = 213;
            // 
            // size
            // 
            this.size.Tag = "IntSort";
            this.size.Text = "Size (KB)";
            this.size.TextAlign = HorizontalAlignment.Right;
            // 
            // timeout
            // 
            this.timeout.Tag = "TimespanSort";
            this.timeout.Text = "Timeout (HH:MM:SS)";
            this.timeout.TextAlign = HorizontalAlignment.Right;
            this.timeout.Width = 77;
            // 
            // timeoutType
            // 
            this.timeoutType.Tag = "IntSort";
            this.timeoutType.Text = "Timeout Type";
            this.timeoutType.Width = 77;
            // 
            // replicationAllowed
            // 
            this.replicationAllowed.Tag = "BoolSort";
            this.replicationAllowed.Text = "Replication Allowed";
            this.replicationAllowed.Width = 74;
            // 
            // preemptionPriority
            // 
            this.preemptionPriority.Tag = "IntSort";
            this.preemptionPriority.Text = "Preemption Priority";
            this.preemptionPriority.Width = 75;
            // 
            // backingStoreMode
            // 
            this.backingStoreMode.Tag = "IntSort";
            this.backingStoreMode.Text = "Backing Store Mode";
            this.backingStoreMode.Width = 90;
            // 
            // backingStoreInterval
            // 
            this.backingStoreInterval.Tag = "TimespanSort";
            this.backingStoreInterval.Text = "Backing Store Interval";
            this.backingStoreInterval.TextAlign = HorizontalAlignment.Right;
            this.backingStoreInterval.Width = 117;
            // 
            // remoteAccessAllowed
            // 
            this.remoteAccessAllowed.Tag = "BoolSort";
            this.remoteAccessAllowed.Text = "Remote Access Allowed";
            // 
            // coherencyPolicy
            // 
            this.coherencyPolicy.Tag = "IntSort";
            this.coherencyPolicy.Text = "Coherency Policy";
            // 
            // coherencyInterval
            // 
            this.coherencyInterval.Tag = "TimespanSort";
            this.coherencyInterval.Text = "Coherency Interval";
            this.coherencyInterval.TextAlign = HorizontalAlignment.Right;
            this.coherencyInterval.Width = 77;
            // 
            // isProxy
            // 
            this.isProxy.Tag = "BoolSort";
            this.isProxy.Text = "GeoServer Proxy";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.refreshObjectViewToolStripMenuItem,
                this.deleteToolStripMenuItem,
                this.copyNameToolStripMenuItem,
                this.exportToFileToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(180, 92);
            // 
            // refreshObjectViewToolStripMenuItem
            // 
            this.refreshObjectViewToolStripMenuItem.Image = Properties.Resources.RefreshObj2;
            this.refreshObjectViewToolStripMenuItem.Name = "refreshObjectViewToolStripMenuItem";
            this.refreshObjectViewToolStripMenuItem.Size = new Size(179, 22);
            this.refreshObjectViewToolStripMenuItem.Text = "&Refresh Object View";
            this.refreshObjectViewToolStripMenuItem.Click += new EventHandler(this.refreshObjectViewToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = Properties.Resources.Delete;
            this.deleteToolStripMenuItem.ImageTransparentColor = Color.Magenta;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new Size(179, 22);
            this.deleteToolStripMenuItem.Text = "&Delete";
            this.deleteToolStripMenuItem.Click += new EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // copyNameToolStripMenuItem
            // 
            this.copyNameToolStripMenuItem.Image = Properties.Resources.Copy;
            this.copyNameToolStripMenuItem.Name = "copyNameToolStripMenuItem";
            this.copyNameToolStripMenuItem.Size = new Size(179, 22);
            this.copyNameToolStripMenuItem.Text = "&Copy Name";
            this.copyNameToolStripMenuItem.Click += new EventHandler(this.copyNameToolStripMenuItem_Click);
            // 
            // exportToFileToolStripMenuItem
            // 
            this.exportToFileToolStripMenuItem.BackgroundImageLayout = ImageLayout.Zoom;
            this.exportToFileToolStripMenuItem.Image = Properties.Resources.Save;
            this.exportToFileToolStripMenuItem.Name = "exportToFileToolStripMenuItem";
            this.exportToFileToolStripMenuItem.Size = new Size(179, 22);
            this.exportToFileToolStripMenuItem.Text = "&Export List to File...";
            this.exportToFileToolStripMenuItem.Click += new EventHandler(this.exportToFileToolStripMenuItem_Click);
            // 
            // objectImageList
            // 
            this.objectImageList.ImageStream = (ImageListStreamer)resources.GetObject("objectImageList.ImageStream");
            this.objectImageList.TransparentColor = Color.Magenta;
            this.objectImageList.Images.SetKeyName(0, "servers.ico");
            this.objectImageList.Images.SetKeyName(1, "folder_closed.ico");
            this.objectImageList.Images.SetKeyName(2, "folder_open.ico");
            this.objectImageList.Images.SetKeyName(3, "class.bmp");
            this.objectImageList.Images.SetKeyName(4, "delete.ico");
            this.objectImageList.Images.SetKeyName(5, "user.ico");
            // 
            // toolStripObjectList
            // 
            this.toolStripObjectList.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripObjectList.Items.AddRange(new ToolStripItem[] {
                this.toolRefreshObjList,
                this.toolDeleteObject,
                this.toolFind,
                this.toolExport});
            this.toolStripObjectList.Location = new Point(0, 0);
            this.toolStripObjectList.Name = "toolStripObjectList";
            this.toolStripObjectList.Padding = new Padding(0, 0, 2, 0);
            this.toolStripObjectList.Size = new Size(1234, 25);
            this.toolStripObjectList.TabIndex = 4;
            this.toolStripObjectList.Text = "toolStripObjectList";
            // 
            // toolRefreshObjList
            // 
            this.toolRefreshObjList.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolRefreshObjList.Image = Properties.Resources.Refresh;
            this.toolRefreshObjList.ImageTransparentColor = Color.Magenta;
            this.toolRefreshObjList.Name = "toolRefreshObjList";
            this.toolRefreshObjList.Size = new Size(23, 22);
            this.toolRefreshObjList.Text = "Refresh object list";
            this.toolRefreshObjList.Click += new EventHandler(this.toolRefreshObjList_Click);
            // 
            // toolDeleteObject
            // 
            this.toolDeleteObject.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolDeleteObject.Image = Properties.Resources.Delete;
            this.toolDeleteObject.ImageTransparentColor = Color.Magenta;
            this.toolDeleteObject.Name = "toolDeleteObject";
            this.toolDeleteObject.Size = new Size(23, 22);
            this.toolDeleteObject.Text = "Delete object";
            this.toolDeleteObject.Click += new EventHandler(this.toolDeleteObject_Click);
            // 
            // toolFind
            // 
            this.toolFind.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolFind.Image = Properties.Resources.Find;
            this.toolFind.ImageTransparentColor = Color.Magenta;
            this.toolFind.Name = "toolFind";
            this.toolFind.Size = new Size(23, 22);
            this.toolFind.Text = "Find";
            this.toolFind.Click += new EventHandler(this.toolFind_Click);
            // 
            // toolExport
            // 
            this.toolExport.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolExport.Image = Properties.Resources.Save;
            this.toolExport.ImageTransparentColor = Color.Magenta;
            this.toolExport.Name = "toolExport";
            this.toolExport.Size = new Size(23, 22);
            this.toolExport.Text = "Export List to File...";
            this.toolExport.Click += new EventHandler(this.exportToFileToolStripMenuItem_Click);
            // 
            // createTime
            // 
            this.createTime.Tag = "DatetimeSort";
            this.createTime.Text = "Create Time";
            // 
            // updateTime
            // 
            this.updateTime.Tag = "DatetimeSort";
            this.updateTime.Text = "Update Time";
            // 
            // ObjectList
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.lvObjects);
            this.Controls.Add(this.toolStripObjectList);
            this.Margin = new Padding(4, 5, 4, 5);
            this.Name = "ObjectList";
            this.Size = new Size(1234, 517);
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStripObjectList.ResumeLayout(false);
            this.toolStripObjectList.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
