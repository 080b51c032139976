using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Aldator.Modules.MLRetraining.Tests")]
