// Stand-in for the in-memory data grid server: host-level answers of the native service library and
// the client (hosts, partition map, service log) and the licence server's answer.
using System.Linq;
using GridWire;

namespace StateServer.Commands
{
    internal static class HostCommands
    {
        /// <summary>HOSTS → OK address...: the grid's hosts (this machine only).</summary>
        [Command("HOSTS")]
        static string Hosts(Session s, string[] a) => Wire.Join("OK", Wire.B64("127.0.0.1"));

        /// <summary>REGIONMAP → OK address×1024: each partition's host as an IPv4 number (127.0.0.1 = 2130706433).</summary>
        [Command("REGIONMAP")]
        static string RegionMap(Session s, string[] a) =>
            Wire.Join(new[] { "OK" }.Concat(Enumerable.Repeat("2130706433", Wire.PartitionCount)).ToArray());

        /// <summary>LOG message → OK: appends to the service log (and the server's output).</summary>
        [Command("LOG")]
        static string Log(Session s, string[] a)
        {
            s.Grid.Log(Wire.Text(a[0]));
            return "OK";
        }

        /// <summary>LICENCE feature → Refused: licence-gated features (GeoServer, management pack, ...) get the licence server's answer.</summary>
        [Command("LICENCE")]
        static string Licence(Session s, string[] a) => "Refused";
    }
}
