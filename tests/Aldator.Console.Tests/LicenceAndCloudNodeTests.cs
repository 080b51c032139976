/*
 * Runs against the shared window: after the GeoServer licence check, no remote-store items are in
 * the nav list and the Remote menu is hidden. For each cloud item of the View menu, it also checks
 * that one click adds the page and shows the right detail type, and a second click removes it.
 */
using System.Linq;
using Aldator.Console.NavItems;
using Aldator.Console.UserControls;
using DevExpress.XtraBars;
using Xunit;

namespace Aldator.Console.Tests
{
    [Collection("console")]
    public class LicenceAndCloudNodeTests
    {
        readonly ConsoleFixture _c;
        public LicenceAndCloudNodeTests(ConsoleFixture c) { _c = c; }

        [Fact]
        public void RemoteStoresStayHiddenWhileTheLicenceServerRefusesGeoServer()
        {
            // The check runs on the UI thread and must finish before the items are read.
            _c.Ui(() => _c.Form.CheckForGeoServerLicense());
            var items = ConsoleFixture.Field<System.ComponentModel.BindingList<NavItem>>(_c.Form, "_navItems");
            // The list is copied on the UI thread, then searched for either remote item type.
            Assert.DoesNotContain(_c.Ui(() => items.ToList()), i => i is RemoteListNavItem || i is RemoteClientNavItem);
            Assert.Equal(BarItemVisibility.Never, _c.Ui(() => ConsoleFixture.Field<BarSubItem>(_c.Form, "mnuRemote").Visibility));
        }

        /// <summary>
        /// Each row names a View menu item, the nav text it adds and the type its detail tab must
        /// have.
        /// </summary>
        [Theory]
        [InlineData("mnuShowAws", "AWS Management", typeof(Aws.AwsDetail))]
        [InlineData("mnuShowAzure", "Azure Management", typeof(Azure.AzureDetail))]
        [InlineData("mnuShowGoogle", "Google Cloud Management", typeof(GoogleCloud.GoogleDetail))]
        public void ViewMenuShowsAndHidesACloudPage(string menu, string text, System.Type detailType)
        {
            var items = ConsoleFixture.Field<System.ComponentModel.BindingList<NavItem>>(_c.Form, "_navItems");
            var item = ConsoleFixture.Field<BarCheckItem>(_c.Form, menu);
            // The first click adds the page; the item is found by its text.
            _c.Ui(() => item.PerformClick());
            _c.WaitUntil(() => items.Any(i => i.Text == text));
            var node = _c.Ui(() => items.First(i => i.Text == text));
            var tree = ConsoleFixture.Field<NavTree>(_c.Form, "treeNav");
            // The node is selected in the tree before its detail tab is read.
            _c.Ui(() => { tree.SelectedNavItem = node; });
            // Assert.IsType needs the exact type, not a subclass; the cast to object lets Ui
            // return the tab as it is.
            Assert.IsType(detailType, _c.Ui(() => (object)node.DetailTab));

            // The second click removes the page, leaving the menu as it was for other tests.
            _c.Ui(() => item.PerformClick());
            _c.WaitUntil(() => !items.Any(i => i.Text == text));
        }
    }
}
