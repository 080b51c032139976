/*
 * Wraps one trained binary-classification model so that callers can ask whether a set of named
 * float properties is an anomaly. It also manages the model's stored pieces in per-connection
 * caches: metadata, algorithm bytes and retraining settings. Each constructor that gets far enough
 * ends in Initialize, which picks an ML.NET or TensorFlow predictor from the metadata's algorithm
 * type and records the model and reference names used for the store key. Reporting, CSV export and
 * retraining all walk the column mappings in file-position order and treat the mapping with
 * internal index -1 as the anomaly label. Static helpers import an algorithm zip into the store,
 * read its reference name, or delete every entry for a model.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Aldator.Client;
using Aldator.Client.QuerySupport;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.MachineLearning
{
    /// <summary>
    /// A constructor that returns early leaves _trainedModel null, and then predictions report no
    /// anomaly with a score of 0 instead of throwing.
    /// </summary>
    public class AnomalyDetectionManager : IAnomalyDetectionProvider
    {
        /// <summary>
        /// Holds one metadata cache per connection key, shared by every instance and static helper
        /// so that repeated lookups get the cache already stored for that connection. Values are
        /// serialized as camel-case JSON.
        /// </summary>
        static ConcurrentDictionary<GridConnection, Cache<string, MachineLearningTrainedAlgorithmInfo>> _algoInfoCacheOfCaches =
            new ConcurrentDictionary<GridConnection, Cache<string, MachineLearningTrainedAlgorithmInfo>>();

        /// <summary>
        /// Holds one retraining-settings cache per connection key, shared the same way and also
        /// serialized as camel-case JSON.
        /// </summary>
        static ConcurrentDictionary<GridConnection, Cache<string, MachineLearningAlgorithmRetrainingSettings>> _algoRetrainingSettingsCacheOfCaches =
            new ConcurrentDictionary<GridConnection, Cache<string, MachineLearningAlgorithmRetrainingSettings>>();

        /// <summary>
        /// Holds one algorithm-content cache per connection key; no serializer is set, so values
        /// are the raw byte arrays.
        /// </summary>
        static ConcurrentDictionary<GridConnection, Cache<string, byte[]>> _algoContentCacheOfCaches =
            new ConcurrentDictionary<GridConnection, Cache<string, byte[]>>();


        /// <summary>
        /// Set only by Initialize and null until then; the methods below test it before using it.
        /// </summary>
        private BinaryClassificationPredictionModel _trainedModel;
        private ILogger ? _logger;
        /// <summary>
        /// Stays null for instances built from a zip stream or given a null connection, so methods
        /// that need the store throw for them.
        /// </summary>
        private GridConnection? _connection;

        public RetrainingDataManager? RetrainingDataManager { get; set; }

        public static Cache<string, MachineLearningTrainedAlgorithmInfo> GetAlgoInfoCache(GridConnection conn)
        {
            // The CacheBuilder argument is evaluated before GetOrAdd runs, so a cache is built on
            // each call, but only the first cache stored for a connection key is returned
            // afterwards.
            return _algoInfoCacheOfCaches.GetOrAdd(conn,
                new CacheBuilder<string, MachineLearningTrainedAlgorithmInfo>(Constants.MachineLearningAlgorithmMetadataNamespace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MachineLearningTrainedAlgorithmInfo>).Build());
        }
        public static Cache<string, MachineLearningAlgorithmRetrainingSettings> GetAlgoRetrainingSettingsCache(GridConnection conn)
        {
            return _algoRetrainingSettingsCacheOfCaches.GetOrAdd(conn,
                new CacheBuilder<string, MachineLearningAlgorithmRetrainingSettings>(Constants.MachineLearningRetrainingSettingsNamespace, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MachineLearningAlgorithmRetrainingSettings>).Build());
        }
        public static Cache<string, byte[]> GetAlgoContentCache(GridConnection conn)
        {
            return _algoContentCacheOfCaches.GetOrAdd(conn,
                new CacheBuilder<string, byte[]>(Constants.MachineLearningAlgorithmsNamespace, conn).Build());
        }

        public MachineLearningTrainedAlgorithmInfo AlgorithmInfo { get; set; }

        /// <summary>
        /// Together with _algoReferenceName, this builds the store key through GetStoreKey; both
        /// stay empty until Initialize copies them from the metadata.
        /// </summary>
        private string _dtModelName = string.Empty;
        private string _algoReferenceName = string.Empty;

        /// <summary>
        /// Builds the predictor from metadata and algorithm bytes that are already loaded. With a
        /// null connection no RetrainingDataManager is created and _connection stays null.
        /// </summary>
        public AnomalyDetectionManager(MachineLearningTrainedAlgorithmInfo algoInfo, byte[] algoAsByteArray, GridConnection conn, ILogger? logger)
        {
            _logger = logger;
            AlgorithmInfo = algoInfo;
            _connection = conn;
            RetrainingDataManager = conn != null ? new RetrainingDataManager(conn.ConnectionString, _logger) : null;
            MemoryStream ms = new MemoryStream(algoAsByteArray);
            Initialize(algoInfo, ms, logger);
        }

        /// <summary>
        /// Loads metadata and algorithm from a zip stream. Each failure (no .json entry, empty
        /// text, metadata that deserializes to null, missing algorithm entry) logs if a logger
        /// exists and returns, leaving an empty AlgorithmInfo and no trained model. The
        /// RetrainingDataManager gets no connection string, and _connection is never set here.
        /// </summary>
        public AnomalyDetectionManager(string modelName, string algoReferenceName, Stream zipAsStream, ILogger? logger)
        {
            _logger = logger;
            RetrainingDataManager = new RetrainingDataManager(logger);
            AlgorithmInfo = new MachineLearningTrainedAlgorithmInfo();
            // Disposing the archive also disposes zipAsStream, so the caller's stream is closed
            // when the constructor returns.
            using (ZipArchive archive = new ZipArchive(zipAsStream))
            {
                // The metadata is the first entry whose extension is .json, compared
                // case-insensitively, so Meta.JSON qualifies; if there are several JSON entries,
                // only the first in archive order is used.
                ZipArchiveEntry? jsonEntry = archive.Entries.FirstOrDefault(e =>
                        string.Compare(Path.GetExtension(e.Name), ".json", StringComparison.InvariantCultureIgnoreCase) == 0);
                if (jsonEntry == null)
                {
                    if (logger == null) return;
                    logger.LogError("The Digital Twin model includes a machine learning algorithm but it is missing metadata.");
                    return;
                }
                if (logger != null) logger.LogInformation("Found the metadata file: " + jsonEntry.FullName);
                string? text;
                using (Stream stream = jsonEntry.Open())
                {
                    using (var reader = new StreamReader(stream))
                    {
                        text = reader.ReadToEnd();
                        if (logger != null) logger.LogInformation("Content: " + text);
                    }
                }
                if (string.IsNullOrEmpty(text))
                {
                    if (logger == null) return;
                    logger.LogError("The Digital Twin model's metadata file is empty. The Machine Learning algorithm will be deployed.");
                    return;
                }
                MachineLearningTrainedAlgorithmInfo? algoInfo = JsonConvert.DeserializeObject<MachineLearningTrainedAlgorithmInfo>(text);
                if (algoInfo == null)
                {
                    if (logger == null) return;
                    logger.LogError("The Digital Twin model's metadata file does not contain Machine Learning algorithm info. No Machine Learning algorithm will be deployed.");
                    return;
                }
                // The model name passed in replaces the one in the metadata file, so the store key
                // Initialize later builds belongs to this model.
                algoInfo.DigitalTwinModelName = modelName;
                this.AlgorithmInfo = algoInfo;
                string algorithmFileName = string.Empty;
                // The algorithm file name comes from the metadata's base name: for
                // models/Pump.json the algorithm must be Pump.onnx for TensorFlow or Pump.zip
                // otherwise. The directory is dropped and the lookup compares full names, so the
                // algorithm entry must sit at the archive root.
                if (algoInfo.AlgorithmType == BinaryClassificationAlgorithm.TensorFlowModel)
                {
                    algorithmFileName = Path.GetFileNameWithoutExtension(jsonEntry.FullName) + ".onnx";
                }
                else
                {
                    algorithmFileName = Path.GetFileNameWithoutExtension(jsonEntry.FullName) + ".zip";
                }

                ZipArchiveEntry? algorithmEntry = archive.Entries.FirstOrDefault(e =>
                        e.FullName == algorithmFileName);
                if (algorithmEntry == null)
                {
                    if (logger == null) return;
                    logger.LogError("The model refers to a machine learning algorithm exported as " + algorithmFileName + ", but the zip file does not contain such file.");
                    return;
                }
                using (Stream stream = algorithmEntry.Open())
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        // Initialize runs inside the using blocks, so the predictor has to finish
                        // reading ms before the stream is disposed.
                        Initialize(algoInfo!, ms, logger);
                    }
                }
            }
        }

        /// <summary>
        /// Connects to the store and loads both the metadata and the algorithm bytes under the key
        /// built from modelName and algoReferenceName. It throws KeyNotFoundException when either
        /// read is not Retrieved. The names kept for later store calls come from the stored
        /// metadata through Initialize, not from these parameters.
        /// </summary>
        public AnomalyDetectionManager(string modelName, string algoReferenceName, string aldatorConnectionString, ILogger? logger)
        {
            _dtModelName = string.Empty;
            _algoReferenceName = string.Empty;
            _logger = logger;
            _logger?.LogInformation($"Initializing anomaly detection manager for {modelName}/{algoReferenceName}.");

            string key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(modelName, algoReferenceName);
            // A connection failure is only logged here; the null check below turns it into an
            // exception.
            try
            {
                _connection = GridConnection.Connect(aldatorConnectionString);
                RetrainingDataManager = new RetrainingDataManager(aldatorConnectionString, logger);
            }
            catch (Exception e)
            {
                _logger?.LogError(e.Message, e);
            }
            if (_connection == null) throw new Exception("Connection could not be established.");
            var algoInfoCache = GetAlgoInfoCache(_connection);
            try
            {
                // Get the metadata for the algorithm.
                CacheResponse<string, Modules.Common.MachineLearningTrainedAlgorithmInfo>? algoInfoResult =
                        algoInfoCache?.Read(key);
                // Any result other than Retrieved counts as missing, store errors included; the
                // result value goes into the message.
                if (algoInfoResult == null || algoInfoResult.Result != ServerResult.Retrieved)
                {
                    string errMsg = $"Unable to retrieve metadata information about the algorithm {algoReferenceName} for model {modelName}. ({algoInfoResult?.Result})";
                    _logger?.LogError(errMsg);
                    throw new KeyNotFoundException(errMsg);
                }
                MachineLearningTrainedAlgorithmInfo info = algoInfoResult.Value;
                AlgorithmInfo = info;

                CacheResponse<string, byte[]>? algoContentResult = GetAlgoContentCache(_connection)?.Read(key);
                if (algoContentResult == null || algoContentResult.Result != ServerResult.Retrieved)
                {
                    string errMsg = $"Unable to retrieve current version of the algorithm {algoReferenceName} for model {modelName}. ({algoContentResult?.Result})";
                    _logger?.LogError(errMsg);
                    throw new KeyNotFoundException(errMsg);
                }
                MemoryStream ms = new MemoryStream(algoContentResult.Value);
                Initialize(info!, ms, _logger);
                RetrainingDataManager = new RetrainingDataManager(aldatorConnectionString, logger);
            }
            catch (Exception ex)
            {
                // Logs and rethrows with the original exception, so the KeyNotFoundException above
                // reaches the caller unchanged.
                _logger?.LogError(ex.Message);
                throw;
            }
    }

        /// <summary>
        /// Returns a boolean indicating if the property values correspond to
        /// an anomaly, given the trained algorithm.
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public bool DetectAnomaly(Dictionary<string, float> properties)
        {
            // A missing model or a null prediction gives false rather than an error.
            BinaryClassificationPrediction? prediction = GetPrediction(properties);
            return (prediction != null && prediction.Label);
        }

        /// <summary>
        /// Returns a number indicating how likely is for an algorithm to return an anomaly
        /// for the specified set of parameters. The scale is different for different types
        /// of algorithms. The typical range is <= 0 mapping to no anomaly and > 0 mapping
        /// to anomaly, but not all algorithms work that way. FastTree is a good counter example.
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public float GetPredictionScore(Dictionary<string, float> properties)
        {
            // Returns 0 when there is no model or no prediction.
            BinaryClassificationPrediction? prediction = GetPrediction(properties);
            if (prediction != null)
            {
                return prediction.Score;
            }
            return 0.0F;
        }

        /// <summary>
        /// Chooses the input shape by model type: ML.NET models get BinaryClassificationData and
        /// any other type gets TensorflowData, both built from the properties through the model's
        /// column mappings. With a null model the first test compares null with MLDotNet and fails,
        /// the second test also fails, and null is returned.
        /// </summary>
        private BinaryClassificationPrediction? GetPrediction(Dictionary<string, float> properties)
        {
            if (_trainedModel?.PredictionModelType == PredictionModelType.MLDotNet)
            {
                BinaryClassificationData data = BinaryClassificationData.GetData(properties, _trainedModel.ColumnMappings);
                BinaryClassificationPrediction? prediction = _trainedModel.Predict(data);
                if (prediction != null)
                {
                    return prediction;
                }
            }
            else if (_trainedModel != null)
            {
                TensorflowData data = TensorflowData.GetData(properties, _trainedModel.ColumnMappings);
                BinaryClassificationPrediction? prediction = _trainedModel.Predict(data);
                if (prediction != null)
                {
                    return prediction;
                }
            }
            return null;
        }

        /// <summary>
        /// Stores one labelled sample for later retraining. This happens only when the property
        /// count fits the model, retraining settings exist under this model's key, and their level
        /// is Immediate or GatherDataOnly; otherwise it logs and returns. A missing connection
        /// throws instead of returning.
        /// </summary>
        public async Task ReportAnomalyDataAsync(Dictionary<string, float> properties, bool isAnomaly)
        {
            // The underlying Digital Twin model might change at runtime so we need to double check that
            // the size of the properties is the same as the column count.
            if (_trainedModel?.ColumnMappings.Count != properties.Count + 1)
            {
                _logger?.LogError("Skipping report of new training data - Invalid set of properties for retraining data.");
                return;
            }

            if (properties == null || properties.Count == 0)
            {
                _logger?.LogError("Skipping report of new training data - The properties are not set.");
                return;
            }
            // Uses the names Initialize set; both are empty if Initialize never ran.
            string key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(_dtModelName, _algoReferenceName);
            if (_connection == null) throw new Exception("The GridConnection is not established.");
            Cache<string, MachineLearningAlgorithmRetrainingSettings>? retrainingSettingsCache =
                    GetAlgoRetrainingSettingsCache(_connection);
            if (retrainingSettingsCache == null)
            {
                _logger?.LogError("Skipping report of new training data - The retraining settings cache is not initialized.");
                return;
            }
            CacheResponse<string, MachineLearningAlgorithmRetrainingSettings> settingsResult =
                        await retrainingSettingsCache.ReadAsync(key);
            // Any result other than Retrieved, including a store error, is treated as missing
            // settings.
            if (settingsResult.Result != ServerResult.Retrieved)
            {
                _logger?.LogError($"Skipping report of new training data - The retraining settings for {key} could not be found.");
                return;
            }
            MachineLearningAlgorithmRetrainingSettings settings = settingsResult.Value;

            // If the algorithm retraining settings are not setup to enable retraining data gathering,
            // then don't gather the data.
            if (settings.AutoRetrainingLevel != RetrainingLevel.Immediate &&
                settings.AutoRetrainingLevel != RetrainingLevel.GatherDataOnly)
            {
                _logger?.LogWarning($"Skipping report of new training data - The retraining settings for {key} are not set to enable data gathering.");
                return;
            }
            List<float> values = new List<float>();
            // Values are kept in file-position order with the label skipped: positions 0 Temp, 1
            // label, 2 Pressure give [Temp, Pressure]. CSV export and retraining read them back in
            // that same order. A mapping whose name is absent from properties makes the indexer
            // throw KeyNotFoundException.
            foreach (MachineLearningColumnMapping m in _trainedModel!.ColumnMappings.OrderBy((MachineLearningColumnMapping m) => m.ColumnPositionInFile))
            {
                if (m.InternalIndex != -1)
                {
                    values.Add(properties[m.ColumnName]);
                }
            }

            RetrainingData data = new RetrainingData();
            data.Values = values;
            data.IsAnomaly = isAnomaly;
            // Without a manager the sample is dropped and only an informational line is logged.
            if (RetrainingDataManager != null)
            {
                await RetrainingDataManager.AddDataAsync(_dtModelName, _algoReferenceName, data);
            }
            else
            {
                _logger?.LogInformation("Skipping adding new training data for model " + _dtModelName + ". The RetrainingDataManager is not initialized.");
            }
        }

        /// <summary>
        /// Builds CSV text from a header line made by GetCsvHeaders, then one row per stored data
        /// point with features and label put back in file-position order. Returns an empty string
        /// when there is no manager or no model.
        /// </summary>
        public async Task<string> GetNewTrainingDataAsCsvFileAsync()
        {
            if (RetrainingDataManager == null || _trainedModel == null) return string.Empty;

            IReadOnlyList<RetrainingData> dataPointsJson = await RetrainingDataManager.GetDataAsync(_dtModelName, _algoReferenceName);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(GetCsvHeaders());
            foreach (RetrainingData dp in dataPointsJson)
            {
                List<string> rowData = new List<string>();
                int index = 0;
                if (_trainedModel.ColumnMappings != null && _trainedModel.ColumnMappings.Count > 0)
                {
                    // Puts the label back at its file position: with the mappings above and values
                    // [21.5, 3.2] flagged as an anomaly, the row is 21.5,True,3.2. Each data point
                    // must hold at least one value per feature mapping, or ElementAt throws.
                    foreach (MachineLearningColumnMapping m in _trainedModel.ColumnMappings.OrderBy((MachineLearningColumnMapping m) => m.ColumnPositionInFile))
                    {
                        if (m.InternalIndex == -1)
                        {
                            rowData.Add(dp.IsAnomaly.ToString());
                        }
                        else
                        {
                            // The invariant culture keeps the decimal separator as '.', so a value
                            // such as 3.2 never gains a comma that would split the CSV field.
                            rowData.Add(dp.Values.ElementAt(index).ToString(System.Globalization.CultureInfo.InvariantCulture));
                            ++index;
                        }
                    }
                    sb.AppendLine(string.Join(",", rowData));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds training rows from the data points using the supplied mappings rather than the
        /// model's own, retrains, and saves through SaveAlgorithmToStoreAsync. Returns false when
        /// there is no model, or when any step throws, after logging.
        /// </summary>
        public async Task<bool> RetrainBinaryClassificationModelAsync(List<RetrainingData> newDatapoints, List<MachineLearningColumnMapping> columnMappings)
        {
            if (_trainedModel != null)
            {
                try
                {
                    // One dictionary serves every row; each pass overwrites the same feature keys
                    // before the dictionary is handed to GetData for that row.
                    Dictionary<string, float> data = new Dictionary<string, float>();
                    List<BinaryClassificationData> retrainingData = new List<BinaryClassificationData>();
                    foreach (RetrainingData newData in newDatapoints)
                    {
                        // index steps through newData.Values in the same order as the feature
                        // mappings, matching the order used when the sample was reported.
                        int index = 0;
                        foreach (MachineLearningColumnMapping m in columnMappings.OrderBy((MachineLearningColumnMapping m) => m.ColumnPositionInFile))
                        {
                            if (m.InternalIndex != -1)
                            {
                                data[m.ColumnName] = newData.Values.ElementAt(index);
                                ++index;
                            }
                        }
                        // Rows for which GetData returns null are left out of the retraining set.
                        BinaryClassificationData? formattedNewData = BinaryClassificationData.GetData(data, columnMappings, newData.IsAnomaly);
                        if (formattedNewData != null)
                        {
                            retrainingData.Add(formattedNewData);
                        }
                    }
                    MemoryStream trainedAlgorithmAsMemoryStream = _trainedModel.RetrainAlgorithm(retrainingData);
                    return await SaveAlgorithmToStoreAsync(_dtModelName, _algoReferenceName, trainedAlgorithmAsMemoryStream);
                }
                catch (Exception ex)
                {
                    if (_logger != null)
                    {
                        _logger.LogError("Unable to save the retrained algorithm. " + ex.Message);
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Exports the stored algorithm as a zip in the layout the zip constructor reads:
        /// &lt;reference&gt;.json holding indented metadata, and &lt;reference&gt;.onnx for
        /// TensorFlow or &lt;reference&gt;.zip otherwise. The algorithm bytes and the metadata must
        /// both be Retrieved, or it throws.
        /// </summary>
        public async Task<Stream> GetAlgorithmFromStoreAsync()
        {
            if (_connection == null) throw new Exception("The GridConnection is not established.");
            string key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(_dtModelName, _algoReferenceName);
            Cache<string, byte[]>? cache = GetAlgoContentCache(_connection);
            // If the lookup gives null, a cache is built directly on the same namespace and is not
            // added to the shared dictionary.
            if (cache == null)
            {
                cache = new CacheBuilder<string, byte[]>(Constants.MachineLearningAlgorithmsNamespace, _connection).Build();
            }
            CacheResponse<string, byte[]> algoResult = await cache.ReadAsync(key);
            if (algoResult.Result != ServerResult.Retrieved)
            {
                string errMsg = $"Unable to retrieve current version of the algorithm {_algoReferenceName} for model {_dtModelName}. ({algoResult.Result})";
                _logger?.LogError(errMsg);
                throw new Exception(errMsg);
            }
            CacheResponse<string, MachineLearningTrainedAlgorithmInfo> algoInfoResult = await GetAlgoInfoCache(_connection).ReadAsync(key);
            if (algoInfoResult.Result != ServerResult.Retrieved)
            {
                string errMsg = $"Unable to retrieve metadata for current version of the algorithm {_algoReferenceName} for model {_dtModelName}. ({algoInfoResult.Result})";
                _logger?.LogError(errMsg);
                throw new Exception(errMsg);
            }
            MachineLearningTrainedAlgorithmInfo info = algoInfoResult.Value;

            MemoryStream result = new MemoryStream();
            // leaveOpen is true, so disposing the archive writes the zip's central directory but
            // leaves result open. The stream is rewound only after that, so the caller reads a
            // complete zip from its start.
            using (ZipArchive archive = new ZipArchive(result, ZipArchiveMode.Create, true))
            {
                using (Stream entryStream = archive.CreateEntry(_algoReferenceName + ".json").Open())
                {
                    using (StreamWriter writer = new StreamWriter(entryStream))
                    {
                        writer.Write(JsonConvert.SerializeObject(info, Newtonsoft.Json.Formatting.Indented));
                    }
                }
                string extension = ".zip";
                if (info.AlgorithmType == BinaryClassificationAlgorithm.TensorFlowModel)
                {
                    extension = ".onnx";
                }
                using (Stream assemblyEntryStream = archive.CreateEntry(_algoReferenceName + extension).Open())
                {
                    using (MemoryStream currentVersion = new MemoryStream(algoResult.Value))
                    {
                        currentVersion.CopyTo(assemblyEntryStream);
                    }
                }
            }
            result.Seek(0, SeekOrigin.Begin);
            return result;
        }

        /// <summary>
        /// Deletes every metadata, algorithm, retraining-settings and retraining-data entry whose
        /// key starts with the model name plus two underscores, which covers every algorithm of
        /// that model. The separator keeps model Pump from matching keys of model Pump2. It opens
        /// its own connection from the connection string.
        /// </summary>
        public static async Task RemoveAllMlDataAndSettingsForModelAsync(string dtModelName, string aldatorConnectionString)
        {
            GridConnection conn = GridConnection.Connect(aldatorConnectionString);
            Cache<string, MachineLearningTrainedAlgorithmInfo>? infoCache = GetAlgoInfoCache(conn);
            Cache<string, byte[]>? algorithmAsByteArrayCache = GetAlgoContentCache(conn);
            Cache<string, MachineLearningAlgorithmRetrainingSettings>? retrainingSettingsCache = GetAlgoRetrainingSettingsCache(conn);
            // Retraining data has no shared cache dictionary, so a cache on its namespace is built
            // here on each call.
            Cache<string, byte[]> retrainingDataCache = new CacheBuilder<string, byte[]>(Constants.MachineLearningRetrainingDataNamespace, conn).Build();

            // Keys are found by querying all objects of each cache and filtering by prefix on the
            // client; removals are awaited one at a time.
            IEnumerable<string>? infoKeys = infoCache.QueryObjects().SelectKeys(infoCache);
            if (infoKeys != null && infoKeys.Count() > 0)
            {
                foreach (string key in infoKeys)
                {
                    if (key.StartsWith(dtModelName + "__"))
                    {
                        await infoCache.RemoveAsync(key);
                    }
                }
            }

            IEnumerable<string>? algoByteArrayKeys = algorithmAsByteArrayCache.QueryObjects().SelectKeys(algorithmAsByteArrayCache);
            if (algoByteArrayKeys != null && algoByteArrayKeys.Count() > 0)
            {
                foreach (string key in algoByteArrayKeys)
                {
                    if (key.StartsWith(dtModelName + "__"))
                    {
                        await algorithmAsByteArrayCache.RemoveAsync(key);
                    }
                }
            }

            IEnumerable<string>? retrainingSettingsKeys = retrainingSettingsCache.QueryObjects().SelectKeys(retrainingSettingsCache);
            if (retrainingSettingsKeys != null && retrainingSettingsKeys.Count() > 0)
            {
                foreach (string key in retrainingSettingsKeys)
                {
                    if (key.StartsWith(dtModelName + "__"))
                    {
                        await retrainingSettingsCache.RemoveAsync(key);
                    }
                }
            }

            IEnumerable<string>? retrainingDataKeys = retrainingDataCache.QueryObjects().SelectKeys(retrainingDataCache);
            if (retrainingDataKeys != null && retrainingDataKeys.Count() > 0)
            {
                foreach (string key in retrainingDataKeys)
                {
                    if (key.StartsWith(dtModelName + "__"))
                    {
                        await retrainingDataCache.RemoveAsync(key);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the manager's result, or false after logging when no manager exists.
        /// </summary>
        public async Task<bool> SaveAlgorithmToStoreAsync(string dtModelName, string algoReferenceName, MemoryStream ms)
        {
            if (RetrainingDataManager != null)
            {
                return await RetrainingDataManager.SaveRetrainedAlgorithm(dtModelName, algoReferenceName, ms);
            }
            else
            {
                _logger?.LogError("Could not save the retrained algorithm because the Retraining Data Manager is not initialized.");
            }
            return false;
        }
        /// <summary>
        /// Removes the algorithm bytes and the metadata under this instance's key. A result other
        /// than Removed is only logged, and the second removal still runs; retraining settings and
        /// data stay in place.
        /// </summary>
        public async Task DeleteAlgorithmAsync()
        {
            if (_connection == null) throw new Exception("The GridConnection is not established.");
            Cache<string, byte[]>? algorithmAsByteArrayCache = GetAlgoContentCache(_connection);
            Cache<string, MachineLearningTrainedAlgorithmInfo> infoCache = GetAlgoInfoCache(_connection);
            string key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(_dtModelName, _algoReferenceName);

            CacheResponse<string, byte[]> algoResult = await algorithmAsByteArrayCache.RemoveAsync(key);
            if (algoResult.Result != ServerResult.Removed)
            {
                string errMsg = $"Unable to remove current version of the algorithm {_algoReferenceName} for model {_dtModelName}. ({algoResult.Result})";
                _logger?.LogError(errMsg);
            }

            CacheResponse<string, MachineLearningTrainedAlgorithmInfo> algoInfoResult = await infoCache.RemoveAsync(key);
            if (algoInfoResult.Result != ServerResult.Removed)
            {
                string errMsg = $"Unable to remove current version of the algorithm {_algoReferenceName} for model {_dtModelName}. ({algoInfoResult.Result})";
                _logger?.LogError(errMsg);
            }
        }

        /// <summary>
        /// Writes metadata, then retraining settings, then algorithm bytes under the key built from
        /// the model name and the metadata's reference name; each write must report Added or
        /// Updated. A metadata failure throws at once. A settings or content failure first removes
        /// every ML entry of the whole model, other algorithms included, and then throws.
        /// </summary>
        public static async Task AddRuleBasedAlgorithmAndMetadataToStore(string dtModelName, string aldatorConnectionString,
            MachineLearningTrainedAlgorithmInfo algoInfo, MachineLearningAlgorithmRetrainingSettings retrainingSettings, byte[] algorithmFileContent, ILogger? logger)
        {
            string key = MachineLearningTrainedAlgorithmInfo.GetStoreKey(dtModelName, algoInfo.ReferenceName);
            GridConnection conn = await GridConnection.ConnectAsync(aldatorConnectionString);
            CacheResponse<string, MachineLearningTrainedAlgorithmInfo> algoInfoResult =
                   await GetAlgoInfoCache(conn).AddOrUpdateAsync(key, algoInfo);
            if (algoInfoResult.Result != ServerResult.Added && algoInfoResult.Result != ServerResult.Updated)
            {
                string errMsg = $"Could not add metadata for algorithm {algoInfo.ReferenceName} and model {dtModelName}.";
                logger?.LogError(errMsg);
                throw new Exception(errMsg);
            }

            CacheResponse<string, MachineLearningAlgorithmRetrainingSettings> retrainingSettingsResult =
                   await GetAlgoRetrainingSettingsCache(conn).AddOrUpdateAsync(key, retrainingSettings);
            if (retrainingSettingsResult.Result != ServerResult.Added && retrainingSettingsResult.Result != ServerResult.Updated)
            {
                await RemoveAllMlDataAndSettingsForModelAsync(dtModelName, aldatorConnectionString);
                string errMsg = $"Could not add retraining settings for algorithm {algoInfo.ReferenceName} and model {dtModelName}.";
                logger?.LogError(errMsg);
                throw new Exception(errMsg);
            }

            CacheResponse<string, byte[]> algoContentResult =
                   await GetAlgoContentCache(conn).AddOrUpdateAsync(key, algorithmFileContent);
            if (algoContentResult.Result != ServerResult.Added && algoContentResult.Result != ServerResult.Updated)
            {
                await RemoveAllMlDataAndSettingsForModelAsync(dtModelName, aldatorConnectionString);
                string errMsg = $"Could not add file content for algorithm {algoInfo.ReferenceName} and model {dtModelName}.";
                logger?.LogError(errMsg);
                throw new Exception(errMsg);
            }
        }

        /// <summary>
        /// Imports an algorithm zip into the store for a model. It finds the metadata and algorithm
        /// entries the same way the zip constructor does, writes the algorithm bytes and metadata,
        /// then stamps the existing retraining settings with the current UTC time and the algorithm
        /// type. Problems with the zip contents log and return, while store problems throw;
        /// disposing the archive also closes the passed stream.
        /// </summary>
        public static void AddCodeBasedAlgorithmFileAndMetadataToStore(string dtModelName, string aldatorConnectionString,
            Stream stream, ILogger? logger)
        {
            GridConnection conn = GridConnection.Connect(aldatorConnectionString);
            Cache<string, byte[]> algorithmCache = GetAlgoContentCache(conn);
            Cache<string, MachineLearningTrainedAlgorithmInfo> infoCache = GetAlgoInfoCache(conn);
            Cache<string, MachineLearningAlgorithmRetrainingSettings> retrainingSettingsCache = GetAlgoRetrainingSettingsCache(conn);
            using (ZipArchive archive = new ZipArchive(stream))
            {
                ZipArchiveEntry? infoEntry = archive.Entries.FirstOrDefault(e =>
                 string.Compare(Path.GetExtension(e.Name), ".json", StringComparison.InvariantCultureIgnoreCase) == 0);
                if (infoEntry == null)
                {
                    if (logger == null) return;
                    logger.LogError("The Digital Twin model includes a machine learning algorithm but it is missing metadata.");
                    return;
                }
                if (logger != null) logger.LogInformation("Found the metadata file: " + infoEntry.FullName);
                string? text;
                using (Stream stream2 = infoEntry.Open())
                {
                    using (var reader = new StreamReader(stream2))
                    {
                        text = reader.ReadToEnd();
                        if (logger != null) logger.LogInformation("Content: " + text);
                    }
                }
                if (string.IsNullOrEmpty(text))
                {
                    if (logger == null) return;
                    logger.LogError("The Digital Twin model's metadata file is empty. The Machine Learning algorithm will be deployed.");
                    return;
                }
                MachineLearningTrainedAlgorithmInfo? algoInfo = JsonConvert.DeserializeObject<MachineLearningTrainedAlgorithmInfo>(text);
                if (algoInfo == null)
                {
                    if (logger == null) return;
                    logger.LogError("The Digital Twin model's metadata file does not contain Machine Learning algorithm info. No Machine Learning algorithm will be deployed.");
                    return;
                }
                // Replaces the metadata's model name, as the zip constructor does, so the stored
                // metadata names this model.
                algoInfo.DigitalTwinModelName = dtModelName;

                string algorithmFileName = string.Empty;
                if (algoInfo.AlgorithmType == BinaryClassificationAlgorithm.TensorFlowModel)
                {
                    algorithmFileName = Path.GetFileNameWithoutExtension(infoEntry.FullName) + ".onnx";
                }
                else
                {
                    algorithmFileName = Path.GetFileNameWithoutExtension(infoEntry.FullName) + ".zip";
                }

                ZipArchiveEntry? algorithmEntry = archive.Entries.FirstOrDefault(e =>
                        e.FullName == algorithmFileName);
                if (algorithmEntry == null)
                {
                    if (logger == null) return;
                    logger.LogError("The model refers to a machine learning algorithm exported as " + algorithmFileName + ", but the zip file does not contain such file.");
                    return;
                }

                using (Stream stream2 = algorithmEntry.Open())
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream2.CopyTo(ms);
                        // The key uses the metadata's ReferenceName, not the file names inside the
                        // archive.
                        string storeKey = MachineLearningTrainedAlgorithmInfo.GetStoreKey(dtModelName, algoInfo!.ReferenceName);

                        if (logger != null)
                            logger.LogInformation("Adding the Machine Learning trained algorithm '" + storeKey + "' to the cache.");

                        CacheResponse<string, byte[]> algoResult =  algorithmCache.AddOrUpdate(storeKey, ms.ToArray());
                        // An AlreadyExistsError result gets its own message; any other result
                        // besides Added or Updated also throws.
                        if (algoResult.Result == ServerResult.AlreadyExistsError)
                        {
                            throw new Exception("The '" + storeKey + "' machine learning algorithm file already exists in the AldaTor service.");
                        }
                        else
                        if (algoResult.Result != ServerResult.Added && algoResult.Result != ServerResult.Updated)
                        {
                            throw new Exception($"Unexpected error adding machine learning algorithm file '{storeKey}' for {algoInfo.DigitalTwinModelName} to the AldaTor cache: {algoResult.Result}");
                        }

                        CacheResponse<string, MachineLearningTrainedAlgorithmInfo> algoInfoResult = infoCache.AddOrUpdate(storeKey, algoInfo);
                        if (algoInfoResult.Result == ServerResult.AlreadyExistsError)
                        {
                            throw new Exception("The '" + storeKey + "' machine learning metadata already exists in the AldaTor service.");
                        }
                        else
                        if (algoInfoResult.Result != ServerResult.Added && algoInfoResult.Result != ServerResult.Updated)
                        {
                            throw new Exception($"Unexpected error adding machine learning metadata '{storeKey}' for {algoInfo.DigitalTwinModelName} to the AldaTor cache: {algoInfoResult.Result}");
                        }

                        if (logger != null) logger.LogInformation("Update the time of last update for the model and algorithm type.");
                        // The settings must already exist under this key. The algorithm and
                        // metadata are written before this read, so a missing-settings failure
                        // leaves them stored.
                        CacheResponse<string, MachineLearningAlgorithmRetrainingSettings> retrainingSettingsResults =
                                retrainingSettingsCache.Read(storeKey);
                        if (retrainingSettingsResults.Result != ServerResult.Retrieved)
                        {
                            throw new Exception("The '" + storeKey + "' machine learning retraining settings could not be found in the AldaTor service.");
                        }

                        MachineLearningAlgorithmRetrainingSettings settings = retrainingSettingsResults.Value;
                        settings.TimeOfLastUpdate = DateTimeOffset.UtcNow;
                        settings.AlgorithmType = algoInfo.AlgorithmType;


                        CacheResponse<string, MachineLearningAlgorithmRetrainingSettings> updateResult = retrainingSettingsCache.Update(storeKey, settings);
                        // Only Updated is accepted here; Added does not count as success for this
                        // write.
                        if (updateResult.Result != ServerResult.Updated)
                        {
                            throw new Exception("The '" + storeKey + "' machine learning retraining settings could not be updated in the AldaTor service.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the metadata entry of an algorithm zip and returns its reference name and
        /// type, throwing in the cases where the importers log and return. Disposing the archive
        /// disposes the passed stream, so a caller that needs the zip again must supply another
        /// stream.
        /// </summary>
        public static (string referenceName, BinaryClassificationAlgorithm algorithmType) GetAlgorithmReferenceNameFromResourceFile(Stream stream)
        {
            using (ZipArchive archive = new ZipArchive(stream))
            {
                ZipArchiveEntry? infoEntry = archive.Entries.FirstOrDefault(e =>
                 string.Compare(Path.GetExtension(e.Name), ".json", StringComparison.InvariantCultureIgnoreCase) == 0);
                if (infoEntry == null)
                {
                    throw new Exception("The Digital Twin model includes a machine learning algorithm but it is missing metadata.");
                }
                using (Stream stream2 = infoEntry.Open())
                {
                    using (var reader = new StreamReader(stream2))
                    {
                        string? text = reader.ReadToEnd();
                        if (string.IsNullOrEmpty(text))
                        {
                            throw new Exception("The Digital Twin model's metadata file is empty. The Machine Learning algorithm will be deployed.");
                        }
                        MachineLearningTrainedAlgorithmInfo? algoInfo = JsonConvert.DeserializeObject<MachineLearningTrainedAlgorithmInfo>(text);
                        if (algoInfo == null)
                        {
                            throw new Exception("The Digital Twin model's metadata file does not contain Machine Learning algorithm info. No Machine Learning algorithm will be deployed.");
                        }
                        return (algoInfo.ReferenceName, algoInfo.AlgorithmType);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the model and reference names for the store key from the metadata, then builds the
        /// predictor. TensorFlowModel metadata gets the TensorFlow constructor with the mapping
        /// count minus one (4 mappings give 3), the same feature count the +1 check in
        /// ReportAnomalyDataAsync expects. Every other type is loaded as ML.NET and tagged with the
        /// metadata's algorithm type. Column mappings are attached after construction for GetData
        /// and Predict to use.
        /// </summary>
        internal void Initialize(MachineLearningTrainedAlgorithmInfo algorithmInfo, MemoryStream trainedModelAsStream, ILogger? logger)
        {
            _dtModelName = algorithmInfo.DigitalTwinModelName;
            _algoReferenceName = algorithmInfo.ReferenceName;
            this.AlgorithmInfo = algorithmInfo;
            _logger = logger;
            PredictionModelType type = PredictionModelType.MLDotNet;
            if (algorithmInfo.AlgorithmType == BinaryClassificationAlgorithm.TensorFlowModel)
            {
                type = PredictionModelType.TensorFlow;
            }
            if (type == PredictionModelType.MLDotNet)
            {
                _trainedModel = new BinaryClassificationPredictionModel(trainedModelAsStream);
                _trainedModel.AlgorithmType = algorithmInfo.AlgorithmType;
            }
            else
            {
                _trainedModel = new BinaryClassificationPredictionModel(trainedModelAsStream, algorithmInfo.ColumnMappings.Count - 1);
                _trainedModel.AlgorithmType = BinaryClassificationAlgorithm.TensorFlowModel;
            }

            _trainedModel.ColumnMappings = algorithmInfo.ColumnMappings;
        }

        /// <summary>
        /// Names the columns in file-position order and writes Anomaly for the label mapping, so
        /// the headers line up with the rows of the CSV export, for example Temp,Anomaly,Pressure.
        /// Returns an empty string when there is no model.
        /// </summary>
        private string GetCsvHeaders()
        {
            if (_trainedModel == null) return string.Empty;
            List<string> list = new List<string>();
            foreach (MachineLearningColumnMapping m in _trainedModel.ColumnMappings.OrderBy((MachineLearningColumnMapping m) => m.ColumnPositionInFile))
            {
                if (m.InternalIndex != -1)
                {
                    list.Add(m.ColumnName);
                }
                else
                {
                    list.Add("Anomaly");
                }
            }
            return string.Join(",", list);
        }
    }
}
