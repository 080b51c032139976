/*
 * A navigation-tree node that always carries the text "AWS Management" and the cloud icon, and
 * passes its Config to an AwsDetail view when the base NavItem asks for a detail tab. The same
 * Text also serves as the node's title.
 */
using System;
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList;
using Aldator.Console.NavItems;
using Aldator.Console.UserControls;

namespace Aldator.Console.Aws
{
    #region Nav Tree Display Items

    internal class AwsNavItem : NavItem
    {
        /// <summary>
        /// Held only so that CreateDetailTab can pass it to the detail view.
        /// </summary>
        private Config _config;

        public AwsNavItem(TreeList parent, IList<NavItem> navItems, Config config) : base(parent, navItems)
        {
            _config = config;
            Text = "AWS Management";
            SetStatus();

        }

        /// <summary>
        /// No state is checked, so the icon is always the cloud one.
        /// </summary>
        public void SetStatus()
        {
            ImageIndex = (int)HostImageListIndex.Cloud;
        }

        protected override DetailTab CreateDetailTab()
        {

            return new AwsDetail(_config);
        }

        internal override string TitleText
        {
            get
            {
                return Text;
            }
        }

        /// <summary>
        /// Each value is a position in the tree's image list; Cloud is the only one used here.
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
            Cloud = 8,
        }
    }
    #endregion
}
