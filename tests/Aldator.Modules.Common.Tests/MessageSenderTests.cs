/*
 * Tests MessageSender and RetrainingDataManager against a grid server started in this process.
 * Handlers are registered on named caches so each test can observe what a send delivers. One Grid
 * fixture is shared by the whole class through IClassFixture, and each test uses a different cache
 * name. Every test registers its handler before it awaits the send, then asserts either on what
 * was received or on the AldatorModuleException the send threw.
 */
using System.Collections.Concurrent;
using System.Text;
using Aldator.Client;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.Common.Tests;

/// <summary>Runs against the grid stand-in (stubs/StateServer), started in this process on a free port.</summary>
public sealed class Grid : IDisposable
{
    /// <summary>
    /// Start(0) lets the server take a free port, and the port it chose is read back from Port.
    /// </summary>
    private readonly StateServer.Server _server = StateServer.Server.Start(0);

    public Grid()
    {
        // The connection string needs the port the server actually took. Field initializers run
        // before the constructor body, so _server already exists here.
        ConnectionString = $"bootstrapGateways=127.0.0.1:{_server.Port}";
        Connection = GridConnection.Connect(ConnectionString);
    }

    public string ConnectionString { get; }

    public GridConnection Connection { get; }

    public void Dispose() => _server.Dispose();
}

public class MessageSenderTests : IClassFixture<Grid>
{
    private readonly Grid _grid;

    public MessageSenderTests(Grid grid) => _grid = grid;

    [Fact]
    public async Task MessagesReachTheModuleAsOneListWithTheirTarget()
    {
        // A concurrent queue lets the handler enqueue from whatever thread delivers the event.
        var received = new ConcurrentQueue<(string? Key, MessageModuleEventInfo Info, MessageList List)>();
        var moduleCache = new CacheBuilder<string, byte[]>("Pumps", _grid.Connection).Build();
        ServiceEvents.SetPostedEventHandler(moduleCache, (key, payload) =>
        {
            // Each posted event carries JSON event info and a payload. Both are parsed so the test
            // can check the target and the messages. The ! asserts that FromJsonString returned
            // non-null.
            received.Enqueue((key, MessageModuleEventInfo.FromJsonString(payload.EventInfo)!, MessageList.ParsePostEventPayload(payload.Bytes)));
            return Task.CompletedTask;
        });

        // Two messages go out in one call, and the test expects them to arrive together.
        await new MessageSender(_grid.Connection).SendToMessageModuleAsync("Pumps", "p1",
            new[] { Encoding.UTF8.GetBytes("one"), Encoding.UTF8.GetBytes("two") });

        // Assert.Single proves the two messages made one posted event, not one per message. That
        // event has key "p1", module "Pumps", target "p1", and messages "one" then "two".
        var (key, info, list) = Assert.Single(received);
        Assert.Equal(("p1", "Pumps", "p1"), (key, info.TargetModuleName, info.TargetId));
        Assert.Equal(MessageType.Message, list.MessageType);
        Assert.Equal(new[] { "one", "two" }, list.Messages.Select(Encoding.UTF8.GetString));
    }

    [Fact]
    public async Task AFailingReceiver_FailsTheSend()
    {
        var moduleCache = new CacheBuilder<string, byte[]>("Valves", _grid.Connection).Build();
        // The handler throws at once instead of returning a faulted task.
        ServiceEvents.SetPostedEventHandler(moduleCache, (_, _) => throw new InvalidOperationException("valve jammed"));

        // The receiver's exception text must surface in the message of the AldatorModuleException.
        var error = await Assert.ThrowsAsync<AldatorModuleException>(() =>
            new MessageSender(_grid.Connection).SendToMessageModuleAsync("Valves", "v1", new[] { new byte[] { 1 } }));
        Assert.Contains("valve jammed", error.Message);
    }

    [Fact]
    public async Task AVerbIsInvokedOnTheTwinAndItsRefusalIsRaised()
    {
        var twins = new CacheBuilder<string, byte[]>("Boilers", _grid.Connection).Build();
        // The handler answers Success only when the operation id is "create\t0", the request key
        // equals the cache key, and the payload starts with 7. Any other request gets
        // ObjectAlreadyExists.
        ServiceEvents.SetSingleObjectInvokeAsyncHandler(twins, (string key, SingleObjectInvokeArgs args) =>
        {
            var request = SmiRequestPayload.ParseSmiRequestPayload(args.Bytes);
            var status = args.OperationId == "create\t0" && request.StringKey == key && request.Payload![0] == 7
                ? SmiResponseStatus.Success
                : SmiResponseStatus.ObjectAlreadyExists;
            return Task.FromResult(new SmiResponsePayload { ResponseStatus = status }.ToBytes());
        });
        var sender = new MessageSender(_grid.Connection);

        // The first call sends 7 with argument 0 and succeeds. The second sends 8, gets
        // ObjectAlreadyExists, and SendDTVerbAsync raises an error naming that status.
        await sender.SendDTVerbAsync("Boilers", "b1", "create", new byte[] { 7 }, 0);
        var error = await Assert.ThrowsAsync<AldatorModuleException>(() => sender.SendDTVerbAsync("Boilers", "b1", "create", new byte[] { 8 }, 0));
        Assert.Contains(nameof(SmiResponseStatus.ObjectAlreadyExists), error.Message);
    }

    [Fact]
    public async Task RetrainingData_IsKeptInTheGridPerAlgorithm()
    {
        // This manager is built from the connection string, not from the shared connection.
        var manager = new RetrainingDataManager(_grid.ConnectionString, NullLogger.Instance);
        var before = DateTimeOffset.UtcNow.AddMinutes(-1);
        // Only the first record is given a timestamp, five minutes before `before`. The test
        // expects the second record to count as newer than `before`.
        await manager.AddDataAsync("Pump", "fastTree", new RetrainingData { Values = new[] { 1f, 2f }, IsAnomaly = true, Timestamp = before.AddMinutes(-5) });
        await manager.AddDataAsync("Pump", "fastTree", new RetrainingData { Values = new[] { 3f, 4f } });
        await manager.AddDataAsync("Pump", "lightGbm", new RetrainingData { Values = new[] { 5f } });

        // A second manager reads the data back, so it must come from the grid and not from the
        // first instance. The lightGbm record stays out because data is kept per algorithm.
        var all = await new RetrainingDataManager(_grid.ConnectionString, NullLogger.Instance).GetDataAsync("Pump", "fastTree");
        Assert.Equal(new[] { true, false }, all.Select(d => d.IsAnomaly));
        // With a since-time, only the newer fastTree record [3, 4] is returned.
        Assert.Equal(new[] { 3f, 4f }, Assert.Single(await manager.GetDataAsync("Pump", "fastTree", before)).Values);
    }
}
