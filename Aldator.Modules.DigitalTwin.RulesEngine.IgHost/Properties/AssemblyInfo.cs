using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Aldator.Modules.DigitalTwin.RulesEngine.IgHost.Tests")]
