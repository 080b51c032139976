/*
 * Tree entry for one remote store. Its caption is the store's name, its icon follows the store's
 * status, and its detail tab is built on first access around the same store. The constructor
 * subscribes to the store's status event and sets the icon once. Each event reruns UpdateStatus on
 * the TreeList's thread, and Dispose unsubscribes. RemoteListNavItem creates these items and
 * compares their stores to keep siblings in order.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Sydavan.ClientMgt;
using Aldator.Console.UserControls;
using System.Collections.Generic;

namespace Aldator.Console.NavItems
{
    class RemoteStoreNavItem : NavItem
    {
        private enum RemoteStoreImageListIndex
        {
            Active = 0,
            Inactive = 1,
            NotReady = 5,
            Unknown = 6
        }

        private IRemoteStore _remStore;

        public RemoteStoreNavItem(IRemoteStore remStore, TreeList parent, IList<NavItem> navItems) : base(parent, navItems)
        {
            _remStore = remStore;
            _remStore.RemoteStoreStatusChanged += remStore_RemoteStoreChanged;
            // The name is read once here; status events refresh only the icon.
            Text = _remStore.Name;
            UpdateStatus();
        }

        protected override DetailTab CreateDetailTab()
        {
            return new RemoteStoreDetail(_remStore);
        }

        internal override string TitleText
        {
            get { return "Remote Site: " + Text; }
        }

        public IRemoteStore RemoteStore
        {
            get { return _remStore; }
        }

        void remStore_RemoteStoreChanged(IRemoteStore remStore)
        {
            TreeList.Invoke((MethodInvoker)UpdateStatus);
        }

        void UpdateStatus()
        {
            // ReadOnly shows the NotReady image. Statuses not listed keep the current icon.
            switch (_remStore.Status)
            {
                case StoreStatus.Active:
                    ImageIndex = (int)RemoteStoreImageListIndex.Active;
                    break;
                case StoreStatus.Disconnected:
                    ImageIndex = (int)RemoteStoreImageListIndex.Inactive;
                    break;
                case StoreStatus.ReadOnly:
                    ImageIndex = (int)RemoteStoreImageListIndex.NotReady;
                    break;
                case StoreStatus.Unknown:
                    ImageIndex = (int)RemoteStoreImageListIndex.Unknown;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The flag keeps the unsubscribe from running twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed && disposing)
            {
                _isDisposed = true;
                _remStore.RemoteStoreStatusChanged -= remStore_RemoteStoreChanged;
            }

            base.Dispose(disposing);
        }

        // dispose status
        bool _isDisposed = false;
    }
}
