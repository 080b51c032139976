/*
 * Checks that loading twins from a CSV file with one bad value fails, logs an error that names the
 * value, and creates no twin, not even for the valid row before it.
 */
using Aldator.Streaming.DigitalTwin.LoadTwinsFromFile;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Aldator.DigitalTwin.Client.Tests;

public class LoadTwinsFromFileTests
{
    /// <summary>
    /// Each call writes to a new GUID-named file in the temp folder; the caller deletes it.
    /// </summary>
    private static string WriteCsv(params string[] lines)
    {
        var path = Path.Combine(Path.GetTempPath(), $"twins-{Guid.NewGuid()}.csv");
        File.WriteAllLines(path, lines);
        return path;
    }

    [Fact]
    public async Task RowWithABadValueIsReported()
    {
        using var worker = new ThermostatWorker();
        var logger = new ListLogger();
        var path = WriteCsv("Id,Temperature,Alarm", "t1,21.5,false", "t2,warm,false");
        try
        {
            // Any exception type passes, and the file is removed in finally whether or not the
            // load throws.
            await Assert.ThrowsAnyAsync<Exception>(() => new TwinInitializer(worker.ConnectionString, "Thermostat", logger).InitializeFromCsvColumnsAsync(path));
        }
        finally
        {
            File.Delete(path);
        }

        Assert.Contains(logger.Errors, e => e.Contains("warm"));
        Assert.Empty(worker.Twins);
    }

    /// <summary>
    /// A logger that keeps only the formatted text of Error-level entries and ignores scopes.
    /// </summary>
    private sealed class ListLogger : ILogger
    {
        public List<string> Errors { get; } = new();

        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (logLevel == LogLevel.Error)
            {
                Errors.Add(formatter(state, exception));
            }
        }
    }
}
