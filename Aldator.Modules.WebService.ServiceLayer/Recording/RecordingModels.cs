using System.ComponentModel.DataAnnotations;
using Aldator.Connectors.Common.MessageRecording;

namespace Aldator.Modules.WebService.ServiceLayer.Recording
{
    /// <summary>A recording to start: its name, how long it records and how large it may grow (MB).</summary>
    public class NewMessageRecording
    {
        [Required]
        public string Name { get; set; } = string.Empty;

        [Range(1, int.MaxValue)]
        public int Duration { get; set; }

        public TimeIntervalUnit TimeUnit { get; set; }

        public int MaxRecordingSize { get; set; } = 1024;
    }

    /// <summary>A recording as the service lists it.</summary>
    public class MessageRecordingDetails
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset? StopTime { get; set; }
        public DateTimeOffset? ExportTime { get; set; }
        public MessageRecordingStatus Status { get; set; }
        public int Duration { get; set; }
        public TimeIntervalUnit TimeUnit { get; set; }
        public int MaxRecordingSize { get; set; }
        public string? PersistenceProvider { get; set; }
    }

    /// <summary>What to do with recordings and a persistence provider: persist them into it, or stage them back from it.</summary>
    public enum MessageRecordingAction { Persist, Stage, PersistAll, StageAll }

    /// <summary>How far the grid has come with the last operation on a recording, host by host.</summary>
    public class MessageRecordingOperationStatus
    {
        public string Id { get; set; } = string.Empty;
        public MessageRecordingStatus Status { get; set; }
        public MessagePlayerCommand Operation { get; set; }
        public string? StatusMessage { get; set; }
        public Dictionary<string, OperationProgress>? HostLevelProgress { get; set; }
    }
}
