// Stand-in for Debian's xsp4 web server, whose 4.2 build does not load on Debian's Mono 6.8 (it
// needs TLS types that Mono.Security no longer has). It hosts one ASP.NET site folder in System.Web
// (ApplicationHost, so the site's web.config and bin/ load as under xsp4) and answers HTTP on
// 127.0.0.1. Usage: mono AspNetHost.exe <site folder> <port>; the site's bin/ must hold AspNetHost.exe.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace AspNetHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Takes the site folder and port as two bare arguments, where xsp4 takes named options
            // such as --root and --port; any other argument count prints the usage and exits with
            // 2.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: AspNetHost.exe <site folder> <port>");
                return 2;
            }
            string site = Path.GetFullPath(args[0]);
            var host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
            var listener = new HttpListener();
            // Binds the loopback address only, whereas xsp4 listens on every address unless its
            // --address option narrows it.
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[1]) + "/");
            listener.Start();
            Console.WriteLine("AspNetHost serving " + site + " on http://127.0.0.1:" + args[1] + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(host, context));
            }
        }

        private static void Serve(SiteHost host, HttpListenerContext context)
        {
            HttpListenerRequest req = context.Request;
            try
            {
                var headers = new List<string>();
                foreach (string name in req.Headers.AllKeys) { headers.Add(name); headers.Add(req.Headers[name]); }
                byte[] body = new byte[0];
                if (req.HasEntityBody)
                {
                    var ms = new MemoryStream();
                    req.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                Reply reply = host.Process(req.HttpMethod, req.Url.AbsolutePath.TrimStart('/'), req.Url.Query.TrimStart('?'), headers.ToArray(), body);
                context.Response.StatusCode = reply.Status;
                for (int i = 0; i + 1 < reply.Headers.Length; i += 2)
                {
                    if (string.Equals(reply.Headers[i], "Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                    context.Response.AddHeader(reply.Headers[i], reply.Headers[i + 1]);
                }
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    [Serializable]
    public class Reply
    {
        public int Status = 200;
        public string[] Headers = new string[0];
        public byte[] Body = new byte[0];
    }

    /// <summary>Lives in the site's application domain and runs each request through HttpRuntime.</summary>
    public class SiteHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }

        public Reply Process(string verb, string page, string query, string[] headers, byte[] body)
        {
            var wr = new WorkerRequest(verb, page, query, headers, body);
            HttpRuntime.ProcessRequest(wr);
            wr.Done.WaitOne();
            return wr.Reply;
        }
    }

    internal class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string _verb;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly byte[] _body;
        private readonly List<string> _replyHeaders = new List<string>();
        private readonly MemoryStream _out = new MemoryStream();
        internal readonly Reply Reply = new Reply();
        internal readonly ManualResetEvent Done = new ManualResetEvent(false);

        public WorkerRequest(string verb, string page, string query, string[] headers, byte[] body)
            : base(page, query, TextWriter.Null)
        {
            _verb = verb;
            _body = body;
            for (int i = 0; i + 1 < headers.Length; i += 2) _headers[headers[i]] = headers[i + 1];
        }

        public override string GetHttpVerbName() { return _verb; }
        public override string GetKnownRequestHeader(int index) { return GetUnknownRequestHeader(GetKnownRequestHeaderName(index)); }

        public override string GetUnknownRequestHeader(string name)
        {
            string value;
            return _headers.TryGetValue(name, out value) ? value : null;
        }

        public override byte[] GetPreloadedEntityBody() { return _body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override void SendStatus(int statusCode, string statusDescription) { Reply.Status = statusCode; }
        public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }
        public override void SendUnknownResponseHeader(string name, string value) { _replyHeaders.Add(name); _replyHeaders.Add(value); }
        public override void SendResponseFromMemory(byte[] data, int length) { _out.Write(data, 0, length); }

        public override void EndOfRequest()
        {
            Reply.Headers = _replyHeaders.ToArray();
            Reply.Body = _out.ToArray();
            Done.Set();
        }
    }
}
