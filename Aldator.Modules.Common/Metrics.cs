/*
 * Counts the messages and bytes processed per module, twin model or connector. It publishes them,
 * together with a per-process failure count, to the grid's metrics namespace. Metrics objects can
 * only be created through MetricsManager, which keeps each one it creates. From a timer, the
 * manager writes one snapshot object for the process and one for each Metrics.
 */
using System.Diagnostics;
using Aldator.Client;
using Aldator.Modules.Common.Diagnostics;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Aldator.Modules.Common;

/// <summary>Counts the messages one module, twin model or connector processes on this host.</summary>
public class Metrics
{
    /// <summary>
    /// Both counters change only through Interlocked, so many threads can report at once;
    /// Interlocked.Read returns a whole 64-bit value even on 32-bit hosts.
    /// </summary>
    private long _messages;
    private long _bytes;

    internal Metrics(string name, string kind)
    {
        Name = name;
        Kind = kind;
    }

    public string Name { get; }

    public string Kind { get; }

    public long MessagesProcessed => Interlocked.Read(ref _messages);

    public long BytesProcessed => Interlocked.Read(ref _bytes);

    public void ReportMessageProcessed(int bytes)
    {
        Interlocked.Increment(ref _messages);
        Interlocked.Add(ref _bytes, bytes);
    }

    public void ReportMessageProcessed(int bytes, string objectId)
    {
        ReportMessageProcessed(bytes);
    }
}

/// <summary>
/// Keeps the metrics of this process and publishes them to the grid's metrics namespace, one
/// object per name and host, every few seconds and when disposed.
/// </summary>
public class MetricsManager : IDisposable
{
    private static readonly TimeSpan PublishInterval = TimeSpan.FromSeconds(10);

    private readonly Cache<string, MetricsSnapshot> _cache;
    private readonly List<Metrics> _metrics = new();
    private readonly Timer _timer;
    /// <summary>
    /// The host id is the machine name plus the process id, so two processes on one machine publish
    /// separate objects.
    /// </summary>
    private readonly string _host = Environment.MachineName + ":" + Environment.ProcessId;
    private long _igFailures;

    public MetricsManager(GridConnection conn)
    {
        _cache = new CacheBuilder<string, MetricsSnapshot>(Constants.MetricsNamespace, conn)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MetricsSnapshot>)
            .Build();
        // The timer first fires one interval after construction and then every 10 seconds. It is
        // created after _cache because its callback uses _cache.
        _timer = new Timer(_ => Publish(), null, PublishInterval, PublishInterval);
    }

    public ILogger Logger { get; set; } = NullLogger.Instance;

    public Metrics CreateModuleMetrics(string moduleName) => Add(new Metrics(moduleName, "Module"));

    public Metrics CreateDigitalTwinMetrics(string modelName) => Add(new Metrics(modelName, "DigitalTwin"));

    public Metrics CreateConnectorMetrics(string connectorId) => Add(new Metrics(connectorId, "Connector"));

    /// <summary>Records that this invocation-grid worker failed, and publishes at once.</summary>
    public void ReportIgFailure()
    {
        Interlocked.Increment(ref _igFailures);
        Publish();
    }

    public void Dispose()
    {
        _timer.Dispose();
        Publish();
    }

    private Metrics Add(Metrics metrics)
    {
        lock (_metrics)
        {
            _metrics.Add(metrics);
        }
        return metrics;
    }

    private void Publish()
    {
        Metrics[] all;
        lock (_metrics)
        {
            // The list is copied under the lock, so the grid writes happen outside it and new
            // metrics can be added in the meantime.
            all = _metrics.ToArray();
        }
        try
        {
            var now = DateTimeOffset.UtcNow;
            var process = Process.GetCurrentProcess().ProcessName;
            // Keys look like "worker@HOST:1234" for the process and "Module:Orders@HOST:1234" for
            // a module's metrics; each publish overwrites the previous snapshot under the same
            // key.
            _cache.AddOrUpdate($"{process}@{_host}", new MetricsSnapshot
            {
                Name = process, Kind = "Process", Host = _host, IgFailures = Interlocked.Read(ref _igFailures), Updated = now
            });
            foreach (var m in all)
            {
                _cache.AddOrUpdate($"{m.Kind}:{m.Name}@{_host}", new MetricsSnapshot
                {
                    Name = m.Name, Kind = m.Kind, Host = _host, MessagesProcessed = m.MessagesProcessed,
                    BytesProcessed = m.BytesProcessed, Updated = now
                });
            }
        }
        catch (Exception ex)
        {
            // Failures are logged rather than thrown, because Publish runs on the timer thread,
            // where an unhandled exception would end the process.
            Logger.LogWarning(ex, "The metrics could not be published to the grid.");
        }
    }
}
