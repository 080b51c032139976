/*
 * Stores an Event Hubs processor's partition ownership claims and checkpoints in Azure Blob
 * Storage. Every blob is uploaded with empty content, so all state lives in its metadata and its
 * ETag. Ownership is read by listing blobs under a prefix and claimed by conditional uploads,
 * which makes the ETag a version that only one claimant can win. Checkpoints are written and read
 * back per partition.
 */
using Azure;
using Azure.Messaging.EventHubs.Consumer;
using Azure.Messaging.EventHubs.Primitives;
using Azure.Messaging.EventHubs.Processor;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    /// <summary>
    /// Keeps the partition ownership and checkpoints of the connector's <see cref="SDTEventProcessor"/> as blobs of one
    /// container: "{namespace}/{hub}/{group}/ownership/{partition}" and ".../checkpoint/{partition}", with the owner,
    /// offset and sequence number as blob metadata.
    /// </summary>
    internal class BlobCheckpointStore : CheckpointStore
    {
        private readonly BlobContainerClient _container;

        public BlobCheckpointStore(BlobContainerClient container)
        {
            // A null container fails here rather than on the first storage call.
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <summary>
        /// Namespace, hub and group are lowercased, so names differing only in case share blobs.
        /// The kind and the partition id that callers append are kept as given. Example: "NS",
        /// "Hub", "$Default" and "ownership" give "ns/hub/$default/ownership/".
        /// </summary>
        private static string Prefix(string ns, string hub, string group, string kind) =>
            $"{ns.ToLowerInvariant()}/{hub.ToLowerInvariant()}/{group.ToLowerInvariant()}/{kind}/";

        public override async Task<IEnumerable<EventProcessorPartitionOwnership>> ListOwnershipAsync(string fullyQualifiedNamespace, string eventHubName,
            string consumerGroup, CancellationToken cancellationToken)
        {
            var result = new List<EventProcessorPartitionOwnership>();
            string prefix = Prefix(fullyQualifiedNamespace, eventHubName, consumerGroup, "ownership");
            await foreach (var blob in _container.GetBlobsAsync(BlobTraits.Metadata, BlobStates.None, prefix, cancellationToken).ConfigureAwait(false))
            {
                // The partition id is the blob name after the prefix, so
                // "ns/hub/$default/ownership/3" gives "3". A missing owner entry yields null, and
                // a missing time yields DateTimeOffset.MinValue. The ETag becomes the Version that
                // the next claim must match.
                result.Add(new EventProcessorPartitionOwnership
                {
                    FullyQualifiedNamespace = fullyQualifiedNamespace, EventHubName = eventHubName, ConsumerGroup = consumerGroup,
                    PartitionId = blob.Name.Substring(prefix.Length), OwnerIdentifier = blob.Metadata.TryGetValue("ownerid", out var owner) ? owner : null,
                    LastModifiedTime = blob.Properties.LastModified ?? DateTimeOffset.MinValue, Version = blob.Properties.ETag?.ToString()
                });
            }
            return result;
        }

        public override async Task<IEnumerable<EventProcessorPartitionOwnership>> ClaimOwnershipAsync(IEnumerable<EventProcessorPartitionOwnership> desiredOwnership,
            CancellationToken cancellationToken)
        {
            var claimed = new List<EventProcessorPartitionOwnership>();
            foreach (var ownership in desiredOwnership)
            {
                var blob = _container.GetBlobClient(Prefix(ownership.FullyQualifiedNamespace, ownership.EventHubName, ownership.ConsumerGroup, "ownership") + ownership.PartitionId);
                // A null Version means no blob was seen, so IfNoneMatch=* lets the upload succeed
                // only while the blob still does not exist. Otherwise IfMatch succeeds only if
                // nobody has rewritten the blob since that ETag.
                var options = new BlobUploadOptions
                {
                    Metadata = new Dictionary<string, string> { ["ownerid"] = ownership.OwnerIdentifier },
                    Conditions = ownership.Version == null ? new BlobRequestConditions { IfNoneMatch = ETag.All } : new BlobRequestConditions { IfMatch = new ETag(ownership.Version) }
                };
                // Only 409 and 412 (the blob exists, or its ETag changed) count as a lost race and
                // are skipped. Any other failure propagates and ends the loop, so the remaining
                // partitions go unclaimed.
                try
                {
                    // The new ETag and time are copied back, so the returned entries carry the
                    // current version.
                    var info = await blob.UploadAsync(BinaryData.Empty, options, cancellationToken).ConfigureAwait(false);
                    ownership.LastModifiedTime = info.Value.LastModified;
                    ownership.Version = info.Value.ETag.ToString();
                    claimed.Add(ownership);
                }
                catch (RequestFailedException e) when (e.Status == 409 || e.Status == 412)
                {
                    // Another processor claimed the partition first.
                }
            }
            return claimed;
        }

        public override async Task<EventProcessorCheckpoint> GetCheckpointAsync(string fullyQualifiedNamespace, string eventHubName, string consumerGroup,
            string partitionId, CancellationToken cancellationToken)
        {
            var blob = _container.GetBlobClient(Prefix(fullyQualifiedNamespace, eventHubName, consumerGroup, "checkpoint") + partitionId);
            try
            {
                var properties = await blob.GetPropertiesAsync(cancellationToken: cancellationToken).ConfigureAwait(false);
                var metadata = properties.Value.Metadata;
                // The sequence number is preferred and parsed with the invariant culture, matching
                // how it is written. The false argument makes the position exclusive, so reading
                // resumes after the checkpointed event.
                EventPosition position = metadata.TryGetValue("sequencenumber", out var seq)
                    ? EventPosition.FromSequenceNumber(long.Parse(seq, System.Globalization.CultureInfo.InvariantCulture), false)
                    : EventPosition.FromOffset(metadata["offset"], false);
                return new EventProcessorCheckpoint
                {
                    FullyQualifiedNamespace = fullyQualifiedNamespace, EventHubName = eventHubName, ConsumerGroup = consumerGroup,
                    PartitionId = partitionId, StartingPosition = position
                };
            }
            catch (RequestFailedException e) when (e.Status == 404)
            {
                // A missing blob means the partition has no checkpoint yet.
                return null;
            }
        }

        public override async Task UpdateCheckpointAsync(string fullyQualifiedNamespace, string eventHubName, string consumerGroup, string partitionId,
            string clientIdentifier, CheckpointPosition startingPosition, CancellationToken cancellationToken)
        {
            var blob = _container.GetBlobClient(Prefix(fullyQualifiedNamespace, eventHubName, consumerGroup, "checkpoint") + partitionId);
            // Both values are always written, so blobs written here are read back by sequence
            // number. A null offset or client id is stored as an empty string.
            var metadata = new Dictionary<string, string>
            {
                ["offset"] = startingPosition.OffsetString ?? string.Empty,
                ["sequencenumber"] = startingPosition.SequenceNumber.ToString(System.Globalization.CultureInfo.InvariantCulture),
                ["clientidentifier"] = clientIdentifier ?? string.Empty
            };
            // No conditions are set, so this overwrites any earlier checkpoint for the partition.
            await blob.UploadAsync(BinaryData.Empty, new BlobUploadOptions { Metadata = metadata }, cancellationToken).ConfigureAwait(false);
        }
    }
}
