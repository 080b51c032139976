using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Aldator.Modules.Hosting.Tests")]
