using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Aldator.MessageRecording.IgWorker.Tests")]
