/*
 * Loads digital twin instances for one model from a CSV file and creates each one through a
 * grid-connected model endpoint. The header row is read first and its column names, after the
 * leading Id column, are matched against a per-model property-type map read from a grid cache.
 * That map becomes a one-character-per-column type string, which drives typed parsing of every
 * data row into a dynamic object. Each parsed row is then posted concurrently, and the outcomes
 * are tallied into success and failure counts.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.TypeConversion;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.DigitalTwin.Client;
using Aldator.Modules.Common;
using System.Text.Json;

namespace Aldator.Streaming.DigitalTwin.LoadTwinsFromFile
{
    public class TwinInitializer
    {
        /// <summary>
        /// Every method logs through this logger, both when it skips a row and when it throws.
        /// </summary>
        readonly ILogger _logger;
        readonly DigitalTwinModelEndpoint _digitalTwinModelEndpoint;
        /// <summary>
        /// The same connection serves the twin endpoint and the cache read in GetColumnTypeString.
        /// </summary>
        readonly GridConnection? _gridConnection = null;
        private readonly string _modelName;

        public TwinInitializer(string connectionString, string digitalTwinModelName, ILogger logger)
        {
            _logger = logger;
            // An empty or null connection string falls back to a local bootstrap gateway address.
            _gridConnection = GridConnection.Connect(string.IsNullOrEmpty(connectionString) ? "BootstrapGateways=127.0.0.1:721" : connectionString);

            if (_gridConnection == null)
            {
                // Only logs the failure; construction goes on and the endpoint below is still
                // created.
                _logger.LogError("The connection with the grid could not be established. Connection string: " + connectionString + ".");
            }

            _digitalTwinModelEndpoint = new DigitalTwinModelEndpoint(_gridConnection, digitalTwinModelName);
            _modelName = digitalTwinModelName;
        }
        public async Task<(int noSuccess, int noFailure)> InitializeFromCsvColumnsAsync(string csvFilePath)
        {
            // A missing file is logged and raised as ArgumentException before anything is read.
            FileInfo instanceInitFile = new FileInfo(csvFilePath);
            if (!instanceInitFile.Exists)
            {
                _logger.LogError("CSV file not found: " + instanceInitFile.FullName);
                throw new ArgumentException("CSV file not found: " + instanceInitFile.FullName);
            }

            // The whole file is buffered in memory because the stream overload reads the header,
            // rewinds, and reads again.
            var bytes = File.ReadAllBytes(csvFilePath);

            using var ms = new MemoryStream(bytes);

            return await InitializeFromCsvColumnsAsync(ms);
        }

        public async Task<(int noSuccess, int noFailure)> InitializeFromCsvColumnsAsync(MemoryStream ms)
        {
            List<string> columnNames = GetCsvFileColumnNames(ms);

            // Each mapped column adds exactly one character, so the length matches the column
            // count only when every column resolved.
            var columnTypes = GetColumnTypeString(columnNames);
            if (columnTypes == null || columnTypes.Length != columnNames.Count)
            {
                string errorMsg = $"The initialization of instances of the model {_modelName} failed. It appears that the columns in the provided CSV file do not match the model's public properties. Columns in CSV: {string.Join(",", columnNames)}.";

                _logger.LogError(errorMsg);
                throw new System.Exception(errorMsg);
            }

            var csvConfig = new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = true
            };

            // The header pass leaves the stream position past the buffered data, so without this
            // rewind CsvHelper would miss the header row.
            ms.Seek(0, SeekOrigin.Begin);
            using (var reader = new StreamReader(ms))
            using (var csv = new CsvHelper.CsvReader(reader, csvConfig))
            {
                var records = await GetColumnRecordsAsync(csv, columnTypes);


                return await ProcessRecordsAsync(records);
            }
        }
        async Task<(int noSuccess, int noFailure)> ProcessRecordsAsync(IEnumerable<TwinInstanceRecord> records)
        {
            // Posts are started without awaiting inside the loop, so all rows are sent
            // concurrently and only awaited together below.
            List<Task<bool>> restServiceTasks = new();
            // Keeps track of the ongoing POST tasks to the messaging REST service.

            try
            {
                int rowNum = default;

                foreach (var record in records)
                {
                    // Row numbers count parsed data records from 1, not file lines, so they
                    // exclude the header.
                    rowNum++;

                    // These checks drop a row with a warning rather than failing the whole load;
                    // an empty Id cell is the usual way a row gets here.
                    if (string.IsNullOrWhiteSpace(record.ModelName))
                    {
                        _logger.LogWarning("Row {RowNum}: Skipping CSV recored due to missing ModelName field.", rowNum);
                        continue;
                    }

                    if (string.IsNullOrWhiteSpace(record.Id))
                    {
                        _logger.LogWarning("Row {RowNum}: Skipping CSV recored due to instance Id field.", rowNum);
                        continue;
                    }

                    if (record.InitObject == null)
                    {
                        _logger.LogWarning("Row {RowNum}: Skipping CSV recored due to missing InitPayload field.", rowNum);
                        continue;
                    }

                    var restTask = PostMessageToEndpointAsync(record);
                    restServiceTasks.Add(restTask);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is an expected condition.
            }

            await Task.WhenAll(restServiceTasks);

            int noSuccess = 0;
            int noFailure = 0;

            foreach (var task in restServiceTasks)
            {
                // A task that returned true counts as a success; a false result, or a task that
                // did not finish normally, counts as a failure.
                if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
                {
                    if (task.Result)
                    {
                        noSuccess++;
                    }
                    else
                    {
                        noFailure++;
                    }
                }
                else
                {
                    _logger.LogWarning(task.Exception, "Unhandled exception encountered posting to REST API.");
                    noFailure++;
                }
            }

            _logger.LogInformation($"Initialization of instances: {noSuccess} succeeded, {noFailure} failed.");

            return (noSuccess, noFailure);
        }
        /// <summary>
        /// Returns false instead of throwing when creation fails, so one bad instance does not
        /// fault the batch in ProcessRecordsAsync.
        /// </summary>
        async Task<bool> PostMessageToEndpointAsync(TwinInstanceRecord record)
        {
            if (record == null)
            {
                throw new ArgumentNullException(nameof(record));
            }

            try
            {
                await _digitalTwinModelEndpoint.CreateTwinAsync(record.Id, record.InitObject);
            }
            catch (Exception ex)
            {
                _logger.LogError("{ex}: Failed to post message to messaging REST service. Model '{ModelName}', instance '{InstanceID}'",
                    ex.Message, record.ModelName, record.Id);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the type string by reading the model's property-name-to-type map from the cache,
        /// keyed by model name. For columns Speed, Active, Label mapped to "double", "boolean",
        /// "text", the result is "dbs". A column missing from the map throws ArgumentException, an
        /// "unsupported" type throws NotSupportedException, and a cache miss throws.
        /// </summary>
        private string GetColumnTypeString(List<string> columnNames)
        {
            var result = new CacheBuilder<string, Dictionary<string, string>>(Constants.CsvPropertyInfoNamespace, _gridConnection)
                .SetSerialization(DefaultModuleSerialization.Serialize<Dictionary<string, string>>, DefaultModuleSerialization.Deserialize<Dictionary<string, string>>)
                .Build()
                .Read(_modelName);

            if (result.Result == ServerResult.Retrieved)
            {
                var propertyTypes = result.Value;

                string types = string.Empty;

                foreach (var col in columnNames)
                {
                    string? type = null;

                    if (propertyTypes.ContainsKey(col))
                    {
                        type = GetTypeString(propertyTypes[col]);
                    }
                    else
                    {
                        _logger.LogError($"Column '{col}' in the CSV does not match any public properties of the model {_modelName}.");
                        throw new ArgumentException($"Column '{col}' in the CSV does not match any public properties of the model {_modelName}.");
                    }

                    if (type == null)
                    {
                        _logger.LogError("Could not create instances as the CSV file contains at least one column (" + col + ") with an unsupported format. Only numerical, boolean, string or enum values can be initialized through the CSV file.");
                        throw new NotSupportedException(col + ": Only numerical, boolean, string or enum values can be initialized through the CSV file. Other types are not supported.");
                    }

                    types += type;
                }

                _logger.LogInformation($"Retrieved Message type info for {_modelName}: {types}.");

                return types;
            }
            else
            {
                throw new System.Exception("Could not find message type schema (columns) in the cache for DT module: " + _modelName + ".");
            }
        }

        /// <summary>
        /// Maps a cached type name to a parser code; any name not listed, including enums, falls
        /// through to "s" and is read as a string.
        /// </summary>
        private string GetTypeString(string type)
        {
            switch (type)
            {
                case "integer":
                    return "i";
                case "double":
                    return "d";
                case "boolean":
                    return "b";
                case "unsupported":
                    return null;
                default:
                    return "s";
            }
        }

        private List<string> GetCsvFileColumnNames(string instanceInitFilePath)
        {
            // Buffers the file and delegates to the stream overload, mirroring the path-based
            // public entry point.
            var bytes = File.ReadAllBytes(instanceInitFilePath);

            using var ms = new MemoryStream(bytes);

            return GetCsvFileColumnNames(ms);
        }

        private List<string> GetCsvFileColumnNames(MemoryStream ms)
        {
            List<string> columnNames = new();

            // Read the first line to get headers
            using (var reader = new StreamReader(ms, System.Text.Encoding.UTF8, true, 1024, true))
            {
                // A plain comma split is used here, so quoted headers containing commas would
                // yield different names than CsvHelper later parses.
                columnNames = reader.ReadLine()?.Split(',').ToList() ?? new List<string>();
                if (columnNames != null && columnNames.Count > 0)
                {
                    // Drops the first header on the assumption that it is Id;
                    // GetColumnRecordsAsync later enforces that name.
                    columnNames.RemoveAt(0);  // skip "Id"
                }
            }

            if (columnNames.Count > 0)
            {
                _logger.LogInformation("Columns extracted from CSV: " + string.Join(", ", columnNames));
            }
            else
            {
                // A header holding only Id, or an empty file, leaves no columns and ends here.
                throw new System.Exception("No column information could be extracted from the CSV file.");
            }

            return columnNames;
        }

        private async Task<IEnumerable<TwinInstanceRecord>> GetColumnRecordsAsync(CsvReader csv, string colTypes)
        {
            List<TwinInstanceRecord> records = new();

            // CsvHelper needs a Read followed by ReadHeader before HeaderRecord is populated; data
            // reads then start at the next row.
            await csv.ReadAsync();

            csv.ReadHeader();
            string[] headers = csv.HeaderRecord;

            try
            {
                if (headers.Length < 2)
                {
                    // cannot work with just one column
                    throw new FormatException("Expecting the CSV file to contain at least 2 columns.");
                }

                if (headers[0] != "Id")
                {
                    throw new FormatException("Expecting first header field to be named Id.");
                }

                // Validation runs on a trimmed copy, but the parse loop indexes the original
                // colTypes.
                char[] allowedColTypeValues = colTypes.Trim().ToCharArray();

                // Example: headers Id, Speed, Active give three columns, so colTypes must be
                // exactly two characters.
                if (allowedColTypeValues.Length != headers.Length - 1)
                {
                    throw new ArgumentException($"Expecting colTypes argument to be {headers.Length - 1} characters long ({headers.Length} columns in the CSV, minus the first required column).");
                }

                char[] allowedColTypes = new[] { 's', 'e', 'b', 'i', 'd' };

                foreach (char c in allowedColTypeValues)
                {
                    if (!allowedColTypes.Contains(c))
                    {
                        throw new ArgumentException($"Invalid colType '{c}'.");
                    }
                }

                var nullStringConverter = new NullStringConverter();

                // Every data row is parsed before any post starts; a conversion error in one cell
                // is logged and rethrown, so no twin is created at all.
                while (await csv.ReadAsync())
                {
                    var record = new TwinInstanceRecord();
                    record.ModelName = _modelName;
                    record.Id = csv.GetField(0);

                    // The ExpandoObject is filled through its dictionary view so header names that
                    // are only known at run time can become property names.
                    ExpandoObject initObject = new ExpandoObject();
                    IDictionary<string, object?> initProperties = initObject;

                    // Model and Id are always added first; a CSV header named Model or Id, or a
                    // repeated header, collides with an existing key and Add throws.
                    initProperties.Add("Model", record.ModelName);
                    initProperties.Add("Id", record.Id);
                    dynamic? fieldValue = null;

                    for (var headerIdx = 1; headerIdx < headers.Length; headerIdx++)
                    {
                        // The type character for header index n is at position n - 1 because
                        // colTypes has no entry for the Id column.
                        switch (colTypes[headerIdx - 1])
                        {
                            case 's':
                                {
                                    // Only 's' columns use the null converter, so an empty cell
                                    // becomes null; 'e' columns keep an empty string.
                                    fieldValue = csv.GetField<string>(headerIdx, nullStringConverter);
                                    initProperties.Add(headers[headerIdx], fieldValue);
                                }
                                break;
                            case 'e':
                                initProperties.Add(headers[headerIdx], csv.GetField<string>(headerIdx));
                                break;
                            case 'b':
                                initProperties.Add(headers[headerIdx], csv.GetField<bool>(headerIdx));
                                break;
                            case 'd':
                                initProperties.Add(headers[headerIdx], csv.GetField<double>(headerIdx));
                                break;
                            case 'i':
                                // Integers are read as 64-bit; a non-numeric or out-of-range cell
                                // makes GetField throw.
                                initProperties.Add(headers[headerIdx], csv.GetField<Int64>(headerIdx));
                                break;
                            default:
                                throw new NotSupportedException($"Unknown colTypes character '{colTypes[headerIdx - 1]}'.");
                        }
                    }

                    record.InitObject = initObject;

                    // The serialized copy is used only for logging; the posted payload is the
                    // ExpandoObject itself.
                    string serializedObj = JsonSerializer.Serialize<ExpandoObject>(initObject);
                    _logger.LogInformation("The object we are using for initialization: " + serializedObj);
                    records.Add(record);

                    _logger.LogInformation($"Parsed {records.Count} valid records in the CSV file.");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }

            return records;
        }
    }

    // Converts empty CSV fields to null
    class NullStringConverter : StringConverter
    {
        /// <summary>
        /// Null or empty text yields null; any other text goes through the base string conversion
        /// unchanged.
        /// </summary>
        public override object? ConvertFromString(string? text, CsvHelper.IReaderRow row, CsvHelper.Configuration.MemberMapData memberMapData)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            return base.ConvertFromString(text, row, memberMapData);
        }
    }

    /// <summary>
    /// Carries one parsed row from GetColumnRecordsAsync to the posting step; ModelName, Id and
    /// InitObject are what ProcessRecordsAsync checks before posting.
    /// </summary>
    class TwinInstanceRecord
    {
        internal string ModelName { get; set; }
        internal string Id { get; set; }
        internal string InitPayload { get; set; }
        internal object InitObject { get; set; }
    }
}
