using System;
using Sydavan.ClientMgt;
using Aldator.Console.UserControls;
using DevExpress.XtraTreeList;
using System.Collections.Generic;
using Aldator.Console.Properties;

namespace Aldator.Console.NavItems
{
    /// <summary>
    /// The HostNavItem is the tree node that corresponds to the host
    /// </summary>
    internal class HostNavItem : NavItem
    {
        private IHost _host;
        private bool isDisposed;
        private bool _isRemClientMode;
        private string _hostName = null;

        public HostNavItem(IHost host, bool isRemClientMode, TreeList parent, IList<NavItem> navItems)
            : base(parent, navItems)
        {
            _host = host;
            _isRemClientMode = isRemClientMode;
            host.HostStatusChanged += new HostChangedEventHandler(host_HostStatusChanged);

            RefreshNodeText();

            try
            {
                if (!string.Equals(host.Address.ToString(), "127.0.0.1", StringComparison.Ordinal))
                {
                    System.Net.Dns.BeginGetHostEntry(
                        host.Address,
                        new AsyncCallback(GetHostEntryCallback),
                        null);
                }
            }
            catch
            {
                // This can throw when called with network disconnected.
                // We'll just ignore it...
            }

            UpdateStatus();
        }

        /// <summary>
        /// Asynchronous callback delegate used when we're trying to resolve the host information
        /// </summary>
        /// <param name="ar">The result of the call</param>
        public void GetHostEntryCallback(IAsyncResult ar)
        {
            if (isDisposed)
            {
                // Our tree may have moved out from under us; don't do anything
                return;
            }

            try
            {
                System.Net.IPHostEntry hostEntry = System.Net.Dns.EndGetHostEntry(ar);
                if (hostEntry != null)
                {
                    System.Net.IPAddress ipaddress;
                    if (System.Net.IPAddress.TryParse(hostEntry.HostName, out ipaddress))
                    {
                        // This is an IP address; we're just going to drop it.
                        return;
                    }

                    string[] split = hostEntry.HostName.Split('.');
                    _hostName = split[0];
                    TreeList.Invoke(new System.Windows.Forms.MethodInvoker(RefreshNodeText));
                }
            }
            catch
            {
                // Do nothing since not a fatal error.
            }
        }

        /// <summary>
        /// Refreshes the node text
        /// </summary>
        public void RefreshNodeText()
        {
            Text = _host.ToString() + (_host.IsLocal && !_isRemClientMode ? Resources.LOCAL_TAG : string.Empty);

            // We'll only show the host name if we got something back that isn't the IP address.
            if (_hostName != null && _hostName != string.Empty && _hostName != _host.ToString())
            {
                Text += " - " + _hostName;
            }
        }

        /// <summary>
        /// The images we can display in a host node, which reflect the status of the host.
        /// </summary>
        private enum HostImageListIndex
        {
            Active = 0,
            Inactive,
            Joining,
            Leaving,
            Isolated,
            NotReady,
            Unknown,
            Disconnected
        }

        protected override DetailTab CreateDetailTab()
        {
            return new HostDetail(_host);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (!isDisposed && disposing)
            {
                isDisposed = true;
                _host.HostStatusChanged -= new HostChangedEventHandler(host_HostStatusChanged);
            }

            base.Dispose(disposing);
        }

        internal Sydavan.ClientMgt.IHost Host { get { return _host; } }

        /// <summary>
        /// Checks if the detail tab needs closing
        /// </summary>
        public void CheckCloseDetailTab()
        {
            // If this node is focused, tell its detail tab that the host is no longer available
            if (this.TreeList.FocusedNode != null &&
                this.NavItems[this.TreeList.FocusedNode.Id] == this)
            {
                this.DetailTab.OnHostUnavailable();
            }
        }

        private void host_HostStatusChanged(IHost host)
        {
            TreeList.Invoke(new System.Windows.Forms.MethodInvoker(delegate() { UpdateStatus(); }));
        }

        private void UpdateStatus()
        {
            switch (_host.Status)
            {
                case HostStatus.Active:
                    this.ImageIndex = (int)HostImageListIndex.Active;
                    break;
                case HostStatus.Inactive:
                    this.ImageIndex = (int)HostImageListIndex.Inactive;
                    break;
                case HostStatus.Joining:
                    this.ImageIndex = (int)HostImageListIndex.Joining;
                    break;
                case HostStatus.Leaving:
                    this.ImageIndex = (int)HostImageListIndex.Leaving;
                    break;
                case HostStatus.Isolated:
                    this.ImageIndex = (int)HostImageListIndex.Isolated;
                    break;
                case HostStatus.NotReady:
                    this.ImageIndex = (int)HostImageListIndex.NotReady;
                    break;
                case HostStatus.Unknown:
                    this.ImageIndex = (int)HostImageListIndex.Unknown;
                    break;
                case HostStatus.Disconnected:
                    this.ImageIndex = (int)HostImageListIndex.Disconnected;
                    break;

                default:
                    break;
            }
        }

        internal override string TitleText
        {
            get { return "Host " + Text; }
        }
    }
}
