/*
 * Tree entry for a store, with one HostNavItem child per host. Its caption and icon follow the
 * store's name and status. Host children are kept at sorted positions in the shared list as hosts
 * are added or removed, and the item remembers which child is the local host. Store status events
 * update both icon and caption. All handlers run their work on the TreeList's thread through
 * Invoke. Dispose detaches the store and host collection handlers but leaves the host children in
 * the list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Aldator.Console.UserControls;
using Sydavan.ClientMgt;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Aldator.Console.NavItems
{
    class StoreNavItem : NavItem
    {
        private enum StoreImageListIndex
        {
            Active = 0,
            Inactive = 1,
            ReadOnly = 5,
            Unknown = 6
        }

        private IStore _store;

        /// <summary>
        /// _isRemClientMode is set before RefreshNodeText because the caption fallback depends on
        /// it. Hosts already in the store are replayed through Hosts_HostAdded after the handlers
        /// are attached.
        /// </summary>
        public StoreNavItem(IStore store, bool isRemClientMode, TreeList parent, IList<NavItem> navItems) 
            : base(parent, navItems)
        {
            _store = store;
            _isRemClientMode = isRemClientMode;
            RefreshNodeText(store.StoreName);
            SetStatus(store.Status);
            store.StoreStatusChanged += store_StoreStatusChanged;
            store.Hosts.HostAdded += Hosts_HostAdded;
            store.Hosts.HostRemoved += Hosts_HostRemoved;
            foreach (IHost host in store.Hosts)
            {
                Hosts_HostAdded(host);
            }
        }

        /// <summary>
        /// A blank name falls back to a caption that depends on the mode. Example: the name "Main"
        /// gives "Store: Main", while a whitespace name in remote client mode gives "On-Premise
        /// Store".
        /// </summary>
        public void RefreshNodeText(string storeName)
        {
            if (!String.IsNullOrWhiteSpace(storeName))
            {
                Text = "Store: " + storeName;
            }
            else if (_isRemClientMode)
            {
                Text = "On-Premise Store";
            }
            else
            {
                Text = "Local Store";
            }
        }

        protected override DetailTab CreateDetailTab()
        {
            return new StoreDetail(_store, _isRemClientMode, this);
        }

        /// <summary>
        /// Null until a host with IsLocal is added, and set back to null when that host is removed.
        /// </summary>
        internal HostNavItem LocalHost
        {
            get { return _localHost; }
        }

        internal override string TitleText
        {
            get { return Aldator.Console.Properties.Resources.STORE_TITLE; }
        }
       
        /// <summary>
        /// Host children are not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!isDisposed && disposing)
            {
                isDisposed = true;
                _store.StoreStatusChanged -= store_StoreStatusChanged;
                _store.Hosts.HostAdded -= Hosts_HostAdded;
                _store.Hosts.HostRemoved -= Hosts_HostRemoved;
            }
            
            base.Dispose(disposing);
        }

        void store_StoreStatusChanged(IStore store)
        {
            // Both status and name are refreshed, so a rename that arrives with a status event
            // updates the caption.
            TreeList.Invoke((MethodInvoker)delegate()
            {
                SetStatus(store.Status);
                RefreshNodeText(store.StoreName);
            });
        }

        void SetStatus(StoreStatus status)
        {
            // NotReady and ReadOnly share one image. Statuses not listed keep the current icon.
            switch (status)
            {
                case StoreStatus.Active:
                    ImageIndex = (int)StoreImageListIndex.Active;
                    break;
                case StoreStatus.Disconnected:
                    ImageIndex = (int)StoreImageListIndex.Inactive;
                    break;
                case StoreStatus.NotReady:
                    ImageIndex = (int)StoreImageListIndex.ReadOnly;
                    break;
                case StoreStatus.Unknown:
                    ImageIndex = (int)StoreImageListIndex.Unknown;
                    break;
                case StoreStatus.ReadOnly:
                    ImageIndex = (int)StoreImageListIndex.ReadOnly;
                    break;
                default:
                    break;
            }
        }

        void Hosts_HostAdded(IHost host)
        {
            TreeList.Invoke((MethodInvoker)delegate ()
            {
                // Uses the same ordered insertion as the remote store list. The index stops at the
                // first child of this item whose host compares greater than the new one, otherwise
                // it reaches the end of the list. Example: children host1 and host3 with host2
                // added place host2 at host3's old position. The cast assumes every child here is
                // a HostNavItem.
                int index = 0;
                for (index = 0; index < NavItems.Count; index++)
                {
                    if (NavItems[index].ParentNavId != NavId)
                    {
                        // Skip entries that belong to other nodes.
                        continue;
                    }
                    if (((HostNavItem)NavItems[index]).Host.CompareTo(host) > 0)
                    {
                        // The current node's name is greater than that of
                        // the one we were asked to insert. Let's insert here to
                        // keep everything ordered.
                        break;
                    }
                }
                HostNavItem hostNavItem = new HostNavItem(host, _isRemClientMode, TreeList, NavItems);
                hostNavItem.ParentNavId = NavId;
                NavItems.Insert(index, hostNavItem);
                // If several hosts report IsLocal, the last one added becomes LocalHost.
                if(host.IsLocal)
                {
                    _localHost = hostNavItem;
                }
                TreeListNode node = TreeListNode;
                if (node != null)
                {
                    node.Expand();
                }
            });
        }

        void Hosts_HostRemoved(IHost host)
        {
            TreeList.Invoke((MethodInvoker)delegate ()
            {
                var focusedNode = TreeList.FocusedNode;
                NavItem focusedItem = null;
                // The focused node's Id is used directly as a position in NavItems.
                if (focusedNode != null) { focusedItem = NavItems[focusedNode.Id]; }

                var nodeNavItems = from ni in NavItems where ni.ParentNavId == NavId select (HostNavItem)ni;
                foreach (HostNavItem removedNode in nodeNavItems.ToList())
                {
                    if (removedNode.Host == host)
                    {
                        // close the site tab if the host is removed
                        removedNode.CheckCloseDetailTab();
                        
                        if (focusedItem == removedNode)
                        {
                            TreeList.FocusedNode = focusedNode.ParentNode;
                        }
                        NavItems.Remove(removedNode);
                        removedNode.Dispose();
                        // Cleared so that LocalHost stops pointing at the removed item.
                        if(removedNode == _localHost)
                        {
                            _localHost = null;
                        }
                        break;
                    }
                }
            });
        }

        /// <summary>
        /// Selects the caption fallback and is passed on to each HostNavItem and to the detail tab.
        /// </summary>
        bool _isRemClientMode;
        HostNavItem _localHost = null;

        // dispose status
        bool isDisposed = false;
    }
}
