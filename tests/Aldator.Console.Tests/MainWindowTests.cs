/*
 * Checks the shared window's title, and that the nav tree's first node is the local store with its
 * host as first child.
 */
using System.Linq;
using System.Windows.Forms;
using Aldator.Console.UserControls;
using DevExpress.XtraTreeList;
using Xunit;

namespace Aldator.Console.Tests
{
    [Collection("console")]
    public class MainWindowTests
    {
        readonly ConsoleFixture _c;
        public MainWindowTests(ConsoleFixture c) { _c = c; }

        [Fact]
        public void ShowsTheLocalStoreAndItsHostInTheNavTree()
        {
            Assert.Equal(Properties.Resources.PRODUCT_NAME, _c.Ui(() => _c.Form.Text));
            var tree = ConsoleFixture.Field<NavTree>(_c.Form, "treeNav");
            // Waits for a root with at least one child before either is read.
            _c.WaitUntil(() => tree.Nodes.Count > 0 && tree.Nodes[0].Nodes.Count > 0);
            // "Local Store" until a name is set (another test names it).
            Assert.Matches("^(Local Store|Store: .+)$", _c.Ui(() => (string)tree.Nodes[0][0]));
            // Reads the first column of the root's first child node.
            Assert.Equal("127.0.0.1(Local)", _c.Ui(() => (string)tree.Nodes[0].Nodes[0][0]));
        }
    }
}
