/*
 * Checks three parts of DigitalTwin.Common. Timer delegates must round-trip through JSON via
 * DelegateSerializationConverter. AtomicSimulationMsgCounters must keep its inbound and outbound
 * counters. DigitalTwinConfiguration must be readable from a stream. PumpTimers gives delegates of
 * three kinds (public static, instance and internal static), and each adds a different power of
 * ten to Pump.Ticks, so the final sum shows each one ran exactly once.
 */
using System.Text;
using System.Text.Json;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Common;
using Xunit;

namespace Aldator.Modules.DigitalTwin.Common.Tests;

public class Pump : DigitalTwinBase<Pump>
{
    public int Ticks { get; set; }
}

public class PumpTimers
{
    public static Task<ProcessingResult> OnTickStatic(string timerName, Pump instance, ProcessingContext<Pump> context)
    {
        instance.Ticks += 1;
        return Task.FromResult(ProcessingResult.Success);
    }

    public Task<ProcessingResult> OnTick(string timerName, Pump instance, ProcessingContext<Pump> context)
    {
        instance.Ticks += 10;
        return Task.FromResult(ProcessingResult.NoUpdate);
    }

    internal static Task<ProcessingResult> OnTickInternal(string timerName, Pump instance, ProcessingContext<Pump> context)
    {
        instance.Ticks += 100;
        return Task.FromResult(ProcessingResult.Success);
    }
}

public class Valve : DigitalTwinBase<Valve>
{
}

public class DigitalTwinCommonTests
{
    /// <summary>
    /// Wraps the handler in a property so the converter serializes a delegate-typed member, not a
    /// bare delegate.
    /// </summary>
    private sealed class TimerHolder<T> where T : DigitalTwinBase<T>, new()
    {
        public TimerAsyncHandler<T>? Handler { get; set; }
    }

    /// <summary>
    /// The converter is typed to the twin type, so options built for Valve read delegates only as
    /// Valve handlers.
    /// </summary>
    private static JsonSerializerOptions Options<T>() where T : DigitalTwinBase<T>, new() =>
        new() { Converters = { new DelegateSerializationConverter<T>() } };

    [Fact]
    public async Task TimerHandlers_SurviveAJsonRoundTrip()
    {
        var pump = new Pump();
        // The three handlers add 1, 10 and 100, so a total of 111 means each survived the round
        // trip and ran once.
        foreach (TimerAsyncHandler<Pump> handler in new TimerAsyncHandler<Pump>[] { PumpTimers.OnTickStatic, new PumpTimers().OnTick, PumpTimers.OnTickInternal })
        {
            var json = JsonSerializer.Serialize(new TimerHolder<Pump> { Handler = handler }, Options<Pump>());
            var back = JsonSerializer.Deserialize<TimerHolder<Pump>>(json, Options<Pump>())!;
            // The context is passed as null; these handlers never touch it.
            await back.Handler!("t", pump, null!);
        }
        Assert.Equal(111, pump.Ticks);
    }

    [Fact]
    public void TimerHandler_OfAnotherTwinType_IsRefused()
    {
        var json = JsonSerializer.Serialize(new TimerHolder<Pump> { Handler = PumpTimers.OnTickStatic }, Options<Pump>());
        // The serialized method takes a Pump, so reading it back as a Valve handler must fail with
        // JsonException.
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<TimerHolder<Valve>>(json, Options<Valve>()));
    }

    [Fact]
    public void MessageCounters_KeepBothHalvesThroughNegativeValues()
    {
        // The first constructor argument is inbound and the second is outbound. Trace: inbound 3 +
        // (-5) = -2; outbound 0 - 1 + 2 = 1. A negative inbound must leave outbound intact.
        var counters = new AtomicSimulationMsgCounters(3, 0);
        counters.DecrementOutbound();
        counters.AddMessagesCounters(new AtomicSimulationMsgCounters(-5, 2));
        Assert.Equal((-2, 1), counters.GetMessagesCounters());
        var full = new AtomicSimulationMsgCounters(int.MaxValue, 0);
        // Incrementing past int.MaxValue throws, and the inbound value stays unchanged.
        Assert.Throws<OverflowException>(() => full.IncrementInbound());
        Assert.Equal(int.MaxValue, full.GetInbound());
    }

    [Fact]
    public void Configuration_ReadsItsJsonKeysBackFromAStream()
    {
        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(
            "{\"assemblyName\":\"Pumps.dll\",\"modelType\":\"Pump\",\"messageProcessorType\":\"PumpProcessor\",\"messageType\":\"PumpMessage\"," +
            "\"azureDigitalTwinModelName\":\"dtmi:pump;1\",\"PersistenceProvider\":\"SQLite\"," +
            "\"alertProviders\":[{\"AlertProviderType\":\"Slack\",\"Name\":\"ops\",\"Url\":\"http://127.0.0.1/hook\"}]}"));
        // The stream is left at its end, so this passes only if FromJson reads from the start
        // rather than from the current position.
        stream.Position = stream.Length;

        var config = DigitalTwinConfiguration.FromJson(stream);

        Assert.Equal("SQLite", config.PersistenceProviderName);
        // The test expects persistence to be enabled when the JSON names a persistence provider.
        Assert.True(config.EnablePersistence);
        var provider = Assert.Single(config.AlertProviders);
        // The JSON key is "Url" but the lookup uses "url", so property names are matched without
        // regard to case. Reset sets the value to null, and an unknown name throws
        // KeyNotFoundException.
        Assert.Equal("http://127.0.0.1/hook", provider.LookupPropertyByName("url"));
        provider.ResetPropertyByName("Url");
        Assert.Null(provider.Url);
        Assert.Throws<KeyNotFoundException>(() => provider.SetPropertyByName("Colour", "red"));
    }
}
