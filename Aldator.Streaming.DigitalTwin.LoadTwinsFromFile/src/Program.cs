using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Aldator.Streaming.DigitalTwin.LoadTwinsFromFile
{
    /// <summary>
    /// Creates the twins listed in a CSV file (first column Id, then one column per model property).
    /// Usage: LoadTwinsFromFile &lt;connection string&gt; &lt;model name&gt; &lt;csv file&gt;
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: Aldator.Streaming.DigitalTwin.LoadTwinsFromFile <connection string> <model name> <csv file>");
                return 2;
            }

            using var loggerFactory = LoggerFactory.Create(builder => builder.AddSimpleConsole(options => options.SingleLine = true));
            var logger = loggerFactory.CreateLogger("LoadTwinsFromFile");
            try
            {
                var (_, noFailure) = await new TwinInitializer(args[0], args[1], logger).InitializeFromCsvColumnsAsync(args[2]);
                return noFailure == 0 ? 0 : 1;
            }
            catch (Exception ex)
            {
                logger.LogError("The twins could not be loaded: {Message}", ex.Message);
                return 1;
            }
        }
    }
}
