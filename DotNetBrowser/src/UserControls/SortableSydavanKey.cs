using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Sydavan.Client;
using System.Resources;
using DotNetBrowser.ListItems;
using DotNetBrowser.Properties;

namespace DotNetBrowser.UserControls
{
    /// <summary>
    /// Wraps a StateServerKey and provides a sorting value for forms that display a list view of keys.
    /// </summary>
    public class SortableSydavanKey
    {

        private StateServerKey _key;
        private Object _sortingValue = null;
        private Boolean _missing = false;
        private static Boolean _connectionError;

        /// <summary>
        /// Constructs a new instance of SortableStateServerKey.
        /// </summary>
        /// <param name="key">The state server key to wrap.</param>
        public SortableSydavanKey(StateServerKey key)
        {
            _key = key;
            _sortingValue = null;
        }

        /// <summary>
        /// The value of the column used to sort the values in an object list view.
        /// </summary>
        public Object SortingValue
        {
            set
            {
                _sortingValue = value;
            }
            get
            {
                return _sortingValue;
            }
        }

        /// <summary>
        /// The state server key that is wrapped by this object.
        /// </summary>
        public StateServerKey StateServerKey
        {
            get
            {
                return _key;
            }
        }

        /// <summary>
        /// Indicates if this key is actually present on the state server.
        /// </summary>
        /// <return>true if the key is present, otherwise false</return>
        public bool Missing
        {
            get
            {
                return _missing;
            }
            set
            {
                _missing = value;
            }
        }

        /// <summary>
        /// DotNetBrowser.UserControls.ObjectList calls this to retrieve metadata for an item in its virtual collection from the state server.
        /// </summary>
        internal void RetrieveMetadata(Object workItemArg)
        {
            String keyString = String.Empty;
            ReadMetadataResult metaResult = new ReadMetadataResult();
            Exception err = null;
            try
            {
                keyString = _key.ToDisplayString();

                if (String.IsNullOrEmpty(keyString))
                {
                    keyString = BytesToHexString(_key.ToByteArray());
                }
                DataAccessor da = DataAccessor.CreateDataAccessor(_key.ToManagementKey(), false);
                metaResult = da.ReadMetadata(ReadOptions.CurrentMetadata | ReadOptions.LimitInfo);
            }
            catch (Exception e)
            {
                err = e;
            }

            RetrieveMetadataWorkItemArgument arg = workItemArg as RetrieveMetadataWorkItemArgument;
            try
            {

	            if (arg.ListViewItem.ListView != null)
	            {
	                arg.ListViewItem.ListView.Invoke(new MethodInvoker(delegate()
	                {
	                    UpdateUI(arg, keyString, metaResult, err);
	                }));
	            }
            }
            catch (ObjectDisposedException)
            {
                // since this method is executed asynchronously, it is possible that the object list will disappear before this work item completes
                return;
            }

        }

        /// <summary>
        /// Updates the UI with metadata for a key.
        /// </summary>
        /// <remarks>This code must run in the UI thread.</remarks>
        public void UpdateUI(RetrieveMetadataWorkItemArgument arg, String keyString, ReadMetadataResult metaResult, Exception err)
        {
            ObjectItem lvItem = arg.ListViewItem;
            if (lvItem.ListView == null)
            {
                // the user has clicked another folder before this code executed.
                return;
            }

            if (err != null && err is LocalServiceUnavailableException && !_connectionError)
            {
                lvItem.ListView.Invoke(new MethodInvoker(delegate()
                {
                    MessageBox.Show(Resources.WARN_SERVICE_UNAVAILABLE, Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Application.Exit();
                    System.Threading.Thread.CurrentThread.Abort();
                }));
                _connectionError = true;
            }

            lvItem.Text = lvItem.Name = keyString;


            try
            {

                if (_key.IsSessionKey)
                {
                    lvItem.ImageIndex = 5;
                }
                else
                {
                    lvItem.ImageIndex = 3;
                }

            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }
            if (metaResult.Status == StateServerResult.KeyNotFound)
            {
                foreach (ListViewItem.ListViewSubItem subItem in lvItem.SubItems)
                {
                    subItem.Text = string.Empty;
                }
                lvItem.ImageIndex = 4;
                Missing = true;

                // sometimes the list view item we want to redraw can't be found by the control
                // because items are being removed from the collection
                if (lvItem.ListView != null && arg.ListViewIndex < lvItem.ListView.VirtualListSize)
                {
                    lvItem.ListView.RedrawItems(arg.ListViewIndex, arg.ListViewIndex, false);
                }
                    return;
            }


            ExtendedObjectMetadata metadata = metaResult.Metadata;
            lvItem.UpdateSubItems(metadata);


            // sometimes the list view item we want to redraw can't be found by the control
            // because items are being removed from the collection
            if (lvItem.ListView != null && arg.ListViewIndex < lvItem.ListView.VirtualListSize)
            {
                lvItem.ListView.RedrawItems(arg.ListViewIndex, arg.ListViewIndex, false);
            }

        }

        /// <summary>
        /// Removes the object from the store.
        /// </summary>
        /// <returns><c>true</c> if the deletion succeeds, otherwise <c>false</c>.</returns>
        /// <remarks>This method should <strong>only</strong> be called by modal dialog boxes.
        /// It is assumed that the dialog calling this method will exit, and normal application flow resume afterwards.</remarks>
        public Boolean RemoveFromStore(Boolean warn)
        {
            if (!ServerStatus.CanConnect(true))
            {
                MessageBox.Show(Resources.WARN_CANT_PERFORM_WHILE_OFFLINE, Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            Boolean removed = false;
            DialogResult dRes = DialogResult.Yes;
            if (warn)
            {
                dRes = MessageBox.Show(Resources.WARN_CONFIRM_DELETE, Resources.WARN_CONFIRM_DELETE_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            }

            if(dRes == DialogResult.Yes)
            {
                try
                {
                    DataAccessor.CreateDataAccessor(_key, false).Delete();
                    removed = true;
                }
                catch (ObjectNotFoundException)
                {
                    // if the object can't be found, that's not an error
                    removed = true;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(string.Format(Resources.WARN_DELETE_FAILED, exc.Message), Resources.WARN_DELETE_FAILED_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    removed = false;
                }
            }
            else
            {
                removed = false;
            }

            return removed;
        }


        /// <summary>
        /// Converts an array of bytes to a string suitable for display in the UI.
        /// </summary>
        /// <param name="keyBytes">The array of bytes to convert.</param>
        /// <returns>A string version of the array of bytes suitable for display in the UI.</returns>
        public static String BytesToHexString(byte[] keyBytes)
        {
            StringBuilder stb = new StringBuilder(66);
            stb.Append("0x");
            foreach (byte b in keyBytes)
            {
                stb.Append(b.ToString("X2"));
            }

            return stb.ToString();
        }

        /// <summary>
        /// Converts a string from the UI to an array of bytes. 
        /// </summary>
        /// <param name="hexString">The string from the UI to convert.</param>
        /// <returns>An array of bytes represented by the string from the UI.</returns>
        public static byte[] HexStringToBytes(String hexString)
        {
            if (hexString.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hexString = hexString.Remove(0, 2);
            }

            if (hexString.Length % 2 != 0)
            {
                throw new System.ArgumentException(DotNetBrowser.Properties.Resources.ERR_INVALID_HEX_KEY);
            }

            int hexDigitCount = hexString.Length;
            byte[] keyBytes = new byte[hexDigitCount / 2];
            for (int i = 0; i < hexDigitCount; i += 2)
            {
                keyBytes[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            }
            return keyBytes;
        }

    }
}
