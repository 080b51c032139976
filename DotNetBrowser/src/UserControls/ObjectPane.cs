/*
 * Fetches one stored object by key on a background worker and shows it in this pane, either as a
 * deserialized object or as an error text, plus a hex view of the bytes once they are read.
 * OnSelected starts the worker, and RefreshView reuses the last key. DoWork reads the metadata and
 * the bytes. The completion handler runs on the UI thread, drops results from superseded workers,
 * and for session keys tries two session-state layouts before a plain deserialization. The fields
 * _key, _bytes, _friendlyKeyName and _deserializedObj are reset for each selection and shared with
 * the save button, which writes _bytes to a file.
 */
using Sydavan.Client;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DotNetBrowser.Properties;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text;
using System.IO;
using System.Web.SessionState;
using System.Web;
using System.Runtime.Serialization.Formatters.Binary;
namespace DotNetBrowser.UserControls
{
    public partial class ObjectPane : UserControl
    {
        /// <summary>
        /// Hex view of the raw bytes, created here rather than in the designer code; the
        /// constructor adds it to the binary tab and sets its display options.
        /// </summary>
        Be.Windows.Forms.HexBox _byteViewerCtl = new Be.Windows.Forms.HexBox();
        StateServerKey _key; // key from which this control gets its contents.
        /// <summary>
        /// Suggested file name when saving: the key's display string, or the key bytes in hex when
        /// that string is empty.
        /// </summary>
        string _friendlyKeyName;
        byte[] _bytes; // the bytes, in case the deserialization fails and we want to display them in hex.
        object _deserializedObj; // set once the bytes are deserialized
        /// <summary>
        /// Worker for the latest selection; the completion handler compares its sender with this
        /// field so that a result from an earlier selection is dropped.
        /// </summary>
        BackgroundWorker _retrieveObjectWorker;
        /// <summary>
        /// When set, the completion handler closes and disposes this form before showing results.
        /// </summary>
        frmStatus _statusForm;

        /// <summary>Raised when an object is loaded into this pane</summary>
        public event EventHandler<EventArgs> ObjectLoaded;

        public ObjectPane()
        {
            InitializeComponent();

            tabBinary.Controls.Add(_byteViewerCtl);
            _byteViewerCtl.Dock = DockStyle.Fill;
            _byteViewerCtl.ReadOnly = true;
            _byteViewerCtl.ColumnInfoVisible = true;
            _byteViewerCtl.LineInfoVisible = true;
            _byteViewerCtl.UseFixedBytesPerLine = true;
            _byteViewerCtl.StringViewVisible = true;
            _byteViewerCtl.VScrollBarVisible = true;
            _byteViewerCtl.BringToFront(); // the hex view is docked alongside the tool strip,
                // so we must make sure it gets kept above it in the z-order.
            _byteViewerCtl.Font = new Font("Consolas", 10f);
            _byteViewerCtl.SelectionBackColor = SystemColors.Highlight;
        }
        /// <summary>Force refresh of the current pane for current key</summary>
        public void RefreshView()
        {
            // Runs the whole load again for the key last passed to OnSelected, including the
            // connection check.
            OnSelected(_key);
        }
        /// <summary>Loads the pane with the object stored at this key.</summary>
        public void OnSelected(StateServerKey key)
        {
            // State from the previous object is cleared first, so saving and the error paths never
            // see bytes or a name belonging to another key.
            _key = key;
            _deserializedObj = null;
            _bytes = null;
            _friendlyKeyName = null;

            // When the service cannot be reached, the error text is shown at once and no worker
            // starts. Clearing _retrieveObjectWorker also makes a worker still running from an
            // earlier selection be ignored when it completes.
            if (!ServerStatus.CanConnect(true))
            {
                txtError.Text = "Object contents cannot be viewed while the AldaTor StateServer service is offline.";
                objectViewer.Visible = false;
                txtError.Visible = true;
                _retrieveObjectWorker = null;
                return;
            }

            // A new worker is made for each selection. The older one is not cancelled; its result
            // is only ignored, because its sender no longer matches this field.
            _retrieveObjectWorker = new BackgroundWorker();
            _retrieveObjectWorker.DoWork += new DoWorkEventHandler(retrieveObjectWorker_DoWork);
            _retrieveObjectWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(retrieveObjectWorker_RunWorkerCompleted);
            _retrieveObjectWorker.RunWorkerAsync(key);
        }

        void retrieveObjectWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and touches no controls. It only reads from the store and
            // packs the metadata, the object bytes and the display key into one result. Any
            // exception here reaches the completion handler as e.Error.
            var key = (StateServerKey)e.Argument;
            var retVal = new AsyncRetrievalResult();
            retVal.KeyString = key.ToDisplayString();
            var dataAccessor = DataAccessor.CreateDataAccessor(key.ToManagementKey(), false);
            // Metadata and contents come from two separate calls, so the key can vanish between
            // them; the completion handler checks both statuses.
            retVal.ReadMetadataResult = dataAccessor.ReadMetadata(ReadOptions.ObjectMayBeLocked | ReadOptions.ReturnBinaryValues);
            retVal.ReadResult = dataAccessor.Read(ReadOptions.ObjectMayBeLocked | ReadOptions.ReturnBinaryValues);
            e.Result = retVal;
        }

        void retrieveObjectWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Results from any worker other than the latest are dropped, so quickly selecting
            // several keys shows only the last one.
            if (sender != _retrieveObjectWorker)
                return;
            if (_statusForm != null)
            {
                _statusForm.Close();
                _statusForm.Dispose();
                _statusForm = null;
            }

            // A failed retrieval leaves _bytes null and does not touch the hex view. The save
            // button and the contents selector are disabled.
            if (e.Error != null)
            {
                // Service-unavailable failures get the offline text. Other errors show the full
                // exception only when Program.ShowFullErrors is set.
                if (e.Error is LocalServiceUnavailableException)
                    txtError.Text = "Object contents cannot be viewed while the AldaTor StateServer service is offline.";
                else
                    if (Program.ShowFullErrors)
                        txtError.Text = "Unable to retrieve object:\r\n" + e.Error.ToString();
                    else
                        txtError.Text = "An unexpected error was encountered when retrieving the object. Please contact AldaTor Software support for assistance.";

                objectViewer.Visible = false;
                txtError.Visible = true;
                toolSave.Enabled = false;
                cboContentsView.Enabled = false;
                return;
            }

            AsyncRetrievalResult result = (AsyncRetrievalResult)e.Result;
            // The info viewer gets the metadata before the existence check, so it is filled in
            // even when the object has gone.
            sydavanInfoViewer1.OnSelected(_key, result.ReadMetadataResult, result.KeyString);
            // Either read reporting a missing key counts as a deleted object.
            if (result.ReadResult.Status == StateServerResult.NoSuchKey || result.ReadMetadataResult.Status == StateServerResult.NoSuchKey)
            {
                txtError.Text = "The object no longer exists in the AldaTor StateServer store. Refresh the object list to view the latest objects.";
                objectViewer.Visible = false;
                txtError.Visible = true;
                toolSave.Enabled = false;
                cboContentsView.Enabled = false;
                return;
            }
            _friendlyKeyName = result.KeyString;
            // Example: an empty display string gives a name made of the key bytes in hex, which
            // also becomes the suggested save file name.
            if (string.IsNullOrEmpty(_friendlyKeyName))
                _friendlyKeyName = SortableSydavanKey.BytesToHexString(_key.ToByteArray());
            _bytes = result.ReadResult.Bytes;

            // Try to format these bytes with a binary formatter:
            Be.Windows.Forms.DynamicByteProvider byteProvider;
            try
            {
                MemoryStream ms = new MemoryStream(_bytes);
                Dictionary<string, long> objSizes = null;
                // Session keys try three formats in turn: the older session layout, then the
                // layout that starts with a version byte, then a plain object. Each session reader
                // turns every failure into ApplicationException, and that exception is what moves
                // control to the next attempt.
                if (_key.IsSessionKey)
                {
                    sydavanInfoViewer1.valObjType.Text = "ASP.NET Session/Output Cache Item";
                    // For sessions, the byte contents start with some indicator bytes, so skip past them.
                    try
                    {
                        // See if this is old-style (ASP.NET v4.5 or earlier) session state:
                        _deserializedObj = DeserializeSessionState(ms);
                        // Called only after a successful parse. It rewinds the stream itself and
                        // returns null rather than throwing, so a missing size table never blocks
                        // display.
                        objSizes = GetSessionItemSizes(ms);
                    }
                    catch (ApplicationException)
                    {
                        // Maybe it's ASP.NET v4.5.1+ and the format changed.
                        // Use the public ASP.NET API to deserialize:
                        try
                        {
                            // The failed attempt left the stream at an unknown position, so each
                            // fallback rewinds to the start.
                            ms.Seek(0L, SeekOrigin.Begin);
                            _deserializedObj = DeserializeNewSessionState(ms);
                            objSizes = GetNewSessionItemSizes(ms);
                        }
                        catch (ApplicationException)
                        {
                            // See if this is a fragment cache entry, in which case just deserialize the object.
                            ms.Seek(0L, SeekOrigin.Begin);
                            // An exception from this last attempt is not caught here and goes to
                            // the outer catch.
                            _deserializedObj = DeserializeObject(ms);
                        }
                    }
                }
                else
                {
                    _deserializedObj = DeserializeObject(ms);
                    sydavanInfoViewer1.valObjType.Text = ".NET";
                }

                // objSizes stays null for non-session objects and whenever no sizes could be read.
                objectViewer.SetSelectedObject(_deserializedObj, _friendlyKeyName, objSizes);
                objectViewer.Visible = true;
                objectViewer.BringToFront();
                txtError.Visible = false;
            }
            catch (Exception ex)
            {
                // On failure the viewer is cleared and hidden, and the error text is raised above
                // it.
                objectViewer.SetSelectedObject(null, string.Empty, null);
                txtError.Visible = true;
                txtError.BringToFront();
                objectViewer.Visible = false;

                string javaInfo = null;
                // Bytes that look like Java data replace the deserialization error with a short
                // description and set the type to Java.
                if (_bytes != null)
                    javaInfo = GetJavaInfo(_bytes);

                if (javaInfo != null)
                {
                    txtError.Text = javaInfo;
                    sydavanInfoViewer1.valObjType.Text = "Java";
                }
                else
                {
                    if (Program.ShowFullErrors)
                        txtError.Text = "Unable to deserialize object:\r\n" + ex.ToString();
                    else
                        txtError.Text = "Unable to deserialize object: " + ex.Message;
                    sydavanInfoViewer1.valObjType.Text = "Unknown";
                }

                // A missing-assembly message gets a hint about the Loaded Assemblies pane
                // appended. The type is then shown as .NET even if a Java match set it before.
                if (ex.Message != null && ex.Message.Contains("Unable to find assembly"))
                {
                    txtError.Text += @"

Use the Object Browser's 'Loaded Assemblies' pane to load any missing assemblies containing type definitions for objects you'd like to view.";

                    sydavanInfoViewer1.valObjType.Text = ".NET";
                }
            }
            // Reached whether deserialization succeeded or failed, so the hex view and the save
            // button work even for objects that cannot be shown.
            byteProvider = new Be.Windows.Forms.DynamicByteProvider(_bytes);
            _byteViewerCtl.ByteProvider = byteProvider;
            toolSave.Enabled = true;
            cboContentsView.Enabled = true;

            OnObjectLoaded(new EventArgs());
        }

        /// <summary>Called when this control is loaded.</summary>
        private void ObjectPane_Load(object sender, EventArgs e)
        {
            sydavanInfoViewer1.BorderStyle = BorderStyle.None;
            sydavanInfoViewer1.BackColor = Color.Transparent;
        }

        /// <summary>Takes a memory stream and wraps a binary reader around it.
        /// Gets the session-state items from the memory stream and returns them in a SessionStateItemCollection.</summary>
        private SessionStateItemCollection DeserializeSessionState(System.IO.MemoryStream stream)
        {
            // Reads, in order, an Int32, a Boolean for items, a Boolean for static objects, the
            // item collection if flagged, and the static objects if flagged. The static objects
            // are read only to advance the stream and are discarded. Last comes one trailer byte
            // that must equal 237. Every error, including a wrong trailer, becomes the same
            // ApplicationException, so the caller cannot tell which step failed.
            SessionStateItemCollection items;

            try
            {
                BinaryReader reader = new BinaryReader(stream);

                // Skip the first 4 bytes since they contain a timestamp.
                reader.ReadInt32();
                bool hasItems = reader.ReadBoolean();
                bool hasStaticObjects = reader.ReadBoolean();

                if (hasItems)
                {
                    items = SessionStateItemCollection.Deserialize(reader);
                }
                else
                {
                    items = new SessionStateItemCollection();
                }
                if (hasStaticObjects)
                {
                    HttpStaticObjectsCollection.Deserialize(reader);
                }

                if (reader.ReadByte() != 237)
                {
                    throw new ApplicationException("Invalid session state (unexpected stream contents).");
                }
            }
            catch
            {
                throw new ApplicationException("Invalid ASP.NET 2.0+ session state.");
            }
            return items;
        }

        /// <summary>Takes a memory stream and wraps a binary reader around it.
        /// Gets the session-state items from the memory stream and returns a dictionary of their sizes by name</summary>
        private Dictionary<string, long> GetSessionItemSizes(System.IO.MemoryStream stream)
        {
            // Starts over from the beginning, because the parse just done left the stream after
            // the items.
            stream.Position = 0L;

            try
            {
                BinaryReader reader = new BinaryReader(stream);

                // Skip the first 4 bytes since they contain a timestamp.
                reader.ReadInt32();
                reader.ReadBoolean();
                reader.ReadBoolean();
                // Reads the header fields again, then the start of the serialized item collection:
                // a count, an index whose name is skipped, the names, and one Int32 per item.
                int objCount = reader.ReadInt32();
                if (objCount <= 0)
                    return null;
                string[] names = new string[objCount];
                int[] sizes = new int[objCount];
                
                // Get the object names:
                int nullIndex = reader.ReadInt32();
                for (int i = 0; i < objCount; ++i)
                    if (i == nullIndex)
                        names[i] = null;
                    else
                        names[i] = reader.ReadString();

                // Get the cumulative sizes of each object:
                int previousByteIndex = reader.ReadInt32();
                sizes[0] = previousByteIndex;
                int nextByteIndex = 0;
                for (int i = 1; i < objCount; ++i)
                {
                    nextByteIndex = reader.ReadInt32();
                    sizes[i] = nextByteIndex - previousByteIndex;
                    previousByteIndex = nextByteIndex;
                }

                // If two names are equal, only the last size is kept, since the indexer
                // overwrites.
                Dictionary<string, long> retVal = new Dictionary<string, long>(objCount);
                for (int i = 0; i < objCount; ++i)
                {
                    retVal[names[i]] = sizes[i];
                }

                return retVal;
            }
            catch
            {
                // Any read error gives null, so a bad size table never stops the object from being
                // shown.
                return null;
            }

        }

        /// <summary>Takes a memory stream containing .NET 4.5.1 session state. Extracts session state items using the public ASP.NET API</summary>
        private SessionStateItemCollection DeserializeNewSessionState(System.IO.MemoryStream stream)
        {
            // Expects a first byte of 250, then a flags byte, then an Int32, then the same item
            // and static-object sections as the older layout, but chosen by flag bits. An
            // uninitialized state returns an empty collection, and no trailer byte is checked.
            try
            {
                // The first byte is a version number:
                BinaryReader reader = new BinaryReader(stream);
                byte versionByte = reader.ReadByte();
                if (versionByte != 250)
                    throw new ApplicationException("Invalid ASP.NET 2.0+ session state.");

                // Get the session flags:
                SessionStateFlags flags = (SessionStateFlags)reader.ReadByte();
                reader.ReadInt32(); // skip the timeout;
                if (!flags.HasFlag(SessionStateFlags.IsUninitialized))
                {
                    bool hasItems = flags.HasFlag(SessionStateFlags.HasSessionItems);
                    bool hasStaticObjects = flags.HasFlag(SessionStateFlags.HasStaticItems);

                    SessionStateItemCollection items;
                    if (hasItems)
                    {
                        items = SessionStateItemCollection.Deserialize(reader);
                    }
                    else
                    {
                        items = new SessionStateItemCollection();
                    }
                    if (hasStaticObjects)
                    {
                        HttpStaticObjectsCollection.Deserialize(reader);
                    }
                    return items;
                }
                else
                {
                    return new SessionStateItemCollection();
                }
            }
            catch
            {
                throw new ApplicationException("Invalid ASP.NET 2.0+ session state.");
            }
        }

        /// <summary>Takes a memory stream containing .NET 4.5.1 session state. 
        /// Gets the session-state items from the memory stream and returns a dictionary of their sizes by name</summary>
        private Dictionary<string, long> GetNewSessionItemSizes(System.IO.MemoryStream stream)
        {
            // Reads the same table as GetSessionItemSizes, but it follows the version byte, the
            // flags and the Int32. A wrong version or an uninitialized state gives null instead of
            // an exception.
            stream.Position = 0L;

            try
            {
                // The first byte is a version number:
                BinaryReader reader = new BinaryReader(stream);
                byte versionByte = reader.ReadByte();
                if (versionByte != 250)
                {
                    return null;
                }

                // Get the session flags:
                SessionStateFlags flags = (SessionStateFlags)reader.ReadByte();
                reader.ReadInt32(); // skip the timeout;
                if (flags.HasFlag(SessionStateFlags.IsUninitialized))
                    return null;

                // Get the number of objects:
                int objCount = reader.ReadInt32();
                if (objCount <= 0)
                    return null;
                string[] names = new string[objCount];
                int[] sizes = new int[objCount];

                // Get the object names:
                int nullIndex = reader.ReadInt32();
                for (int i = 0; i < objCount; ++i)
                    if (i == nullIndex)
                        names[i] = null;
                    else
                        names[i] = reader.ReadString();

                // Get the cumulative sizes of each object:
                int previousByteIndex = reader.ReadInt32();
                sizes[0] = previousByteIndex;
                int nextByteIndex = 0;
                for (int i = 1; i < objCount; ++i)
                {
                    nextByteIndex = reader.ReadInt32();
                    sizes[i] = nextByteIndex - previousByteIndex;
                    previousByteIndex = nextByteIndex;
                }

                Dictionary<string, long> retVal = new Dictionary<string, long>(objCount);
                for (int i = 0; i < objCount; ++i)
                {
                    retVal[names[i]] = sizes[i];
                }

                return retVal;
            }
            catch
            {
                return null;
            }

        }

        Object DeserializeObject(MemoryStream stream)
        {
            // Picks a deserializer in this order: the one registered for the key's application id,
            // then frmMain.GlobalDeserializer, then a plain BinaryFormatter. A custom
            // deserializer's exception is wrapped in ApplicationException with its full text,
            // while a BinaryFormatter exception passes through unchanged.
            var key = _key;
            DeserializerProviderBase deserializer = null;
            frmMain.ApplicationDeserializers.TryGetValue(key.AppId, out deserializer);
            // Try application-specific deserializer:
            if (deserializer == null)
                // Try type-based deserializer:
                deserializer = frmMain.GlobalDeserializer;
            if (deserializer != null)
            {
                try
                {
                    return deserializer.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException("The deserializer threw an exception:\r\n" + ex.ToString());
                }
            }

            // Use the default deserializer:
            BinaryFormatter f = new BinaryFormatter();
            return f.Deserialize(stream);
        }

        public void OnCopyToClipboard()
        {
            // Only the tab at index 1 copies anything, and only while the object viewer is
            // visible; on other tabs the call does nothing.
            switch (tabCtl.SelectedIndex)
            {
                case 1: // object viewer
                    if (objectViewer.Visible)
                        objectViewer.OnCopyToClipboard();
                    break;
            }
        }

        /// <summary>Looks for java data (serialized java object, string, etc.)</summary>
        string GetJavaInfo(byte[] bytes)
        {
            // Requires the two leading bytes checked here, then scans from the start for the first
            // byte equal to 116, 114 or 117. For 116 or 114, the next two bytes give a big-endian
            // length: 0 and 5 give 0 * 256 + 5 = 5, so the five bytes after them are decoded as
            // ASCII and returned with the string or class-name label. A 117 returns the array
            // text.
            try
            {
                if (bytes.Length > 2 && bytes[0] == 0xac && bytes[1] == 0xed)
                {
                    for (int i = 0; i < bytes.Length; ++i)
                    {
                        if (bytes[i] == 116 || bytes[i] == 114)
                        {
                            int byteCount = bytes[i + 1] * 256 + bytes[i + 2];
                            byte[] javaValBytes = new byte[byteCount];
                            Array.Copy(bytes, i + 3, javaValBytes, 0, byteCount);
                            string javaVal = new ASCIIEncoding().GetString(javaValBytes);
                            return (bytes[i] == 114 ? "Java object. Classname = " : "Java string. Value = ") + javaVal;
                        }
                        if (bytes[i] == 117)
                            return "Java array.";
                    }
                    return "Unknown java object";
                }
                return null;
            }
            catch
            {
                // A length or index running past the end of the array throws here and yields null,
                // so the caller shows the normal deserialization error instead.
                return null;
            }
        }

        private void toolSave_Click(object sender, EventArgs e)
        {
            try
            {
                // There is nothing to save until a load has set a byte provider.
                if (_byteViewerCtl.ByteProvider == null)
                    return;

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Title = "Save Serialized Object to File";
                sfd.DefaultExt = "bin";
                StringBuilder filename = new StringBuilder();
                if (!string.IsNullOrEmpty(_friendlyKeyName))
                    filename.Append(_friendlyKeyName);
                // The suggested name is cut to 100 characters, and every invalid file-name
                // character then becomes an underscore. Example: a 130-character key name is cut
                // to 100 before the replacement.
                if (filename.Length > 100)
                    filename.Remove(100, filename.Length - 100);

                foreach (char ch in Path.GetInvalidFileNameChars())
                    filename.Replace(ch, '_');

                sfd.FileName = filename.ToString();
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Writes _bytes as read from the store, not the contents of the hex view's
                    // provider.
                    File.WriteAllBytes(sfd.FileName, _bytes);
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog or the write are shown in a message box instead of
                // escaping the click handler.
                if (Program.ShowFullErrors)
                    MessageBox.Show("An unexpected error has occurred:\r\n" + ex.ToString(),
                            Properties.Resources.PRODUCT_NAME,
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    MessageBox.Show("Unable to save object to disk: " + ex.Message,
                            Properties.Resources.PRODUCT_NAME,
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        protected virtual void OnObjectLoaded(EventArgs e)
        {
            // The event is copied to a local first, so a handler removed between the check and the
            // call cannot lead to a null call.
            EventHandler<EventArgs> handler = ObjectLoaded;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Carries both reads and the display key from the worker thread to the completion handler
        /// in e.Result.
        /// </summary>
        private class AsyncRetrievalResult
        {
            public ReadMetadataResult ReadMetadataResult { get; set; }
            public ReadResult ReadResult { get; set; }
            public string KeyString { get; set; }
        }

        /// <summary>ASP.NET v4.5.1 session state flags</summary>
        [System.Flags]
        internal enum SessionStateFlags : byte
        {
            /// <summary>The content of the state is uninitialized.</summary>
            IsUninitialized = 1,      // 0x01

            /// <summary>This state object has collection of session items that we have to serialize.</summary>
            HasSessionItems = 2,      // 0x02

            /// <summary>This state object has collection static objects defined in ASPX application file.</summary>
            HasStaticItems = 4,       // 0x04

            /// <summary>The StaticObjects member has at least one item, but the contained static items are all dynamic</summary>
            HasEmptyStaticItems = 8,  // 0x08

        }
    }
}
