using System;
using Sydavan.ClientMgt;
using Aldator.Console.UserControls;
using Aldator.Console.Forms;
using DevExpress.XtraTreeList;
using System.Collections.Generic;
using System.Windows.Forms;
using Aldator.Console.Properties;

namespace Aldator.Console.NavItems
{
    /// <summary>
    /// The GroupConfigNavItem is the tree node that corresponds to group management
    /// </summary>
    internal class GroupConfigNavItem : NavItem
    {
        /// <summary>
        /// The local host
        /// </summary>
        private IHost _localHost;

        /// <summary>
        /// Have we been disposed?
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// A collection of images for our left-side remote host outline.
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

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="localHost"></param>
        /// <param name="parent"></param>
        /// <param name="navItems"></param>
        public GroupConfigNavItem(IHost localHost, TreeList parent, IList<NavItem> navItems)
            : base(parent, navItems)
        {
            if (localHost == null)
            {
                throw new ArgumentNullException("localhost");
            }

            Text = "Group Management";
            _localHost = localHost;
            SetStatus(_localHost.Status);
            _localHost.HostStatusChanged += new HostChangedEventHandler(localHost_HostStatusChanged);
        }

        public IHost LocalHost
        {
            get { return _localHost; }
        }

        /// <summary>
        /// An event handler for a host status change
        /// </summary>
        /// <param name="host">The host whose status changed</param>
        private void localHost_HostStatusChanged(IHost host)
        {
            SetStatus(_localHost.Status);
        }

        /// <summary>
        /// Sets the icon of this node from the status of the local host.
        /// </summary>
        /// <param name="status"></param>
        private void SetStatus(HostStatus status)
        {
            switch (status)
            {
                case HostStatus.Isolated:
                    this.ImageIndex = (int)HostImageListIndex.Isolated;
                    break;
                case HostStatus.Unknown:
                    this.ImageIndex = (int)HostImageListIndex.Unknown;
                    break;
                case HostStatus.Disconnected:
                    this.ImageIndex = (int)HostImageListIndex.Disconnected;
                    break;
                default:
                    this.ImageIndex = (int)HostImageListIndex.Active;
                    break;
            }
        }

        protected override DetailTab CreateDetailTab()
        {
            return new GroupConfigDetail(_localHost);
        }

        internal override string TitleText
        {
            get { return Text; }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed && disposing)
            {
                _isDisposed = true;
                _localHost.HostStatusChanged -= new HostChangedEventHandler(localHost_HostStatusChanged);
            }

            base.Dispose(disposing);
        }
    }
}
