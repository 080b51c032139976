/*
 * Tests how hosted modules dispatch work on an in-process Grid. API calls reach AccountApi methods
 * by operation id, each with its own locking and not-found behaviour. Messages posted to the
 * Counters module go through CounterProcessor, whose result decides whether the object is stored,
 * reset or removed. The processor's new-object policy decides when a new counter expires.
 */
using Aldator.Client;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Xunit;
using ExpirationType = Aldator.Modules.Abstractions.ExpirationType;

namespace Aldator.Modules.Hosting.Tests;

public class Counter
{
    public int Count { get; set; }
}

public class CounterProcessor : MessageProcessor<Counter>
{
    /// <summary>
    /// A message's first byte is either added to the count or, when it is 0, deletes the object and
    /// stops processing of that batch.
    /// </summary>
    public override Task<ProcessingResult> ProcessMessageAsync(MessageProcessingContext<Counter> context, Counter counter, byte[] message)
    {
        if (message[0] == 0) return Task.FromResult(ProcessingResult.DeleteObjectAndAbortProcessing);
        counter.Count += message[0];
        return Task.FromResult(ProcessingResult.Success);
    }

    /// <summary>
    /// Builds the empty counter that a message for an unknown id starts from.
    /// </summary>
    public override Counter CreateObject(string moduleName, string objectId) => new();

    /// <summary>
    /// Ids starting with "short" get a one-second absolute expiry; all others get the default
    /// policy. The expiry test relies on this difference.
    /// </summary>
    public override NewObjectPolicy GetNewObjectPolicy(string moduleName, string objectId, Counter newObject) =>
        objectId.StartsWith("short") ? new NewObjectPolicy { Expiration = TimeSpan.FromSeconds(1), ExpirationType = ExpirationType.Absolute } : new NewObjectPolicy();
}

public class Account
{
    public int Balance { get; set; }
}

public class AccountApi : ApiProcessor<Account>
{
    /// <summary>
    /// Creates the account if it is missing, adds the payload's first byte and returns the balance
    /// as one byte; the byte cast wraps above 255, so a balance of 300 would come back as 44.
    /// </summary>
    [SydavanApiMethod(OperationId = "deposit", LockingMode = ApiProcessorLockingMode.Exclusive, ObjNotFoundBehavior = ObjNotFoundBehavior.Create)]
    public Task<InvokeResult> DepositAsync(ApiProcessingContext<Account> context, Account account, byte[] payload)
    {
        account.Balance += payload[0];
        return Task.FromResult(new InvokeResult { ProcessingResult = ProcessingResult.Success, ResultBytes = [(byte)account.Balance] });
    }

    /// <summary>
    /// Always returns Failure; the test expects such a call not to complete and the account to stay
    /// usable afterwards.
    /// </summary>
    [SydavanApiMethod(OperationId = "audit", LockingMode = ApiProcessorLockingMode.Exclusive)]
    public Task<InvokeResult> AuditAsync(ApiProcessingContext<Account> context, Account account, byte[] payload) =>
        Task.FromResult(new InvokeResult { ProcessingResult = ProcessingResult.Failure });

    /// <summary>
    /// With no OperationId and no create-on-missing setting, a call for an absent account reports
    /// ObjectNotFound. NoChanges returns the balance without writing the object.
    /// </summary>
    [SydavanApiMethod]
    public Task<InvokeResult> BalanceAsync(ApiProcessingContext<Account> context, Account account, byte[] payload) =>
        Task.FromResult(new InvokeResult { ProcessingResult = ProcessingResult.NoChanges, ResultBytes = [(byte)account.Balance] });

    public override Account CreateObject(string moduleName, string objectId) => new();
}

public class ModuleDispatchTests
{
    /// <summary>
    /// Wraps the id and optional payload in an SMI request, asserts the invocation completed, and
    /// returns the parsed response so callers can check its status or payload.
    /// </summary>
    static async Task<SmiResponsePayload> InvokeAsync(Cache<string, Account> cache, string id, string operation, byte[]? payload = null)
    {
        var response = await cache.SingleObjectInvokeAsync(id, operation, new SmiRequestPayload { StringKey = id, Payload = payload }.ToBytes());
        Assert.Equal(ServerResult.InvokeCompleted, response.Result);
        return SmiResponsePayload.ParseSmiResponsePayload(response.ResultObject);
    }

    [Fact]
    public async Task ApiCallsAreDispatchedByOperationIdWithTheirNotFoundBehaviour()
    {
        using var grid = new Grid();
        grid.CreatePackage().AddApiModule<Account, AccountApi>("Accounts");
        var cache = grid.Cache<Account>("Accounts");

        // "deposit" creates a missing account; "Balance" (named after its method) does not.
        Assert.Equal(SmiResponseStatus.ObjectNotFound, (await InvokeAsync(cache, "a1", "Balance")).ResponseStatus);
        // 0 + 5 = 5, then 5 + 3 = 8, and a Balance call still reads 8.
        Assert.Equal(new byte[] { 5 }, (await InvokeAsync(cache, "a1", "deposit", [5])).Payload);
        Assert.Equal(new byte[] { 8 }, (await InvokeAsync(cache, "a1", "deposit", [3])).Payload);
        Assert.Equal(new byte[] { 8 }, (await InvokeAsync(cache, "a1", "Balance")).Payload);
        Assert.Equal(8, (await cache.ReadAsync("a1")).Value.Balance);
        Assert.Equal(SmiResponseStatus.UnknownOperation, (await InvokeAsync(cache, "a1", "withdraw", [1])).ResponseStatus);

        // An exclusive operation whose result the lock mode does not support fails, and leaves the account unlocked.
        Assert.NotEqual(ServerResult.InvokeCompleted, (await cache.SingleObjectInvokeAsync("a1", "audit", new SmiRequestPayload { StringKey = "a1" }.ToBytes())).Result);
        // 8 + 1 = 9: the failed audit left the balance unchanged and did not keep the account
        // locked.
        Assert.Equal(new byte[] { 9 }, (await InvokeAsync(cache, "a1", "deposit", [1])).Payload);
    }

    [Fact]
    public async Task PostedMessagesReachTheMessageModuleAndItsResultDecidesTheObject()
    {
        using var grid = new Grid();
        grid.CreatePackage().AddMsgModule<Counter, CounterProcessor>("Counters");
        var sender = new MessageSender(grid.Connection);
        var cache = grid.Cache<Counter>("Counters");

        // 2 + 3 = 5 from the first batch, then + 4 = 9.
        await sender.SendToMessageModuleAsync("Counters", "c1", [[2], [3]]);
        await sender.SendToMessageModuleAsync("Counters", "c1", [[4]]);
        Assert.Equal(9, (await cache.ReadAsync("c1")).Value.Count);

        // A delete before the last message starts the object afresh; on the last message it removes the object.
        await sender.SendToMessageModuleAsync("Counters", "c1", [[0], [7]]);
        // [0] deletes the counter of 9, and [7] starts a new counter at 7.
        Assert.Equal(7, (await cache.ReadAsync("c1")).Value.Count);
        await sender.SendToMessageModuleAsync("Counters", "c1", [[1], [0]]);
        // [1] would make it 8, but the final [0] removes it.
        Assert.Equal(ServerResult.NotFound, (await cache.ReadAsync("c1")).Result);
    }

    [Fact]
    public async Task ANewObjectExpiresByThePolicyItsProcessorGives()
    {
        using var grid = new Grid();
        grid.CreatePackage().AddMsgModule<Counter, CounterProcessor>("Counters");
        var sender = new MessageSender(grid.Connection);
        var cache = grid.Cache<Counter>("Counters");

        await sender.SendToMessageModuleAsync("Counters", "short-1", [[1]]);
        await sender.SendToMessageModuleAsync("Counters", "long-1", [[1]]);
        // Straight after creation both counters exist; only short-1 was given the expiry.
        Assert.Equal(ServerResult.Retrieved, (await cache.ReadAsync("short-1")).Result);

        // Waits at most 5 seconds for the one-second expiry, then confirms long-1 is still
        // present.
        Assert.True(await Grid.EventuallyAsync(async () => (await cache.ReadAsync("short-1")).Result == ServerResult.NotFound, 5));
        Assert.Equal(ServerResult.Retrieved, (await cache.ReadAsync("long-1")).Result);
    }
}
