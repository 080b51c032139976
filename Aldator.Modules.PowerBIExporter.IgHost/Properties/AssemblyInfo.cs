using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Aldator.Modules.PowerBIExporter.Tests")]
