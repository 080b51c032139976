using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Aldator.MessageRecording.Player.Tests")]
