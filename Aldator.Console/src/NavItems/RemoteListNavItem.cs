/*
 * Keeps a "Remote Stores" tree entry in step with the remote store collection. It creates a
 * RemoteStoreNavItem child for each store, inserted at its sorted position in the shared list, and
 * removes and disposes children when stores go away. Its own icon summarises the children's
 * statuses and is recomputed when any child store or the local store changes status. Every handler
 * does its work on the TreeList's thread through Invoke, and Dispose unhooks all handlers and
 * disposes the children.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Sydavan.ClientMgt;
using Aldator.Console.UserControls;
using System.Collections.Generic;
using DevExpress.XtraTreeList.Nodes;

namespace Aldator.Console.NavItems
{
    class RemoteListNavItem : NavItem
    {
        private enum RemoteListImageIndex
        {
            Active = 0,
            Inactive = 1,
            Unknown = 6
        }

        private IRemoteStoreCollection _RemoteStoreColl;
        private IStore _localStore;
        private Config _config;

        /// <summary>
        /// Handlers are attached first. Existing stores are then replayed through
        /// RemStores_StoreAdded, so the first children are built by the same code as later
        /// additions, and the status summary is computed once at the end.
        /// </summary>
        public RemoteListNavItem(SydavanRoot root, Config config, TreeList parent, IList<NavItem> navItems)
            : base(parent, navItems)
        {
            Text = "Remote Stores";
            _RemoteStoreColl = root.RemoteStores;
            _localStore = root.LocalStore;
            _config = config;

            _RemoteStoreColl.RemoteStoreAdded += RemStores_StoreAdded;
            _RemoteStoreColl.RemoteStoreRemoved += RemStores_StoreRemoved;
            foreach (IRemoteStore store in _RemoteStoreColl)
            {
                RemStores_StoreAdded(store);
            }
            // Null is passed because the handler ignores its argument and rescans all children.
            remoteStore_RemoteStoreStatusChanged(null);

            _localStore.StoreStatusChanged += LocalStore_StoreStatusChanged;
        }

        protected override DetailTab CreateDetailTab()
        {
            return new RemoteListDetail(_RemoteStoreColl, _config);
        }

        internal override string TitleText
        {
            get { return "Remote Store List"; }
        }

        /// <summary>
        /// Refreshes the local store's host list and takes the first host that reports IsLocal. Its
        /// GeoServer license mode is then handed to the detail tab, which is created here if
        /// needed.
        /// </summary>
        internal override void OnSelected()
        {
            base.OnSelected();

            // Query for Geoserver licensing.
            IHost localHost = null;
            _localStore.Hosts.Refresh();
            foreach (IHost host in _localStore.Hosts)
            {
                host.Refresh();
                if (host.IsLocal)
                {
                    localHost = host;
                    localHost.Refresh();
                    break;
                }
            }

            // Selection fails with an exception when no host in the local store is local.
            if (localHost == null)
            {
                throw new InvalidOperationException("Local host could not be found in the Store's host collection.");
            }

            (DetailTab as RemoteListDetail).GeosLicensing = localHost.GeoServerLicenseMode;
        }

        void RemStores_StoreAdded(IRemoteStore remStore)
        {
            TreeList.Invoke((MethodInvoker)delegate()
            {
                // The index walks the whole shared list but compares only this item's children. It
                // stops at the first child whose store compares greater than the new one; if none
                // does, it ends at NavItems.Count and the new item is appended. Example: list [X
                // (other parent), A, C] with B added stops at 2, giving [X, A, B, C].
                int index = 0;
                for (index = 0; index < NavItems.Count; index++)
                {
                    if (NavItems[index].ParentNavId != NavId)
                    {
                        // Skip entries that belong to other nodes.
                        continue;
                    }
                    // Every child of this item is assumed to be a RemoteStoreNavItem, and the cast
                    // throws otherwise.
                    if (((RemoteStoreNavItem)NavItems[index]).RemoteStore.CompareTo(remStore) > 0)
                    {
                        // The current remote store's name is greater than that of
                        // the one we were asked to insert. Let's insert here to
                        // keep everything ordered.
                        break;
                    }
                }
                RemoteStoreNavItem remoteStoreNavItem = new RemoteStoreNavItem(remStore, TreeList, NavItems);
                remoteStoreNavItem.ParentNavId = NavId;
                NavItems.Insert(index, remoteStoreNavItem);
                // Expands the node so the new child is visible. Nothing happens when the node is
                // not in the tree yet.
                TreeListNode node = TreeListNode;
                if(node != null)
                {
                    node.Expand();
                }
                // Listen for status changes of this remote store
                remStore.RemoteStoreStatusChanged += remoteStore_RemoteStoreStatusChanged;
            });
        }

        void RemStores_StoreRemoved(IRemoteStore remStore)
        {
            TreeList.Invoke((MethodInvoker)delegate()
            {
                // The focused node's Id is used directly as a position in NavItems, so node ids
                // must match list positions.
                var focusedNode = TreeList.FocusedNode;
                NavItem focusedItem = null;
                if (focusedNode != null) { focusedItem = NavItems[focusedNode.Id]; }

                var remoteNavNodes = from ni in NavItems where ni.ParentNavId == NavId select (RemoteStoreNavItem)ni;
                // ToList takes a snapshot so that removing from NavItems inside the loop does not
                // break the enumeration.
                foreach (var remoteStoreNavNode in remoteNavNodes.ToList())
                {
                    if (remoteStoreNavNode.RemoteStore == remStore)
                    {
                        // Focus moves to the parent node before the focused child is removed from
                        // the list.
                        if (focusedItem == remoteStoreNavNode)
                        {
                            TreeList.FocusedNode = focusedNode.ParentNode;
                        }
                        NavItems.Remove(remoteStoreNavNode);
                        // Disposing the child also unhooks its own status handler from the store.
                        remoteStoreNavNode.Dispose();
                        break;
                    }
                }
                // Recomputes the summary icon without the removed store.
                remoteStore_RemoteStoreStatusChanged(null);

                // Stop listen for status changes of this remote store
                remStore.RemoteStoreStatusChanged -= remoteStore_RemoteStoreStatusChanged;
            });
        }

        public IRemoteStoreCollection RemoteStores
        {
            get { return _RemoteStoreColl; }
        }

        void remoteStore_RemoteStoreStatusChanged(IRemoteStore remoteStore)
        {
            TreeList.Invoke((MethodInvoker)delegate()
            {
                // The query is deferred, so each loop below re-reads the current children. Any
                // Unknown child gives Unknown. Otherwise any child that is not Disconnected gives
                // Active. Otherwise the result is Inactive, which includes the case of no
                // children. Example: children that are Disconnected and ReadOnly give Active.
                IEnumerable<RemoteStoreNavItem> remoteNavNodes = from ni in NavItems where ni.ParentNavId == NavId select (RemoteStoreNavItem)ni;

                // Show unknown status if the status of at least one remote
                // store is unknown.
                foreach (RemoteStoreNavItem remoteStoreNavNode in remoteNavNodes)
                {
                    if (remoteStoreNavNode.RemoteStore.Status == StoreStatus.Unknown)
                    {
                        ImageIndex = (int)RemoteListImageIndex.Unknown;
                        return;
                    }
                }

                // Show normal icon if at least one remote store is not
                // disconnected.
                foreach (RemoteStoreNavItem remoteStoreNavNode in remoteNavNodes)
                {
                    if (remoteStoreNavNode.RemoteStore.Status != StoreStatus.Disconnected)
                    {
                        ImageIndex = (int)RemoteListImageIndex.Active;
                        return;
                    }
                }

                // Show inactive icon otherwise.
                ImageIndex = (int)RemoteListImageIndex.Inactive;
            });
        }

        void LocalStore_StoreStatusChanged(IStore store)
        {
            this.TreeList.Invoke((MethodInvoker)delegate()
            {
                // An Unknown local store overrides the children's summary. Any other local status
                // falls back to that summary.
                if (store.Status == StoreStatus.Unknown)
                {
                    ImageIndex = (int)RemoteListImageIndex.Unknown;
                }
                else
                {
                    remoteStore_RemoteStoreStatusChanged(null);
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            // The guard ensures handlers are removed and children disposed only once.
            if (!_isDisposed && disposing)
            {
                _isDisposed = true;

                // unlisten for new remote stores
                _RemoteStoreColl.RemoteStoreAdded -= RemStores_StoreAdded;
                _RemoteStoreColl.RemoteStoreRemoved -= RemStores_StoreRemoved;
                _localStore.StoreStatusChanged -= LocalStore_StoreStatusChanged;

                // Remove and dispose the remote store items
                foreach (RemoteStoreNavItem node in NavItems.Where(ni => ni.ParentNavId == NavId).Cast<RemoteStoreNavItem>().ToList())
                {
                    // Detaches this item's summary handler from each child's store before the
                    // child is removed and disposed.
                    node.RemoteStore.RemoteStoreStatusChanged -= remoteStore_RemoteStoreStatusChanged;
                    NavItems.Remove(node);
                    node.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        bool _isDisposed = false;
    }
}
