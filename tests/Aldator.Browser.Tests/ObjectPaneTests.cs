/*
 * Drives ObjectPane against the grid server shared through the GridServer class fixture. One test
 * stores a Hashtable under a key with BinaryFormatter serialization and selects it in the pane. It
 * then checks the key text, an empty error box, a tree node for the Customer entry and a non-empty
 * hex view. The other test selects a key in a cache that is never built and expects the retrieval
 * error and no byte provider. Private controls are read by reflection through Field.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using Aldator.Browser.UserControls;
using Aldator.Client;
using Aldator.Client.KeyEncoding;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Xunit;

namespace Aldator.Browser.Tests
{
    public class ObjectPaneTests : IClassFixture<GridServer>
    {
        readonly GridServer _server;
        public ObjectPaneTests(GridServer server)
        {
            _server = server;
            // No message loop runs here: awaits in the pane continue on the thread pool.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        /// <summary>
        /// Reads a private instance field by name. A wrong name makes GetField return null, so
        /// GetValue then throws NullReferenceException.
        /// </summary>
        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        /// <summary>
        /// Builds the list entry the pane receives on selection. The ObjectKey is the app id plus
        /// the key's UTF-8 bytes.
        /// </summary>
        static ObjectListItem Item(uint appId, string key) =>
            new ObjectListItem { ID = key, ObjectKey = new ObjectKey(appId, Encoding.UTF8.GetBytes(key)), CreateTime = DateTime.Now, UpdateTime = DateTime.Now };

        [Fact]
        public async Task ShowsAnObjectFromTheGrid()
        {
            var conn = GridConnection.Connect(_server.ConnectionString);
            var cache = new CacheBuilder<string, Hashtable>("BrowserTestOrders", conn)
                .SetSerialization((v, s) => new BinaryFormatter().Serialize(s, v), s => (Hashtable)new BinaryFormatter().Deserialize(s))
                .Build();
            cache.AddOrUpdate("order-1", new Hashtable { ["Customer"] = "Contoso", ["Quantity"] = 12 });

            var pane = new ObjectPane { GridConnection = conn };
            await pane.OnSelectedAsync(Item(cache.Id, "order-1"));

            Assert.Equal("6F726465722D31", Field<TextEdit>(pane, "txtKey").Text);
            Assert.Equal("", Field<MemoEdit>(pane, "txtError").Text);
            var tree = Field<TreeList>(Field<ObjectTreeView>(pane, "objectTreeView"), "treeList");
            // Flattens only the root nodes and their direct children and takes each one's column 0
            // text, so a name deeper in the tree would not be found.
            var names = tree.Nodes.SelectMany(n => new[] { n }.Concat(n.Nodes)).Select(n => n[0] as string).ToList();
            Assert.Contains("[\"Customer\"]", names);
            Assert.True(Field<Be.Windows.Forms.HexBox>(pane, "_byteViewerCtl").ByteProvider.Length > 0);
        }

        [Fact]
        public async Task ObjectGoneFromTheGridShowsTheError()
        {
            var conn = GridConnection.Connect(_server.ConnectionString);
            var pane = new ObjectPane { GridConnection = conn };
            // ToAppId derives the app id from a cache name that is never built here, so the lookup
            // finds nothing.
            await pane.OnSelectedAsync(Item("BrowserTestMissing".ToAppId(), "nothing-here"));

            var error = Field<MemoEdit>(pane, "txtError");
            Assert.Contains("Unable to retrieve object", error.Text);
            Assert.Null(Field<Be.Windows.Forms.HexBox>(pane, "_byteViewerCtl").ByteProvider);
        }
    }
}
