using System.Collections.Generic;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Aldator.Console.NavItems;

namespace Aldator.Console.UserControls
{
  /// <summary>
  /// Enhances the TreeList control to support the concept of a set of "NavItems" for navigation.
  /// </summary>
  class NavTree : TreeList
  {
    public NavTree()
    {
    }

    /// <summary>
    /// Gets or sets the focused navigation item.
    /// </summary>
    /// <exception cref="KeyNotFoundException">
    /// Thrown if the specified NavItem is not in the tree, which can happen if SelectedNavItem doesn't
    /// come from the control or if the data binding has changed after it was assigned.
    /// </exception>
    public NavItem SelectedNavItem
    {
      get
      {
        IList<NavItem> navItems = DataSource as IList<NavItem>;
        if (navItems == null)
          return null;

        if (FocusedNode == null)
          return null;

        return navItems[FocusedNode.Id];
      }

      set
      {
        IList<NavItem> navItems = DataSource as IList<NavItem>;
        if ((navItems == null) || (value == null))
        {
          FocusedNode = null;
          return;
        }

        TreeListNode treeListNode = FindNodeByKeyID(value.NavId);
        if (treeListNode == null)
          throw new KeyNotFoundException("NavItem not found in tree.");

        FocusedNode = treeListNode;
      }
    }
  }
}
