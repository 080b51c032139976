using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Aldator.Modules.Hosting.Tests")]
[assembly: InternalsVisibleTo("Aldator.MessageRecording.Player.Tests")]
[assembly: InternalsVisibleTo("Aldator.Modules.WebService.GridServices.Tests")]
[assembly: InternalsVisibleTo("Aldator.Modules.Hosting.Recording.Tests")]
