using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Aldator.Modules.AzureIoTConnector.Tests")]
