/*
 * UI test of the store detail view: it selects the local store node in the navigation tree, then
 * reads the info tab's labels, the host grid, the performance chart and the partition map tab
 * through private fields. Values that fill in after selection are polled with WaitUntil, and the
 * rest are read once on the UI thread.
 */
using System.Linq;
using System.Windows.Forms;
using Aldator.Console.NavItems;
using Aldator.Console.UserControls;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using Xunit;

namespace Aldator.Console.Tests
{
    [Collection("console")]
    public class StoreDetailTests
    {
        readonly ConsoleFixture _c;
        public StoreDetailTests(ConsoleFixture c) { _c = c; }

        /// <summary>
        /// Selecting the node makes its DetailTab the StoreDetail that the tests inspect; both the
        /// selection and the read run on the UI thread.
        /// </summary>
        internal StoreDetail SelectStore()
        {
            var tree = ConsoleFixture.Field<NavTree>(_c.Form, "treeNav");
            var node = ConsoleFixture.Field<StoreNavItem>(_c.Form, "_localStoreNode");
            _c.Ui(() => { tree.SelectedNavItem = node; });
            return _c.Ui(() => (StoreDetail)node.DetailTab);
        }

        [Fact]
        public void StoreInfoStatsHostGridChartAndPartitionMap()
        {
            var detail = SelectStore();
            var tabs = ConsoleFixture.Field<TabbedControlGroup>(detail, "tabbedControlGroup1");
            _c.Ui(() => { tabs.SelectedTabPage = ConsoleFixture.Field<LayoutControlGroup>(detail, "storeInfoTab"); });
            _c.WaitUntil(() => ConsoleFixture.Field<LabelControl>(detail, "lblNumHostsVal").Text == "1");
            Assert.Equal("Active", _c.Ui(() => ConsoleFixture.Field<LabelControl>(detail, "lblStatusVal").Text));
            Assert.True(_c.Ui(() => ConsoleFixture.Field<LabelControl>(detail, "lblStatusVal").Visible));
            // The object count must read 0 here, so the store has to hold no objects when this
            // runs.
            Assert.Equal("0", _c.Ui(() => ConsoleFixture.Field<LabelControl>(detail, "lblNumObjsVal").Text));

            var hosts = ConsoleFixture.Field<GridControl>(detail, "lvHosts");
            _c.WaitUntil(() => ((GridView)hosts.MainView).RowCount == 1);

            var chart = ConsoleFixture.Field<PerfChart>(detail, "perfChart");
            // The chart inside PerfChart must hold exactly eight series.
            Assert.Equal(8, _c.Ui(() => ConsoleFixture.Field<DevExpress.XtraCharts.ChartControl>(chart, "chart").Series.Count));

            var mapTab = ConsoleFixture.Field<LayoutControlGroup>(detail, "storeMapTab");
            _c.Ui(() => { tabs.SelectedTabPage = mapTab; });
            var map = ConsoleFixture.Field<StatusGrid>(detail, "storeMapGrid");
            _c.WaitUntil(() => map.Items.Count > 0 && map.Visible);
            // Once the map tab is shown, the status label on the info tab is no longer visible.
            Assert.False(_c.Ui(() => ConsoleFixture.Field<LabelControl>(detail, "lblStatusVal").Visible));
        }
    }
}
