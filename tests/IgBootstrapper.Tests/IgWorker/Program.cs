// A minimal invocation-grid worker, hosted like the suite's IG workers (InvocationGridService and an
// IInvocationGridStartup): its "echo" invoke-once handler answers "<IG name>|<startup text>|<payload>".
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Client.MethodInvocation;
using Aldator.InvocationGrid.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

var builder = Host.CreateApplicationBuilder(args);
builder.Services.AddSingleton(GridConnection.Connect("bootstrapGateways=127.0.0.1"));
builder.Services.AddHostedService<InvocationGridService>();
builder.Services.AddSingleton<IInvocationGridStartup, EchoStartup>();
// Run blocks until the host shuts down, which keeps the worker process alive.
builder.Build().Run();

class EchoStartup : IInvocationGridStartup
{
    /// <summary>
    /// Registers the handler under the id derived from the IG name, the same derivation the tests
    /// use for their records. The prefix is fixed once here, so every call returns
    /// "&lt;name&gt;|&lt;startup text&gt;|" followed by its payload.
    /// </summary>
    public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName) =>
        ServiceEvents.SetInvokeOnceHandler(igName.ToInvocationGridId(), "echo",
            new EchoHandler(gridConnection, logger, igName + "|" + Encoding.UTF8.GetString(startupParam) + "|"));
}

class EchoHandler(GridConnection conn, ILogger logger, string prefix) : InvokeOnceHandler(conn, logger)
{
    /// <summary>
    /// Decodes the payload as UTF-8 and appends it to the prefix. For example, "ping" sent to IG
    /// "x" started with "started" gives "x|started|ping".
    /// </summary>
    public override byte[] Evaluate(byte[] param) => Encoding.UTF8.GetBytes(prefix + Encoding.UTF8.GetString(param));
    /// <summary>
    /// Keeps the first result and drops the second.
    /// </summary>
    public override byte[] Merge(byte[] result1, byte[] result2) => result1;
}
