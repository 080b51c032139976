/*
 * Tests the browser's object lists, object pane, find, sort, delete, export and start-up against a
 * running state server. Each test stores its objects under a new, uniquely named application. It
 * builds the main window without showing it, fills the application list and then that
 * application's object list, and calls the window's handlers directly. In several tests a second
 * lambda answers the dialogs and message boxes that appear and records their text for the
 * assertions afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DotNetBrowser.ListItems;
using DotNetBrowser.UserControls;
using Sydavan.Client;
using Sydavan.Tests;
using Xunit;

namespace DotNetBrowser.Tests
{
    /// <summary>
    /// The browser's jobs against the StateServer stand-in, on objects stored as Sydavan's example stores
    /// them. The licence check keeps the main window from opening, so the jobs drive the window's own
    /// lists and panes directly.
    /// </summary>
    public class BrowserTests
    {
        public BrowserTests()
        {
            // xUnit makes a new instance for each test, so this runs before every test.
            GridServer.EnsureStarted();
        }

        /// <summary>Stores the objects in a new application, through the Sydavan caching library; returns the application's name.</summary>
        private static string Store(params KeyValuePair<object, object>[] objects)
        {
            // Eight hex digits of a new GUID give each call its own application, so objects from
            // other tests on the same server never appear in this test's lists.
            string appName = "shop-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            uint app = CachedDataAccessor.RegisterAppName(appName, false);
            foreach (var o in objects)
            {
                // Byte-array keys go to the byte constructor and any other key is cast to string,
                // so a key of another type throws InvalidCastException.
                using (var cda = o.Key is byte[] ? new CachedDataAccessor((byte[])o.Key, app) : new CachedDataAccessor((string)o.Key, app))
                {
                    cda.Add(o.Value, 10, false);
                }
            }
            return appName;
        }

        private static KeyValuePair<object, object> Obj(object key, object value)
        {
            return new KeyValuePair<object, object>(key, value);
        }

        /// <summary>The main window (not shown: its licence check would close it) with the app list filled.</summary>
        private static frmMain OpenLists(string appName, out AppItem app)
        {
            var main = new frmMain();
            var appList = Ui.Field<AppList>(main, "appList");
            var handle = Ui.Field<ListView>(Ui.Field<ObjectList>(main, "objectList"), "lvObjects").Handle;
            appList.RefreshList();
            // Single throws unless exactly one listed application has this name.
            app = appList.lvApps.Items.Cast<AppItem>().Single(i => i.AppName == appName);
            return main;
        }

        private static ObjectList Objects(frmMain main, AppItem app)
        {
            var objectList = Ui.Field<ObjectList>(main, "objectList");
            objectList.RefreshList(app);
            return objectList;
        }

        private static string[] Names(ObjectList objectList)
        {
            var lv = Ui.Field<ListView>(objectList, "lvObjects");
            // Names come back only once every row up to VirtualListSize has text, and in list
            // order; callers that index _keyList by a row's position rely on the two sharing one
            // order.
            Ui.WaitFor(() => Enumerable.Range(0, lv.VirtualListSize).All(i => !string.IsNullOrEmpty(lv.Items[i].Text)));
            return Enumerable.Range(0, lv.VirtualListSize).Select(i => lv.Items[i].Text).ToArray();
        }

        [Fact]
        public void ListsApplicationsAndTheirObjectsBehindAStatusWindow()
        {
            string appName = Store(Obj("cart:1", new[] { "apple" }), Obj("cart:2", new[] { "pear", "plum" }));
            Ui.Run(() =>
            {
                AppItem app;
                var main = OpenLists(appName, out app);
                // The expected 2 in sub-item 1 matches the two objects stored.
                Assert.Equal("2", app.SubItems[1].Text);
                var status = Ui.Field<frmStatus>(Ui.Field<AppList>(main, "appList"), "_statusForm");
                // The status window carries the querying title but is hidden again once the list
                // is filled.
                Assert.Equal(Properties.Resources.INFO_QUERYING_SERVER_TITLE, status.Text);
                Assert.False(status.Visible);

                var objectList = Objects(main, app);
                // The names are sorted before comparing, because this test does not check list
                // order.
                Assert.Equal(new[] { "cart:1", "cart:2" }, Names(objectList).OrderBy(n => n));
            });
        }

        [Fact]
        public void OpensAnObjectWithItsMetadataBytesAndDeserializedTree()
        {
            string appName = Store(Obj("cart:7", new[] { "apple", "pear" }));
            Ui.Run(() =>
            {
                AppItem app;
                var main = OpenLists(appName, out app);
                var objectList = Objects(main, app);
                // This call is made only to wait until the rows are filled, so that _keyList holds
                // the stored key.
                Names(objectList);
                var key = Ui.Field<List<SortableSydavanKey>>(objectList, "_keyList")[0].StateServerKey;

                var pane = new ObjectPane();
                bool loaded = false;
                pane.ObjectLoaded += (s, e) => loaded = true;
                pane.OnSelected(key);
                // The pane's controls are read only after ObjectLoaded has fired.
                Ui.WaitFor(() => loaded);

                var info = Ui.Field<SydavanInfoViewer>(pane, "sydavanInfoViewer1");
                Assert.Equal("cart:7", Ui.Field<Label>(info, "valLongName").Text);
                Assert.Equal(SortableSydavanKey.BytesToHexString(key.ToByteArray()), Ui.Field<Label>(info, "valKey").Text);
                Assert.Equal(".NET", info.valObjType.Text);

                // The bytes read straight from the store through DataAccessor must match the hex
                // viewer byte for byte over its whole length.
                var stored = DataAccessor.CreateDataAccessor(key, false).Read().Bytes;
                var hex = Ui.Field<Be.Windows.Forms.HexBox>(pane, "_byteViewerCtl").ByteProvider;
                Assert.Equal(stored, Enumerable.Range(0, (int)hex.Length).Select(i => hex.ReadByte(i)).ToArray());

                var tree = Ui.Field<DevExpress.XtraTreeList.TreeList>(Ui.Field<ObjectViewerDevExpress>(pane, "objectViewer"), "treeList");
                // In the root row, column 0 holds the object's name and column 3 its type; in each
                // child row, column 2 holds one array element in quotes.
                var root = tree.Nodes[0];
                Assert.Equal("cart:7", root[0]);
                Assert.Equal("System.String[]", root[3]);
                Assert.Equal(new[] { "\"apple\"", "\"pear\"" }, root.Nodes.Select(n => (string)n[2]));
            });
        }

        [Fact]
        public void FindsAnObjectByNameAndByHexKeyAndSaysWhenNoneMatches()
        {
            // The third key is the 16 bytes 0xC1 through 0xD0 (0xC0 + 1 up to 0xC0 + 16), listed
            // under a name that starts with 0x.
            string appName = Store(Obj("cart:1", "a"), Obj("cart:2", "b"), Obj(Enumerable.Range(1, 16).Select(i => (byte)(0xc0 + i)).ToArray(), "c"));
            var notFound = new List<string>();
            string search = null;
            Ui.Run(() =>
            {
                AppItem app;
                var main = OpenLists(appName, out app);
                var objectList = Objects(main, app);
                var names = Names(objectList);
                var lv = Ui.Field<ListView>(objectList, "lvObjects");

                // Find ignores case: upper-case CART:2 selects cart:2, and further down the
                // lower-cased hex name selects the hex key.
                search = "CART:2";
                objectList.toolFind_Click(null, null);
                Assert.Equal("cart:2", lv.Items[lv.SelectedIndices[0]].Text);

                string hexName = names.Single(n => n.StartsWith("0x"));
                search = hexName.ToLower();
                objectList.toolFind_Click(null, null);
                Assert.Equal(hexName, lv.Items[lv.SelectedIndices[0]].Text);

                // cart:9 matches nothing, so the selection stays on the hex key and a not-found
                // message is recorded.
                search = "cart:9";
                objectList.toolFind_Click(null, null);
                Assert.Equal(hexName, lv.Items[lv.SelectedIndices[0]].Text);

                // This search has three hex digits after 0x, and the expected result is the
                // invalid-hex-key message rather than not-found.
                search = "0xC1C";
                objectList.toolFind_Click(null, null);
            }, f =>
            {
                var find = f as frmFind;
                // Each find dialog is filled with the current search text only once, with its Tag
                // marking it done, and then Find is clicked.
                if (find != null && find.Tag == null)
                {
                    find.Tag = search;
                    Ui.All(find).OfType<TextBox>().Single().Text = search;
                    Ui.Click(find, "Find");
                }
                string text = Ui.MessageText(f);
                if (text != null)
                {
                    // A message box is recorded as title and text, then closed; any find dialogs
                    // still open are cancelled so the find ends.
                    notFound.Add(f.Text + ": " + text);
                    Ui.Click(f, "OK");
                    foreach (var open in Application.OpenForms.OfType<frmFind>()) Ui.Click(open, "Cancel");
                }
            });
            // The list holds exactly two messages, because the successful searches show none.
            Assert.Equal(new[]
            {
                Properties.Resources.INFO_FIND_NO_OBJ_TITLE + ": " + string.Format(Properties.Resources.INFO_FIND_NO_OBJ, "cart:9"),
                Properties.Resources.PRODUCT_NAME + ": " + Properties.Resources.ERR_INVALID_HEX_KEY,
            }, notFound);
        }

        [Fact]
        public void SortsTheObjectsByAMetadataColumnAndByName()
        {
            // Value sizes of 3000, 1 and 9000 characters make the size order differ from the name
            // order.
            string appName = Store(Obj("b-mid", new string('x', 3000)), Obj("c-small", "x"), Obj("a-large", new string('x', 9000)));
            Ui.Run(() =>
            {
                AppItem app;
                var main = OpenLists(appName, out app);
                var objectList = Objects(main, app);
                Names(objectList);
                int counted = 0;
                // The counter tells the test when each click's sort has finished, since each wait
                // expects one more ObjectCountChanged.
                objectList.ObjectCountChanged += (s, e) => counted++;
                Func<string[]> order = () => Ui.Field<List<SortableSydavanKey>>(objectList, "_keyList").Select(k => k.StateServerKey.ToDisplayString()).ToArray();

                // The first click on column 1 sorts by size in ascending order: c-small (1), b-mid
                // (3000), a-large (9000). The second click reverses that order.
                Ui.Call(objectList, "lvObjects_ColumnClick", null, new ColumnClickEventArgs(1));
                Ui.WaitFor(() => counted == 1);
                Assert.Equal(new[] { "c-small", "b-mid", "a-large" }, order());

                Ui.Call(objectList, "lvObjects_ColumnClick", null, new ColumnClickEventArgs(1));
                Ui.WaitFor(() => counted == 2);
                Assert.Equal(new[] { "a-large", "b-mid", "c-small" }, order());

                // Column 0 sorts by name, and after the descending size sort it comes out
                // ascending: a-large, b-mid, c-small.
                Ui.Call(objectList, "lvObjects_ColumnClick", null, new ColumnClickEventArgs(0));
                Ui.WaitFor(() => counted == 3);
                Assert.Equal(new[] { "a-large", "b-mid", "c-small" }, order());
            });
        }

        [Fact]
        public void DeletesTheSelectedObjectAfterTheUserConfirms()
        {
            string appName = Store(Obj("cart:1", "a"), Obj("cart:2", "b"));
            var asked = new List<string>();
            Ui.Run(() =>
            {
                AppItem app;
                var main = OpenLists(appName, out app);
                var objectList = Objects(main, app);
                var names = Names(objectList);
                var lv = Ui.Field<ListView>(objectList, "lvObjects");
                // The key and the selected row are both taken at cart:2's position in the name
                // list.
                var key = Ui.Field<List<SortableSydavanKey>>(objectList, "_keyList")[Array.IndexOf(names, "cart:2")].StateServerKey;
                lv.SelectedIndices.Add(Array.IndexOf(names, "cart:2"));

                Ui.Call(objectList, "toolDeleteObject_Click", null, EventArgs.Empty);

                // The deletion takes effect at once: the row count drops, the store reports
                // NotFound, and a full refresh lists only cart:1.
                Assert.Equal(1, lv.VirtualListSize);
                Assert.Equal(StateServerResult.NotFound, DataAccessor.CreateDataAccessor(key, false).Read().Status);
                objectList.RefreshList();
                Assert.Equal(new[] { "cart:1" }, Names(objectList));
            }, f =>
            {
                string text = Ui.MessageText(f);
                // Each distinct message is answered Yes only the first time, so asked ends up
                // holding the single confirmation.
                if (text != null && !asked.Contains(text))
                {
                    asked.Add(text);
                    Ui.Click(f, "Yes");
                }
            });
            Assert.Equal(new[] { Properties.Resources.WARN_CONFIRM_DELETE }, asked);
        }

        [Fact]
        public void ExportsTheObjectListWithItsMetadataToAFile()
        {
            string appName = Store(Obj("cart:1", "a"), Obj("cart:2", new string('x', 5000)));
            string file = Path.Combine(Path.GetTempPath(), appName + ".txt");
            Ui.Run(() =>
            {
                AppItem app;
                var main = OpenLists(appName, out app);
                var objectList = Objects(main, app);
                int counted = 0;
                objectList.ObjectCountChanged += (s, e) => counted++;
                Ui.Call(objectList, "exportToFileToolStripMenuItem_Click", null, EventArgs.Empty);
                // The export ends with one ObjectCountChanged, which the test waits for before
                // reading the file.
                Ui.WaitFor(() => counted == 1);
            }, f =>
            {
                // This picks the save dialog's editable file-name box; the exact ComboBox type
                // check rules out subclasses, and Tag stops the file name being entered twice.
                var name = Ui.All(f).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null || f.Tag != null) return;
                f.Tag = file;
                name.Text = file;
                Ui.Click(f, "Save");
            });
            var lines = File.ReadAllLines(file);
            File.Delete(file);
            // The file holds a header line plus one line per object.
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("\"Object ID\",\"Size (KB)\",", lines[0]);
            var cart2 = lines.Single(l => l.StartsWith("\"cart:2\","));
            // Splitting on the quote-comma-quote separator gives 14 fields, so each exported line
            // has 14 columns.
            Assert.Equal(14, cart2.Split(new[] { "\",\"" }, StringSplitOptions.None).Length);
            // For the 5000-character value the expected size is 4-point-something KB; 5000 / 1024
            // ≈ 4.88.
            Assert.StartsWith("\"cart:2\",\"4.", cart2);
        }

        [Fact]
        public void StartsWithItsSwitchesAndShowsTheLicenceServersAnswer()
        {
            var messages = new List<string>();
            var answered = new HashSet<Form>();
            // Main is private and static, so it is found by reflection and invoked with an
            // argument array, as from the command line.
            var main = typeof(frmMain).Assembly.GetType("DotNetBrowser.Program").GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            Action<Form> answer = f =>
            {
                string text = Ui.MessageText(f);
                // answered keeps the same message box from being recorded twice.
                if (text == null || !answered.Add(f)) return;
                messages.Add(text);
                Ui.Click(f, "OK");
            };

            // Both a / and a - prefix are accepted, and so is mixed case. /fullerrors turns on
            // full errors, -MultiThreaded forces multi-threading, and the only message is the
            // not-licensed warning.
            Ui.Run(() => main.Invoke(null, new object[] { new[] { "/fullerrors", "-MultiThreaded" } }), answer);
            Assert.Equal(new[] { Properties.Resources.WARN_NOT_LICENSED }, messages);
            Assert.True(Program.ShowFullErrors);
            Assert.Equal(ThreadingMode.ForceMulti, Program.ThreadingMode);

            new Config { WindowWidth = 777 }.Save();
            Assert.Equal(777, Config.Load().WindowWidth);
            // /reset returns the saved width of 777 to the default of 1024, and /singlethreaded
            // forces single-threading.
            Ui.Run(() => main.Invoke(null, new object[] { new[] { "/reset", "/singlethreaded" } }), answer);
            Assert.Equal(1024, Config.Load().WindowWidth);
            Assert.Equal(ThreadingMode.ForceSingle, Program.ThreadingMode);

            Config.Reset();
            Ui.Run(() => main.Invoke(null, new object[] { new[] { "/reset" } }), answer);
            // The two reset runs bring the total to three messages.
            Assert.Equal(3, messages.Count);
        }

        [Fact]
        public void SaysSoWhenTheServiceGoesOffline()
        {
            string appName = Store(Obj("cart:1", "a"));
            var messages = new List<string>();
            // The current value is kept so the finally block can restore it; restoring null
            // removes the variable.
            string port = Environment.GetEnvironmentVariable("SVCCLI_SERVER_PORT");
            Ui.Run(() =>
            {
                AppItem app;
                var main = OpenLists(appName, out app);
                var objectList = Objects(main, app);
                var key = Ui.Field<List<SortableSydavanKey>>(objectList, "_keyList")[0].StateServerKey;
                var pane = new ObjectPane();
                // Pointing the service port at 1 makes the pane report the service as offline.
                Environment.SetEnvironmentVariable("SVCCLI_SERVER_PORT", "1");
                try
                {
                    System.Threading.Thread.Sleep(1100); // the service is checked at most once a second
                    pane.OnSelected(key);
                    Assert.Contains("offline", Ui.Field<TextBox>(pane, "txtError").Text);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("SVCCLI_SERVER_PORT", port);
                    // The second wait, after restoring, lets the next once-a-second check find the
                    // service again before later tests run.
                    System.Threading.Thread.Sleep(1100);
                }
            }, f =>
            {
                string text = Ui.MessageText(f);
                // Tag marks a message box that is already recorded, so each box is counted and
                // closed once.
                if (text == null || f.Tag != null) return;
                f.Tag = text;
                messages.Add(text);
                Ui.Click(f, "OK");
            });
            // Besides the pane's error text, the offline case shows the no-service warning exactly
            // once.
            Assert.Equal(new[] { Properties.Resources.WARN_NO_SYDAVAN_SERVICE }, messages);
        }
    }
}
