/*
 * Settings for one recording: identifiers, start time, source namespace, size limit, and a
 * duration that is one hour unless set.
 */
using System;
namespace Aldator.MessageRecording.Client.Parameters;

public class MessageRecorderConfigurationParameter
{
    public string RecordingId { get; set; }
    public string Name { get; set; }
    public long StartTime { get; set; }
    public TimeSpan RecordingDuration { get; set; } = TimeSpan.FromSeconds(3600);
    public string SourceNamespace { get; set; }
    public int MaxRecordingSize { get; set; }
}
