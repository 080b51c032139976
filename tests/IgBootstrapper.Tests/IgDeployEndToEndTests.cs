/*
 * Deploys an invocation grid through InvocationGridManager against an in-process Server that knows
 * the bootstrapper's path. The deploy therefore runs IgBootstrapper, which starts IgWorker for a
 * preinstalled folder. The test then calls the worker's echo handler with InvokeOnce until a call
 * completes, and checks the reply and that exactly one worker pid is recorded. The finally block
 * stops the IG and deletes the folder even when an assertion fails.
 */
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using StateServer;
using Xunit;

namespace IgBootstrapper.Tests;

/// <summary>
/// An invocation grid deployed through the client SDK: the grid stand-in runs the IG bootstrapper, which
/// starts the worker; the worker joins the IG and answers its invoke-once calls.
/// </summary>
public sealed class IgDeployEndToEndTests
{
    [Fact]
    public void PreinstalledIgDeployedThroughTheSdkGetsItsWorkerStartedAndAnswers()
    {
        // Unlike IgBootstrapperTests, the bootstrapper path is set here, so starting an IG runs
        // the bootstrapper.
        using var server = Server.Start(0, Path.Combine(AppContext.BaseDirectory, "IgBootstrapper.dll"));
        string folder = "e2e-" + Guid.NewGuid().ToString("N");
        string preinstalled = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "aldator", "preinstalled-ig", folder);
        // The folder stays empty because the worker command below names IgWorker.dll by its full
        // path.
        Directory.CreateDirectory(preinstalled);
        string igName = "__test_ig_" + folder;
        var conn = GridConnection.Connect($"bootstrapGateways=127.0.0.1:{server.Port}");
        try
        {
            // "started" is the startup parameter that the worker places between the IG name and
            // the payload in its reply.
            InvocationGridManager.StartPreinstalledIG(conn, igName, "dotnet", Path.Combine(AppContext.BaseDirectory, "IgWorker.dll"),
                folder, Encoding.UTF8.GetBytes("started"));

            InvokeResponse response = null!;
            var deadline = DateTime.UtcNow.AddSeconds(60);
            // Retries every 500 ms for up to 60 seconds, since the worker needs time to start and
            // join before a call completes. Each call waits up to 10 seconds.
            do
            {
                Thread.Sleep(500);
                response = conn.InvokeOnce(igName, "echo", Encoding.UTF8.GetBytes("ping"), TimeSpan.FromSeconds(10));
            }
            while (response.Result != ServerResult.InvokeCompleted && DateTime.UtcNow < deadline);

            Assert.Equal(ServerResult.InvokeCompleted, response.Result);
            // The expected reply for payload "ping" is the IG name, the startup text and the
            // payload joined by '|'.
            Assert.Equal($"{igName}|started|ping", Encoding.UTF8.GetString(response.ResultObject));
            lock (server.Grid.Sync)
                Assert.Single(server.Grid.InvocationGrids[igName.ToInvocationGridId()].WorkerPids);
        }
        finally
        {
            InvocationGridManager.StopIG(conn, igName);
            Directory.Delete(preinstalled, true);
        }
    }
}
