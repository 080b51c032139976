/*
 * Tree navigation node for Azure management: it shows a fixed cloud icon, keeps the configuration
 * and passes it to each detail tab it creates.
 */
using System.Collections.Generic;
using DevExpress.XtraTreeList;
using Aldator.Console.UserControls;

namespace Aldator.Console.Azure
{
    class AzureNavItem : Aldator.Console.NavItems.NavItem
    {
        /// <summary>
        /// Positions in the tree's host image list; only Cloud is used in this class.
        /// </summary>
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

        public AzureNavItem(TreeList parent, IList<NavItems.NavItem> navItems, Config config)
            : base(parent, navItems)
        {
            _config = config;
            Text = "Azure Management";
            SetStatus();
        }

        public void SetStatus()
        {
            ImageIndex = (int)HostImageListIndex.Cloud;
        }

        /// <summary>
        /// Each call builds a new AzureDetail around the same Config kept since construction.
        /// </summary>
        protected override DetailTab CreateDetailTab()
        {
            return new AzureDetail(_config);
        }

        /// <summary>
        /// The title is the node text, "Azure Management".
        /// </summary>
        internal override string TitleText
        {
            get { return Text; }
        }
    }
}
