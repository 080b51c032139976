// Stand-in for the Blob checkpoints of an event processor (which can't be had here): the checkpoint
// of each partition is a file "checkpoints/<partition>" holding "offset sequenceNumber"; this
// process owns every partition.
using Azure.Messaging.EventHubs.Processor;
using Azure.Messaging.EventHubs.Consumer;
using Azure.Messaging.EventHubs.Primitives;

namespace AzureEventHubs.LocalSource;

public sealed class LocalCheckpointStore : CheckpointStore
{
    private readonly string _folder;

    public LocalCheckpointStore(string folder)
    {
        _folder = Directory.CreateDirectory(Path.Combine(folder, "checkpoints")).FullName;
    }

    /// <summary>The sequence number of a partition's last checkpointed event, or -1.</summary>
    public long GetCheckpointedSequenceNumber(string partitionId)
    {
        string path = Path.Combine(_folder, partitionId);
        return File.Exists(path) ? long.Parse(File.ReadAllText(path).Split(' ')[1], System.Globalization.CultureInfo.InvariantCulture) : -1;
    }

    public override Task<IEnumerable<EventProcessorPartitionOwnership>> ListOwnershipAsync(string fullyQualifiedNamespace, string eventHubName,
        string consumerGroup, CancellationToken cancellationToken) => Task.FromResult(Enumerable.Empty<EventProcessorPartitionOwnership>());

    /// <summary>
    /// Every claim is granted as asked, with no ETag check, so a claim never fails here as it can
    /// against Blob storage.
    /// </summary>
    public override Task<IEnumerable<EventProcessorPartitionOwnership>> ClaimOwnershipAsync(IEnumerable<EventProcessorPartitionOwnership> desiredOwnership,
        CancellationToken cancellationToken) => Task.FromResult(desiredOwnership);

    public override Task<EventProcessorCheckpoint> GetCheckpointAsync(string fullyQualifiedNamespace, string eventHubName, string consumerGroup,
        string partitionId, CancellationToken cancellationToken)
    {
        long seq = GetCheckpointedSequenceNumber(partitionId);
        return Task.FromResult(seq < 0 ? null! : new EventProcessorCheckpoint
        {
            FullyQualifiedNamespace = fullyQualifiedNamespace, EventHubName = eventHubName, ConsumerGroup = consumerGroup, PartitionId = partitionId,
            StartingPosition = EventPosition.FromSequenceNumber(seq, false)
        });
    }

    /// <summary>
    /// The file is keyed by the partition alone and ignores namespace, hub, consumer group and
    /// client. Blob checkpoints are kept per namespace, hub and group.
    /// </summary>
    public override Task UpdateCheckpointAsync(string fullyQualifiedNamespace, string eventHubName, string consumerGroup, string partitionId,
        string clientIdentifier, CheckpointPosition startingPosition, CancellationToken cancellationToken)
    {
        File.WriteAllText(Path.Combine(_folder, partitionId), $"{startingPosition.OffsetString} {startingPosition.SequenceNumber}");
        return Task.CompletedTask;
    }
}
