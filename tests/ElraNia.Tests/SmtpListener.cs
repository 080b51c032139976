/*
 * Answers the SMTP conversation of any client that connects and keeps each mail's DATA text. The
 * constructor starts listening on a system-chosen loopback port and starts AcceptLoop, which hands
 * each connection to Serve on its own task. Serve replies to every command and adds the collected
 * DATA to Mails, which tests drain with TryTake. Nothing stops the loop, so it runs as long as the
 * test process.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ElraNia.Tests
{
    /// <summary>A minimal SMTP server on 127.0.0.1 that keeps the DATA of every mail it receives.</summary>
    sealed class SmtpListener
    {
        /// <summary>
        /// Port 0 makes the system assign a free port; Port reads the assigned one back once
        /// listening has started.
        /// </summary>
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// A BlockingCollection lets a test wait, with a timeout, for a mail that Serve adds from
        /// another task.
        /// </summary>
        public readonly BlockingCollection<string> Mails = new BlockingCollection<string>();

        public SmtpListener()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        async Task AcceptLoop()
        {
            while (true)
            {
                var client = await _listener.AcceptTcpClientAsync();
                // The task is discarded so the loop goes back to accepting at once; several
                // clients can be served at the same time.
                _ = Task.Run(() => Serve(client));
            }
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                await writer.WriteLineAsync("220 localhost ready");
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    // Only the first word picks the reply, so arguments such as the address after
                    // MAIL FROM or RCPT TO are ignored.
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "EHLO" || verb == "HELO") await writer.WriteLineAsync("250 localhost");
                    else if (verb == "DATA")
                    {
                        await writer.WriteLineAsync("354 go ahead");
                        var data = new StringBuilder();
                        // Keeps every line up to the lone "." that ends DATA, appending a new line
                        // after each one; the "." itself is not stored.
                        while ((line = await reader.ReadLineAsync()) != null && line != ".")
                            data.AppendLine(line);
                        Mails.Add(data.ToString());
                        await writer.WriteLineAsync("250 queued");
                    }
                    else if (verb == "QUIT") { await writer.WriteLineAsync("221 bye"); return; }
                    else await writer.WriteLineAsync("250 ok");
                }
            }
        }
    }
}
