using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Aldator.MessageRecording.Player.Tests")]
[assembly: InternalsVisibleTo("Aldator.Modules.WebService.GridServices.Tests")]
