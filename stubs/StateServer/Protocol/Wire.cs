// Stand-in for the data grid's wire protocol (see stubs/StateServer/PROTOCOL.md): one text line a
// request and one a reply, tokens split by single spaces, values in base64, "-" for an empty value.
// The same file is compiled into the StateServer stand-in and into the client stand-ins.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GridWire
{
    internal static class Wire
    {
        public const int DefaultPort = 721;
        public const int PartitionCount = 1024;

        public static string B64(byte[] value) => value == null || value.Length == 0 ? "-" : Convert.ToBase64String(value);
        public static string B64(string value) => value == null || value.Length == 0 ? "-" : Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        public static byte[] Bytes(string token) => token == null || token == "-" ? new byte[0] : Convert.FromBase64String(token);
        public static string Text(string token) => token == null || token == "-" ? "" : Encoding.UTF8.GetString(Convert.FromBase64String(token));
        public static string[] Split(string line) => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        public static string Join(params string[] tokens) => string.Join(" ", tokens);
    }

    /// <summary>One TCP connection to the grid stand-in: a request line out, a reply line back.</summary>
    internal sealed class WireConnection : IDisposable
    {
        readonly TcpClient _tcp;
        readonly StreamReader _reader;
        readonly StreamWriter _writer;

        public WireConnection(string host, int port)
        {
            _tcp = new TcpClient(AddressFamily.InterNetwork) { NoDelay = true };
            _tcp.Connect(host, port);
            var stream = _tcp.GetStream();
            _reader = new StreamReader(stream, new UTF8Encoding(false));
            _writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
        }

        public string[] Call(params string[] tokens)
        {
            _writer.WriteLine(Wire.Join(tokens));
            return Wire.Split(_reader.ReadLine() ?? throw new IOException("The grid server closed the connection."));
        }

        public async Task<string[]> CallAsync(params string[] tokens)
        {
            await _writer.WriteLineAsync(Wire.Join(tokens)).ConfigureAwait(false);
            string line = await _reader.ReadLineAsync().ConfigureAwait(false);
            return Wire.Split(line ?? throw new IOException("The grid server closed the connection."));
        }

        public void Send(string line) { lock (_writer) _writer.WriteLine(line); }
        public string ReadLine() => _reader.ReadLine();

        public void Dispose() => _tcp.Dispose();
    }
}
