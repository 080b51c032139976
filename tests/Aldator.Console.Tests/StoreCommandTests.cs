/*
 * UI tests that drive the console's main form through the shared fixture: they fill a cache over a
 * grid connection, click menu items and answer the prompts those clicks raise, and toggle the
 * local host's store membership from its detail tab. Private controls are reached by field name
 * with ConsoleFixture.Field. Reads and clicks run through _c.Ui, while a click that opens a prompt
 * is started with _c.Begin and finished with _c.Answer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Aldator.Client;
using Aldator.Console.NavItems;
using Aldator.Console.UserControls;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Sydavan.ClientMgt;
using Xunit;

namespace Aldator.Console.Tests
{
    [Collection("console")]
    public class StoreCommandTests
    {
        readonly ConsoleFixture _c;
        public StoreCommandTests(ConsoleFixture c) { _c = c; }

        /// <summary>
        /// Each call opens a new grid connection and builds a string cache under the given name,
        /// writing values as UTF-8 bytes and reading them back as the whole stream's text.
        /// </summary>
        Cache<string, string> Cache(string name) =>
            new CacheBuilder<string, string>(name, GridConnection.Connect(_c.ConnectionString))
                .SetSerialization((v, s) => { var b = System.Text.Encoding.UTF8.GetBytes(v); s.Write(b, 0, b.Length); },
                                  s => new System.IO.StreamReader(s).ReadToEnd())
                .Build();

        [Fact]
        public void ClearStoreAsksFirstAndTestStoreReports()
        {
            var cache = Cache("ClearTest");
            // Five entries, k0 to k4, give a count that the refused clear must leave unchanged.
            for (int i = 0; i < 5; i++) cache.AddOrUpdate("k" + i, "v" + i);
            var clear = ConsoleFixture.Field<BarButtonItem>(_c.Form, "mnuClearAllObjects");

            _c.Begin(() => clear.PerformClick());
            // Answer returns the prompt's text, so this checks which prompt appeared; answering No
            // removes nothing.
            Assert.Equal(Properties.Resources.PROMPT_FOR_CLEAR, _c.Answer(DialogResult.No));
            Assert.Equal(5, cache.QueryObjectCount());

            _c.Begin(() => clear.PerformClick());
            _c.Answer(DialogResult.Yes);
            // The count is polled until it reaches zero rather than read once after the answer.
            _c.WaitUntil(() => cache.QueryObjectCount() == 0);

            _c.Begin(() => ConsoleFixture.Field<BarButtonItem>(_c.Form, "mnuTestStore").PerformClick());
            Assert.Equal(Properties.Resources.TEST_STORE_SUCCEEDED, _c.Answer(DialogResult.OK));
        }

        [Fact]
        public void HostDetailLeavesJoinsAndRestarts()
        {
            var tree = ConsoleFixture.Field<NavTree>(_c.Form, "treeNav");
            var hostNode = _c.Ui(() => ConsoleFixture.Field<StoreNavItem>(_c.Form, "_localStoreNode").LocalHost);
            _c.Ui(() => { tree.SelectedNavItem = hostNode; });
            var detail = _c.Ui(() => (HostDetail)hostNode.DetailTab);
            var joinLeave = ConsoleFixture.Field<SimpleButton>(detail, "_btnJoinLeave");
            var host = hostNode.Host;

            Assert.Equal("Leave Store", _c.Ui(() => joinLeave.Text));
            _c.Ui(() => joinLeave.PerformClick());
            // Refresh runs before each read of Status so every poll sees a current value; once the
            // host is inactive, the button caption changes to Join Store.
            _c.WaitUntil(() => { host.Refresh(); return host.Status == HostStatus.Inactive; });
            Assert.Equal("Join Store", _c.Ui(() => joinLeave.Text));

            _c.Ui(() => joinLeave.PerformClick());
            _c.WaitUntil(() => { host.Refresh(); return host.Status == HostStatus.Active; });

            _c.Ui(() => ConsoleFixture.Field<SimpleButton>(detail, "_btnRestart").PerformClick());
            _c.WaitUntil(() => { host.Refresh(); return host.Status == HostStatus.Active; });
        }
    }
}
