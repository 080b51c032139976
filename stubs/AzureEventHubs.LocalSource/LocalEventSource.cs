// Stand-in for an IoT hub's Event Hubs endpoint (which can't be had here): each partition is a file
// "partition-<id>.jsonl" in one folder, one device event a line:
//   {"deviceId":"d1","properties":{"ModuleName":"Pumps"},"body":"..."}
// An event's sequence number and offset are its line number. Messages sent to a device are added to
// "to-device-<deviceId>.jsonl" in the same folder.
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Azure.Messaging.EventHubs;

namespace AzureEventHubs.LocalSource;

public sealed class LocalEventSource
{
    private static readonly object _writeLock = new();

    public LocalEventSource(string folder)
    {
        Folder = folder ?? throw new ArgumentNullException(nameof(folder));
    }

    public string Folder { get; }

    public IReadOnlyList<string> GetPartitionIds() =>
        Directory.EnumerateFiles(Folder, "partition-*.jsonl").Select(f => Path.GetFileNameWithoutExtension(f).Substring("partition-".Length)).OrderBy(p => p).ToList();

    /// <summary>The events of a partition after the given sequence number (-1: from the start), at most <paramref name="max"/>.</summary>
    public IReadOnlyList<EventData> ReadEvents(string partitionId, long afterSequenceNumber, int max)
    {
        string path = Path.Combine(Folder, $"partition-{partitionId}.jsonl");
        var events = new List<EventData>();
        if (!File.Exists(path)) return events;
        string[] lines;
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        using (var reader = new StreamReader(stream))
        {
            lines = reader.ReadToEnd().Split('\n');
        }
        for (long seq = afterSequenceNumber + 1; seq < lines.Length && events.Count < max; seq++)
        {
            if (string.IsNullOrWhiteSpace(lines[seq])) break;   // a line still being written
            var line = JsonSerializer.Deserialize<DeviceEvent>(lines[seq])!;
            var system = new Dictionary<string, object> { ["iothub-connection-device-id"] = line.DeviceId };
            var properties = line.Properties.ToDictionary(p => p.Key, p => (object)p.Value);
            events.Add(EventHubsModelFactory.EventData(new BinaryData(Encoding.UTF8.GetBytes(line.Body)), properties, system, null, seq,
                seq.ToString(System.Globalization.CultureInfo.InvariantCulture), DateTimeOffset.UtcNow));
        }
        return events;
    }

    /// <summary>Adds a device event to a partition, as a device's send to the hub does.</summary>
    public void Publish(string partitionId, string deviceId, IDictionary<string, string> properties, string body)
    {
        var line = JsonSerializer.Serialize(new DeviceEvent { DeviceId = deviceId, Properties = new(properties), Body = body });
        lock (_writeLock) File.AppendAllText(Path.Combine(Folder, $"partition-{partitionId}.jsonl"), line + "\n");
    }

    /// <summary>Keeps a message sent to a device.</summary>
    public void SendToDevice(string deviceId, byte[] message)
    {
        lock (_writeLock) File.AppendAllText(Path.Combine(Folder, $"to-device-{deviceId}.jsonl"), Encoding.UTF8.GetString(message) + "\n");
    }

    private sealed class DeviceEvent
    {
        [JsonPropertyName("deviceId")] public string DeviceId { get; set; } = string.Empty;
        [JsonPropertyName("properties")] public Dictionary<string, string> Properties { get; set; } = new();
        [JsonPropertyName("body")] public string Body { get; set; } = string.Empty;
    }
}
