using System.Windows.Forms;

namespace Aldator.Console.UserControls
{
    /// <summary>Base of the right-pane tab that a nav-tree node shows.</summary>
    public class DetailTab : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>Called when the tab's node is selected.</summary>
        public virtual void OnSelected() { }

        /// <summary>Called when another node is selected.</summary>
        public virtual void OnUnselected() { }

        /// <summary>Called on each auto-refresh tick while the tab is shown.</summary>
        public virtual void AutoRefresh() { }

        /// <summary>Called when the tab's contents must be read again.</summary>
        public virtual void RefreshTabs() { AutoRefresh(); }

        /// <summary>Called when the host that the tab shows is no longer available.</summary>
        public virtual void OnHostUnavailable() { Enabled = false; }
    }
}
