/*
 * Shows the remote client configuration as one tree entry whose icon follows the status of the
 * wrapped IRemoteStore. The constructor subscribes to the store's status-change event and sets the
 * icon once. Each event runs UpdateStatus on the tree's thread, and Dispose removes the
 * subscription. The detail tab, built on first access by the base class, receives the store, the
 * store access collection and the config.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Sydavan.ClientMgt;
using Aldator.Console.UserControls;

namespace Aldator.Console.NavItems
{
    class RemoteClientNavItem : NavItem
    {
        private enum RemoteStoreClientListIndex
        {
            Active = 0,
            Inactive = 1,
            Unknown = 6
        }

        private IRemoteStore _remClientConfig;
        private StoreAccessCollection _storeAccessColl;
        private Config _config;

        public RemoteClientNavItem(IRemoteStore remClientConfig, StoreAccessCollection storeAccessColl, Config config, TreeList parent, IList<NavItem> navItems)
            : base(parent, navItems)
        {
            _remClientConfig = remClientConfig;
            _storeAccessColl = storeAccessColl;
            _config = config;
            Text = "Client Configuration";
            _remClientConfig.RemoteStoreStatusChanged += _remClientConfig_RemoteStoreStatusChanged;
            UpdateStatus();
        }

        protected override DetailTab CreateDetailTab()
        {
            return new RemoteClientDetail(_remClientConfig, _storeAccessColl, _config);
        }

        internal override string TitleText
        {
            get { return "Remote Client Configuration"; }
        }

        private void UpdateStatus()
        {
            // Statuses other than Active, Disconnected and Unknown leave the current icon
            // unchanged.
            switch (_remClientConfig.Status)
            {
                case StoreStatus.Active:
                    ImageIndex = (int)RemoteStoreClientListIndex.Active;
                    break;
                case StoreStatus.Disconnected:
                    ImageIndex = (int)RemoteStoreClientListIndex.Inactive;
                    break;
                case StoreStatus.Unknown:
                    ImageIndex = (int)RemoteStoreClientListIndex.Unknown;
                    break;
                default:
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls unsubscribe only once.
            if (!_isDisposed && disposing)
            {
                _isDisposed = true;
                _remClientConfig.RemoteStoreStatusChanged -= _remClientConfig_RemoteStoreStatusChanged;
            }
            
            base.Dispose(disposing);
        }
        
        public IRemoteStore RemoteClientConfig
        {
            get { return _remClientConfig; }
        }

        void _remClientConfig_RemoteStoreStatusChanged(IRemoteStore remoteStore)
        {
            // Invoke runs UpdateStatus synchronously on the thread that owns the TreeList, because
            // the icon setter changes tree nodes.
            TreeList.Invoke((MethodInvoker)UpdateStatus);
        }

        /// <summary>
        /// Reading DetailTab creates the tab if it does not exist yet, then forwards the launch
        /// info to it.
        /// </summary>
        public void AutoConfigureStoreAccess(Object launchInfo)
        {
            (this.DetailTab as RemoteClientDetail).AutoConfigureStoreAccess(launchInfo);
        }

        // dispose status
        bool _isDisposed = false;
    }
}
