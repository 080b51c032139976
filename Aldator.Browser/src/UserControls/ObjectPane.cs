/*
 * Shows one stored object's metadata, contents and parent keys, and decodes its bytes into a tree
 * view. OnSelectedAsync fills the text fields, fetches the bytes and metadata through an
 * MgtAccessor built from GridConnection, then hands the bytes to DeserializeObject(byte[]) and to
 * the hex byte viewer. For session keys, decoding tries the older session layout, then the
 * flag-byte layout, then the general deserializer, rewinding the stream before each retry. Each
 * layout has a matching size reader that re-reads the header from position 0 to get per-item byte
 * sizes. Any decoding failure becomes text in txtError, with a Java-stream description when the
 * bytes match that header.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using System.IO;
using System.Web.SessionState;
using Aldator.Client;
using DevExpress.XtraLayout;
using DevExpress.LookAndFeel;
using System.Threading.Tasks;

namespace Aldator.Browser.UserControls
{
    public partial class ObjectPane : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Holds the item currently on display; the async paths compare against it to tell whether
        /// their result is still wanted, and the decode helpers read its key and ID.
        /// </summary>
        private ObjectListItem _objItem = null;
        public GridConnection GridConnection { get; set; }

        #region Session state header flags

        /// <summary>
        /// Bits of the header's flag byte in the layout read by DeserializeNewSessionState and
        /// GetNewSessionItemSizes; values 1, 2, 4 and 8 let several flags be set at once.
        /// </summary>
        [Flags]
        internal enum SessionStateFlags : byte
        {
            IsUninitialized = 0x01,
            HasSessionItems = 0x02,
            HasStaticItems = 0x04,
            HasEmptyStaticItems = 0x08
        }

        #endregion
        
        public ObjectPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-runs the full load for the item already held, so an item must have been selected
        /// first; otherwise reading its ID fails on null.
        /// </summary>
        public async void RefreshView()
        {
            await OnSelectedAsync(_objItem);
        }

        /// <summary>
        /// The fields are filled before any await, so they update at once; the contents, byte view
        /// and parents are set only after both reads finish.
        /// </summary>
        public async Task OnSelectedAsync(ObjectListItem objectListItem)
        {
            _objItem = objectListItem;

            this.txtId.Text                      = _objItem.ID;
            this.txtKey.Text                     = MgtAccessor.KeyBytesToHexString(_objItem.ObjectKey);
            this.txtSize.Text                    = _objItem.Size.ToString();
            this.txtTimeout.Text                 = _objItem.Timeout.ToString();
            this.txtTimeoutType.Text             = _objItem.TimeoutType.ToString();
            this.txtReplAllowed.Text             = _objItem.ReplAllowed.ToString();
            this.txtPreemptPriority.Text         = _objItem.PreemptionPriority.ToString();
            this.txtBackingStoreMode.Text        = _objItem.BackingStoreMode.ToString();
            this.txtBackingStoreInterval.Text    = _objItem.BackingStoreInterval.ToString();
            this.txtGeosPullPolicy.Text          = _objItem.GeoServerPullPolicy.ToString();
            this.txtGeosCoherencyPolicy.Text     = _objItem.GeoServerCoherencyPolicy.ToString();
            this.txtGeosCoherencyInterval.Text   = _objItem.GeoServerCoherencyInterval.ToString();
            this.txtIsProxy.Text                 = _objItem.IsProxy.ToString();
            this.txtCreateTime.Text              = _objItem.CreateTime.ToString("G");
            this.txtUpdateTime.Text              = _objItem.UpdateTime.ToString("G");
            this.txtReadCount.Text               = _objItem.ReadCount.ToString();
            this.txtUpdateCount.Text             = _objItem.UpdateCount.ToString();

            // Content page
            MgtAccessor ma = new MgtAccessor(this.GridConnection);
            try
            {
                // Both reads finish before any result is shown, so the two awaits happen one after
                // the other.
                byte[] data = await ma.ReadObjectAsync(objectListItem.ObjectKey);
                ObjectMetadata md = await ma.ReadObjectMetadataAsync(objectListItem.ObjectKey);
                // Another selection may have replaced _objItem during the awaits; returning here
                // keeps an older, slower load from overwriting the newer item's view.
                if (_objItem != objectListItem)
                    return;

                // If the object has been removed since the list was last refreshed, alert user
                if ((data == null) || (md == null))
                {
                    // Object has been removed. Alert user
                    this.txtError.Text = "This object was removed/expired from the AldaTor service. Refresh the object list for latest cache objects.";
                    // A null from either read is treated as a removed or expired object, so the
                    // tree and byte viewer are cleared rather than left showing the previous item.
                    this.objectTreeView.Visible = false;
                    this.txtError.Visible = true;
                    _byteViewerCtl.ByteProvider = null;
                    return;
                }

                // DeserializeObject catches its own failures and reports them in txtError, so the
                // byte view and parent list below are still filled when decoding fails.
                DeserializeObject(data);

                var provider = new Be.Windows.Forms.DynamicByteProvider(data);
                _byteViewerCtl.ByteProvider = provider;

                this.lbParents.Items.Clear();
                // Each parent dependency is listed by the friendly form of its key as produced by
                // the accessor.
                foreach (DependencySpec spec in md.Parents)
                {
                    string key = ma.GetFriendlyKey(spec.ObjectKey);
                    this.lbParents.Items.Add(key);
                }

            }
            catch (Exception ex)
            {
                // Same staleness check as above: errors from a load that was superseded are
                // dropped silently.
                if (_objItem != objectListItem)
                    return;
                if (ex is AldatorServiceUnavailableException)
                    this.txtError.Text = "Object contents cannot be viewed while the AldaTor StateServer service is offline.";
                else
                    this.txtError.Text = "Unable to retrieve object:\r\n" + ex.ToString();
                this.objectTreeView.Visible = false;
                this.txtError.Visible = true;
                _byteViewerCtl.ByteProvider = null;
                return;
            }
        }

        /// <summary>
        /// Deserializes the byte buffer to a .NET object
        /// </summary>
        /// <param name="data"></param>
        private void DeserializeObject(byte[] data)
        {
            try
            {
                MemoryStream ms = new MemoryStream(data);

                // Stays null unless a session layout is decoded and its size reader succeeds; the
                // tree view then shows no per-item sizes.
                Dictionary<string, long> sessionItemSizeByNameDict = null;

                // If it is a session item deserialize using .NET FW SessionState format
                object obj;
                if (_objItem.ObjectKey.IsSessionKey)
                {
                    try
                    {
                        obj = DeserializeSessionState(ms);
                        // The size reader resets the stream to 0 itself, so it can run after
                        // deserialization has moved the position.
                        sessionItemSizeByNameDict = GetSessionItemSizes(ms);
                    }
                    catch (ApplicationException)
                    {
                        // Both session readers convert every failure into ApplicationException, so
                        // this catch sees any failure of the older layout and rewinds for the next
                        // attempt.
                        ms.Seek(0, SeekOrigin.Begin);
                        try
                        {
                            obj = DeserializeNewSessionState(ms);
                            sessionItemSizeByNameDict = GetNewSessionItemSizes(ms);
                        }
                        catch (ApplicationException)
                        {
                            ms.Seek(0, SeekOrigin.Begin);
                            // Last fallback for a session key: the bytes are handed to the
                            // per-application or binary deserializer as if they were an ordinary
                            // object.
                            obj = DeserializeObject(ms);
                        }
                    }
                }
                else
                    obj = DeserializeObject(ms);

                this.objectTreeView.SetSelectedObject(obj, _objItem.ID, sessionItemSizeByNameDict);
                this.objectTreeView.Visible = true;
                this.objectTreeView.BringToFront();
                this.txtError.Visible = false;
            }
            catch (Exception ex)
            {
                // Clearing the tree keeps the previous item's contents from staying visible behind
                // the error text.
                this.objectTreeView.SetSelectedObject(null, string.Empty, null);
                this.txtError.Visible = true;
                this.txtError.BringToFront();
                this.objectTreeView.Visible = false;

                string appMsg = null;

                // A description from GetJavaInfo replaces the exception text; the assembly hint
                // below is still appended when the message matches.
                if (data != null)
                {
                    // See if this is a Java object and display the class name.
                    appMsg = GetJavaInfo(data);
                }

                if (appMsg != null)
                    this.txtError.Text = appMsg;
                else
                    this.txtError.Text = "Unable to deserialize object:\r\n" + ex.ToString();
                // Adds a hint to load assemblies when the failure message reports a missing
                // assembly.
                if (ex.Message != null && ex.Message.Contains("Unable to find assembly"))
                    this.txtError.Text += "\r\n\r\nUse the Object Browser's 'Loaded Assemblies' pane to load any missing assemblies containing type " +
                        "definitions for objects you'd like to view.";
            }
        }

        // Observations: there is an int header (# of bytes?) at the beginning
        // followed by a byte of value 0 or 1 to signal if there are items, followed 
        // by a byte that is 0 or 1 to signal if there are static items on the class
        private SessionStateItemCollection DeserializeSessionState(MemoryStream stream)
        {
            // Layout read: an Int32 that is skipped, an items boolean, a statics boolean, the item
            // collection if present, the statics if present, and a required trailing byte.
            SessionStateItemCollection ssic;
            try
            {
                BinaryReader r = new BinaryReader(stream);

                r.ReadInt32();
                bool bHaveItems = r.ReadBoolean();
                bool bHaveStatics = r.ReadBoolean();

                if (bHaveItems)
                    ssic = SessionStateItemCollection.Deserialize(r);
                else
                    ssic = new SessionStateItemCollection();

                // Statics are deserialized only to move the reader past them; the result is not
                // kept.
                if (bHaveStatics)
                    HttpStaticObjectsCollection.Deserialize(r);

                // A final byte other than the expected marker means the layout did not match, even
                // if the collections decoded.
                if ((r.ReadByte() != (byte)0xED))
                   throw new ApplicationException("Invalid session state (unexpected stream contents).");
            }
            catch
            {
                // Every failure, including the marker mismatch above, is rethrown as the same
                // ApplicationException, which the caller's retry catches.
                throw new ApplicationException("Invalid ASP.NET 2.0+ session state.");
            }

            return ssic;
        }


        // Observations: there is an int header (# of bytes?) at the beginning
        // followed by a byte of value 0 or 1 to signal if there are items, followed 
        // by a byte that is 0 or 1 to signal if there are static items on the class
        private Dictionary<string, long> GetSessionItemSizes(MemoryStream stream)
        {
            // Re-reads the header from the start, because the stream is already past it after
            // deserialization.
            stream.Position = 0;

            try
            {
                BinaryReader r = new BinaryReader(stream);

                r.ReadInt32();
                bool bHaveItems = r.ReadBoolean();
                bool bHaveStatics = r.ReadBoolean();

                // Zero or a negative count yields null, so empty sessions get no size map.
                int iItemCount = r.ReadInt32();
                if (iItemCount <= 0)
                    return null;

                string[] itemNames = new string[iItemCount];
                int[] ayItemDataSize = new int[iItemCount];

                // SQL 2005, emits the null item position here ...
                int iNullItemIndex = r.ReadInt32();
                // At most one slot has no stored name: with a count of 3 and a null index of 1,
                // two strings are read into slots 0 and 2, and slot 1 stays null.
                for (int i = 0; i < iItemCount; i++)
                {
                    if (i == iNullItemIndex)
                        itemNames[i] = null; // for null item name
                    else
                        itemNames[i] = r.ReadString();
                }

                // Get size of each item
                int iPreviousOffset = r.ReadInt32();
                // The stored ints are ending offsets, so sizes are differences: offsets 10, 25 and
                // 40 give sizes 10, 15 and 15.
                ayItemDataSize[0] = iPreviousOffset;
                int iNewItemOffset = 0;
                for (int i = 1; i < iItemCount; i++)
                {
                    iNewItemOffset = r.ReadInt32();
                    ayItemDataSize[i] = iNewItemOffset - iPreviousOffset;
                    iPreviousOffset = iNewItemOffset;
                }

                // Map item sizes to hash keyed by session item names
                Dictionary<string, long> itemNameSizeHash = new Dictionary<string, long>(iItemCount);
                for (int i = 0; i < iItemCount; i++)
                    itemNameSizeHash[itemNames[i]] = ayItemDataSize[i];

                return itemNameSizeHash;
            }
            catch
            {
                // Any read error, or a null name used as a dictionary key, lands here and gives
                // null, so sizes are simply not shown.
                return null;
            }
        }

        private SessionStateItemCollection DeserializeNewSessionState(MemoryStream stream)
        {
            try
            {
                BinaryReader r = new BinaryReader(stream);

                // The flag-byte layout starts with a fixed first byte; any other value fails at
                // once, so the caller moves on to its next attempt.
                var version = r.ReadByte();

                if (version != 0xFA)
                    throw new ApplicationException("Invalid ASP.NET 2.0+ session state.");

                SessionStateFlags flags = (SessionStateFlags)r.ReadByte();
                int timeout = r.ReadInt32();

                SessionStateItemCollection itemCollection;

                // An uninitialized session carries no items or statics after the header, so an
                // empty collection stands in for it.
                if (!flags.HasFlag(SessionStateFlags.IsUninitialized))
                {
                    bool hasItems = flags.HasFlag(SessionStateFlags.HasSessionItems);
                    bool hasStatics = flags.HasFlag(SessionStateFlags.HasStaticItems);

                    if (hasItems)
                        itemCollection = SessionStateItemCollection.Deserialize(r);
                    else
                        itemCollection = new SessionStateItemCollection();

                    if (hasStatics)
                        HttpStaticObjectsCollection.Deserialize(r);
                }
                else
                {
                    itemCollection = new SessionStateItemCollection();
                }

                return itemCollection;
            }
            catch
            {
                throw new ApplicationException("Invalid ASP.NET 2.0+ session state.");
            }
        }


        private Dictionary<string, long> GetNewSessionItemSizes(MemoryStream stream)
        {
            // Mirrors GetSessionItemSizes but skips the version byte, flag byte and Int32 first; a
            // wrong version or the uninitialized flag returns null before any item data is read.
            stream.Position = 0;
            try
            {
                BinaryReader r = new BinaryReader(stream);

                var version = r.ReadByte();

                if (version != 0xFA)
                {
                    return null;
                }

                SessionStateFlags flags = (SessionStateFlags)r.ReadByte();
                r.ReadInt32();

                if (flags.HasFlag(SessionStateFlags.IsUninitialized))
                    return null;

                int iItemCount = r.ReadInt32();
                if (iItemCount <= 0)
                    return null;

                string[] itemNames = new string[iItemCount];
                int[] ayItemDataSize = new int[iItemCount];

                int iNullItemIndex = r.ReadInt32();
                for (int i = 0; i < iItemCount; i++)
                {
                    if (i == iNullItemIndex)
                        itemNames[i] = null; // for null item name
                    else
                        itemNames[i] = r.ReadString();
                }

                // Get size of each item
                int iPreviousOffset = r.ReadInt32();
                ayItemDataSize[0] = iPreviousOffset;
                int iNewItemOffset = 0;
                for (int i = 1; i < iItemCount; i++)
                {
                    iNewItemOffset = r.ReadInt32();
                    ayItemDataSize[i] = iNewItemOffset - iPreviousOffset;
                    iPreviousOffset = iNewItemOffset;
                }

                // Map item sizes to hash keyed by session item names
                Dictionary<string, long> itemNameSizeHash = new Dictionary<string, long>(iItemCount);
                for (int i = 0; i < iItemCount; i++)
                    itemNameSizeHash[itemNames[i]] = ayItemDataSize[i];

                return itemNameSizeHash;
            }
            catch
            {
                return null;
            }
        }

        private object DeserializeObject(MemoryStream stream)
        {
  
            // Determine the correct object deserializer for this object's AppID, if any
            DeserializerProviderBase des = null;
            // Lookup is by the key's AppId; TryGetValue leaves des null when no entry exists,
            // which leads to the global deserializer.
            frmMain.ApplicationDeserializers.TryGetValue(_objItem.ObjectKey.AppId, out des);
            if (des == null)
                des = frmMain.GlobalDeserializer;
            // Deserialize either with an application-specific or .NET binary deserializer
            object obj;
            // When neither a per-application nor a global provider is set, BinaryFormatter is used
            // directly and its exceptions pass up unwrapped.
            if (des != null)
            {
                try
                {
                    obj = des.Deserialize(stream);
                }
                catch (Exception e)
                {
                    // Wrapping as ApplicationException lets the session fallback chain's catch
                    // also handle provider failures.
                    throw new ApplicationException("The deserializer threw an exception:\r\n" + e.ToString());
                }
            }
            else
                return new BinaryFormatter().Deserialize(stream);

            return obj;
        }

		// If the Java VM can't locate the class in the classpath, it will bail. The offending classname will be at the end of the stream.
		private string GetJavaInfo( byte[] bytes )
		{
			try
			{

				// Only data of more than two bytes whose first two bytes match this header is
				// described as Java; anything else returns null.
				if ( bytes.Length > 2 &&
					bytes[0] == 0xAC &&
					bytes[1] == 0xED )
				{
					// The first byte equal to 0x72, 0x74 or 0x75 decides the result; 0x72 and 0x74
					// are followed by a two-byte big-endian length and that many ASCII bytes.
					for ( int i = 0; i < bytes.Length; i ++ )
					{
						if ( bytes[i] == 0x72 || 
							 bytes[i] == 0x74 )
						{
							// High byte times 256 plus low byte: bytes 0x01 and 0x0A give a length
							// of 266.
							int strLen = bytes[i+1]*256 + bytes[i+2];
							byte[] strBuf = new byte[strLen];
							Array.Copy(bytes, i + 3, strBuf, 0, strLen );
							String str = new System.Text.ASCIIEncoding().GetString(strBuf);
							return (( bytes[i] == 0x72 )? "Java object. Classname = " : "Java string. Value = " ) + str;
						}
						else if ( bytes[i] == 0x75 )
						{
							//array
							return "Java array.";
						}
					}
					// Reached when the header matches but none of the three marker bytes appears.
					return "Unknown java object";
				}
			}
			catch(Exception)
			{
			}
			// A length or index running past the end of the array throws, and the empty catch
			// leaves this null, so the caller shows the exception text instead.
			return null;
		}

        protected override void Dispose(bool disposing)
        {
            // Disposes designer-created components only on an explicit dispose, then lets the base
            // control release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
