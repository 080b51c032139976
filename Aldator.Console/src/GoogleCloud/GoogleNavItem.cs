/*
 * Puts a fixed Google Cloud management entry in the navigation tree. It keeps the configuration,
 * sets a constant caption and the cloud icon, and passes the configuration to a GoogleDetail tab
 * that the base class creates on first access.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Aldator.Console;
using Aldator.Console.UserControls;

namespace Aldator.Console.GoogleCloud
{
    class GoogleNavItem : Aldator.Console.NavItems.NavItem
    {
        private enum HostImageListIndex
        {
            Active = 0,
            Inactive = 1,
            Joining = 2,
            Leaving = 3,
            Isolated = 4,
            NotReady = 5,
            Unknown = 6,
            Disconnected = 7,
            Cloud = 8
        }

        Config _config;

        public GoogleNavItem(TreeList parent, IList<NavItems.NavItem> navItems, Config config)
            : base(parent, navItems)
        {
            _config = config;
            Text = "Google Cloud Management";
            SetStatus();
        }

        public void SetStatus()
        {
            // The icon never changes. If the tree has no node for this item yet, the ImageIndex
            // setter only stores the value.
            ImageIndex = (int)HostImageListIndex.Cloud;
        }

        protected override DetailTab CreateDetailTab()
        {
            return new GoogleDetail(_config);
        }

        internal override string TitleText
        {
            get { return Text; }
        }

    }
}
