// Stand-in for the language-model chat-completions service that the web service's AI assistant
// (Aldator.Modules.WebService.Api) calls. The real service can't be had here. This one listens on 127.0.0.1, keeps every
// request it is sent, and answers a chat completion with the text of the last user message, so the
// caller gets back what it sent. A request without a bearer key is refused (401).
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LlmChat;

public sealed class Server : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly List<JsonNode> _requests = new();

    public int Port { get; }

    /// <summary>The request bodies received, oldest first.</summary>
    public IReadOnlyList<JsonNode> Requests { get { lock (_requests) return _requests.ToList(); } }

    /// <summary>The chat-completions URL to give the caller.</summary>
    public string Url => $"http://127.0.0.1:{Port}/v1/chat/completions";

    private Server(int port)
    {
        Port = port;
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        _ = Task.Run(LoopAsync);
    }

    /// <summary>Starts on the port, or on a free one when it is 0.</summary>
    public static Server Start(int port)
    {
        if (port != 0) return new Server(port);
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int free = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return new Server(free);
    }

    private async Task LoopAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { await AnswerAsync(context); }
            catch (Exception) { context.Response.Abort(); }
        }
    }

    private async Task AnswerAsync(HttpListenerContext context)
    {
        var response = context.Response;
        string? auth = context.Request.Headers["Authorization"];
        if (context.Request.HttpMethod != "POST" || !context.Request.Url!.AbsolutePath.EndsWith("/chat/completions"))
        {
            response.StatusCode = 404;
        }
        else if (string.IsNullOrWhiteSpace(auth) || !auth.StartsWith("Bearer ") || auth.Length <= 7)
        {
            response.StatusCode = 401;
        }
        else
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            var request = JsonNode.Parse(await reader.ReadToEndAsync())!;
            lock (_requests) _requests.Add(request);
            string content = request["messages"]!.AsArray().LastOrDefault(m => (string?)m!["role"] == "user")?["content"]?.GetValue<string>() ?? string.Empty;
            var answer = new JsonObject
            {
                ["id"] = "chatcmpl-" + Guid.NewGuid().ToString("N"),
                ["object"] = "chat.completion",
                ["model"] = (string?)request["model"],
                ["choices"] = new JsonArray(new JsonObject
                {
                    ["index"] = 0,
                    ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = content },
                    ["finish_reason"] = "stop"
                })
            };
            byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
            response.ContentType = "application/json";
            await response.OutputStream.WriteAsync(body);
        }
        response.Close();
    }

    public void Dispose() => _listener.Close();

    public static void Main(string[] args)
    {
        using var server = Start(args.Length > 0 ? int.Parse(args[0]) : 0);
        Console.WriteLine($"LlmChat listening on {server.Url}");
        Thread.Sleep(Timeout.Infinite);
    }
}
