// Stand-in for DevExpress.XtraTab (not served): a tab control on the Windows Forms TabControl.
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage, System.ComponentModel.ISupportInitialize { void System.ComponentModel.ISupportInitialize.BeginInit() { } void System.ComponentModel.ISupportInitialize.EndInit() { } }

    public class XtraTabPageCollection
    {
        private readonly TabControl _owner;
        internal XtraTabPageCollection(TabControl owner) { _owner = owner; }
        public void AddRange(XtraTabPage[] pages) { _owner.TabPages.AddRange(pages); }
        public void Add(XtraTabPage page) { _owner.TabPages.Add(page); }
        public int Count => _owner.TabPages.Count;
        public XtraTabPage this[int i] => (XtraTabPage)_owner.TabPages[i];
    }

    public class XtraTabControl : TabControl, System.ComponentModel.ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        public XtraTabControl() { TabPages = new XtraTabPageCollection(this); }
        /// <summary>
        /// Exposes only Add, AddRange, Count and an indexer, unlike DevExpress's page collection,
        /// which also has Remove, Insert and Clear.
        /// </summary>
        public new XtraTabPageCollection TabPages { get; }
        public XtraTabPage SelectedTabPage { get { return (XtraTabPage)SelectedTab; } set { SelectedTab = value; } }
    }
}
