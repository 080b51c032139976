// Puts one object into the grid (the StateServer stand-in on 127.0.0.1:<port>) and shows it in the
// browser's object pane: its grid info, the deserialized object tree and its bytes.
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using Aldator.Browser.UserControls;
using Aldator.Client;

static class Program
{
    /// <summary>
    /// Windows Forms needs the main thread in a single-threaded apartment.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // Without an argument the grid is reached on port 721; a non-numeric argument makes
        // int.Parse throw.
        int port = args.Length > 0 ? int.Parse(args[0]) : 721;
        var conn = GridConnection.Connect("bootstrapGateways=127.0.0.1:" + port);
        var cache = new CacheBuilder<string, Hashtable>("ExampleOrders", conn)
            .SetSerialization((v, s) => new BinaryFormatter().Serialize(s, v), s => (Hashtable)new BinaryFormatter().Deserialize(s))
            .Build();
        var order = new Hashtable { ["Customer"] = "Contoso", ["Quantity"] = 12, ["Items"] = new[] { "bolt", "nut" } };
        cache.AddOrUpdate("order-1", order);

        byte[] bytes;
        // The order is serialized once more with the same formatter only to fill Size with the
        // length of the bytes the cache was given.
        using (var ms = new MemoryStream()) { new BinaryFormatter().Serialize(ms, order); bytes = ms.ToArray(); }
        var item = new ObjectListItem
        {
            ID = "order-1",
            ObjectKey = new ObjectKey(cache.Id, Encoding.UTF8.GetBytes("order-1")),
            Size = bytes.Length,
            CreateTime = DateTime.Now,
            UpdateTime = DateTime.Now,
        };

        Application.EnableVisualStyles();
        var form = new Form { Text = "Object pane: ExampleOrders/order-1", Width = 620, Height = 820 };
        var pane = new ObjectPane { Dock = DockStyle.Fill, GridConnection = conn };
        form.Controls.Add(pane);
        // The item is loaded after the form first appears, and the pane reads it through the
        // connection set above.
        form.Shown += async (s, e) => await pane.OnSelectedAsync(item);
        Application.Run(form);
    }
}
