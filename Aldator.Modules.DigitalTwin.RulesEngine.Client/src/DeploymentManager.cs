using Aldator.Client;
using GridDeployment = Aldator.Client.GridDeployment;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelParser;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Parser;
using Aldator.Modules.Common;
using Aldator.Modules.MachineLearning;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace Aldator.Modules.DigitalTwin.RulesEngine.Client
{
    /// <summary>
    /// Represents deployment manager that manages IG deployment, models and algorithms.
    /// </summary>
    public class DeploymentManager
    {
        private const string IG_WORKER_DIR = "Aldator.Modules.DigitalTwin.RulesEngine.IgHost";
        private const string IG_EXE_NAME = "Aldator.Modules.DigitalTwin.RulesEngine.IgHost.exe";

        private static ConcurrentDictionary<GridConnection, Cache<string, RuleBasedModelDefinition>> _ruleBasedModelDefinitionCacheOfCaches =
            new ConcurrentDictionary<GridConnection, Cache<string, RuleBasedModelDefinition>>();

        private static Cache<string, RuleBasedModelDefinition> GetRuleBasedModelDefinitionCache(GridConnection conn)
        {
            return _ruleBasedModelDefinitionCacheOfCaches.GetOrAdd(conn,
                new CacheBuilder<string, RuleBasedModelDefinition>(Constants.RulesEngineModelDefinitionsNamespace, conn)
                .SetSerialization(
                    DefaultModuleSerialization.Serialize,
                    DefaultModuleSerialization.Deserialize<RuleBasedModelDefinition>)
                .Build());
        }

        /// <summary>
        /// Start the IG for the Rule Based Engine.
        /// </summary>
        /// <param name="conn">The Grid client connection.</param>
        /// <param name="digitalTwinModelName">The name of the digital twin model.</param>
        /// <param name="simEnabled">Whether simulation support is enabled on the IG.</param>
        /// <param name="logger">The logger.</param>
        public static async Task StartRulesEngineModel(GridConnection conn, string digitalTwinModelName, bool simEnabled, ILogger logger)
        {
            string igName = Constants.CreateModuleIGName(digitalTwinModelName);

            // Option to enable simulation support on the ig
            GridDeployment.InvocationGridOptions igOptions = new GridDeployment.InvocationGridOptions()
            {
                EnableSimulationSupport = simEnabled
            };

            RulesEngineStartupParams igStartupParams = new RulesEngineStartupParams(digitalTwinModelName);
            string igStartupParamsAsString = System.Text.Json.JsonSerializer.Serialize(igStartupParams);
            byte[] igStartupParamsSerialized = System.Text.Encoding.UTF8.GetBytes(igStartupParamsAsString);

            GridDeployment.InvocationGridManager.StartPreinstalledIG(
                conn, igName, IG_EXE_NAME, "", IG_WORKER_DIR, igStartupParamsSerialized, igOptions);

            StatsMetadata statsMetadata = new StatsMetadata(digitalTwinModelName, "Model", "DotNetCore");
            await StatsMetadata.AddStatsMetadataAsync(conn, statsMetadata);
        }

        /// <summary>
        /// Add a RulesEngine Module to the AldaTor cache, so that it can be discovered by the Invocation Grid running the Rules Engine runtime.
        /// </summary>
        public static async Task<(List<string> AlgorithmReferenceNames, bool HasSimulationRules)> AddRulesBasedModelToCacheAsync(
            byte[] zipFileContent,
            string digitalTwinModelName,
            GridConnection conn,
            ILogger logger)
        {
            using var mainZipStream = new MemoryStream(zipFileContent);
            using ZipArchive archive = new ZipArchive(mainZipStream, ZipArchiveMode.Read);
            // Find the JSON of the model definition from the zip file, and get its content.
            var expectedEntry = "ModelDefinition-" + digitalTwinModelName + ".json";
            ZipArchiveEntry? modelDefinitionZipEntry = archive.GetEntry(expectedEntry);
            if (modelDefinitionZipEntry == null)
            {
                throw new Exception("The zip file for the model does not contain the expected " +
                    expectedEntry +
                    " file. Please use the Development Tool to export a valid zip package.");
            }
            using var zipStream = modelDefinitionZipEntry.Open();
            string modelAsJson;
            using (StreamReader reader = new StreamReader(zipStream))
            {
                modelAsJson = reader.ReadToEnd();
            }
            var (model, errors) = DeserializeAndValidateModel(modelAsJson);
            if (errors?.Count > 0)
            {
                var errorMessages = "The model is not valid and cannot be deployed as is. Please use the Development Tool to load the model and fix its issues: " +
                    string.Join(". ", errors.Select(e => e.RuleName + ":" + e.ErrorMessage));
                throw new Exception(errorMessages, new Exception(string.Join(". ", errors.Select(e => e.RuleName + ":" + e.ErrorMessage))));
            }

            // Cache the model file content. Keep the original name of the file, so that when we load it back, the name is exactly the same.
            GetRuleBasedModelDefinitionCache(conn).AddOrUpdate(digitalTwinModelName, model);

            // For every algorithm, find the ONNX/MLX file in the zip file, read it, and store its content with algorithm's metadata.
            List<string> algoNames = new List<string>();
            if (model.MachineLearningTrainedAlgorithmInfos?.Any() == true)
            {
                foreach (MachineLearningTrainedAlgorithmInfo algoInfo in model.MachineLearningTrainedAlgorithmInfos)
                {
                    var algoStoreKey = MachineLearningTrainedAlgorithmInfo.GetStoreKey(
                        algoInfo.DigitalTwinModelName, algoInfo.ReferenceName);

                    // Copy mandatory Retraining settings to share over other apps
                    MachineLearningAlgorithmRetrainingSettings retrainSettings =
                        model.MachineLearningAlgorithmRetrainingSettings
                        .FirstOrDefault(s => s.AlgorithmReferenceName == algoInfo.ReferenceName);
                    if (retrainSettings == null)
                    {
                        logger.LogError("Skipping - Retraining settings could not be found for algorithm " + algoInfo.ReferenceName + ".");
                        continue;
                    }

                    retrainSettings.TimeOfLastUpdate = DateTime.UtcNow;

                    // Find the ML algorithm ONNX file
                    string algorithmFileName = string.Empty;
                    if (algoInfo.AlgorithmType == BinaryClassificationAlgorithm.TensorFlowModel)
                    {
                        algorithmFileName = algoStoreKey + ".onnx";
                    }
                    else 
                    {
                        algorithmFileName = algoStoreKey + ".zip";
                    }
                    ZipArchiveEntry algorithmZipEntry = archive.Entries.FirstOrDefault(e => e.FullName == algorithmFileName);
                    if (algorithmZipEntry == null)
                    {
                        logger.LogError("Skipping - The model refers to a machine learning algorithm exported as " +
                            algorithmFileName + ", but the zip file does not contain such file.");
                        continue;
                    }

                    using (var mlZipStream = algorithmZipEntry.Open())
                    {
                        // Copy to a memory stream so that we can send it to the Grid as a byte array.
                        using var ms = new MemoryStream();
                        mlZipStream.CopyTo(ms);
                        await AnomalyDetectionManager.AddRuleBasedAlgorithmAndMetadataToStore(
                            digitalTwinModelName,
                            conn.ConnectionString,
                            algoInfo,
                            retrainSettings,
                            ms.ToArray(),
                            logger);

                        algoNames.Add(algoInfo.ReferenceName);
                    }
                }
            }
            return (AlgorithmReferenceNames: algoNames, HasSimulationRules: model.SimulationRules?.Count() > 0);
        }

        /// <summary>
        /// Remove a RulesEngine Module from the AldaTor cache.
        /// </summary>
        /// <param name="moduleName">The name of the module to remove.</param>
        /// <param name="conn">The Grid client connection.</param>
        public static async Task RemoveRuleBasedModuleFromDefinitionAsync(string moduleName, GridConnection conn)
        {
            await GetRuleBasedModelDefinitionCache(conn).RemoveAsync(moduleName);
        }

        /// <summary>
        /// Parse a model that is meant for the rule-based engine, and validate it.
        /// We return both the model and the errors (if any).
        /// </summary>
        /// <param name="modelAsJson">The JSON that defines the model.</param>
        /// <returns>The tuple of objects representing the model and the validation errors.</returns>
        public static (RuleBasedModelDefinition Model, List<ValidationError> Errors) DeserializeAndValidateModel(string modelAsJson)
        {
            RuleBasedModelDefinition modelToValidate = JsonConvert.DeserializeObject<RuleBasedModelDefinition>(modelAsJson);
            List<ValidationError> errors = new List<ValidationError>();

            SchemaDefinition schema = ParserStatics.GetSchemaDefinition(modelToValidate.LanguageVersion);

            // Validate the built-in definitions.
            VerifyBuiltInProperties(modelToValidate, schema, errors);

            // Validate the custom properties definitions.
            VerifyPropertyNames("Instance", modelToValidate.InstancePropertyDefinitions, errors);
            VerifyPropertyNames("Incoming", modelToValidate.MessagePropertiesDefinition.Incoming, errors);

            if (errors.Count > 0)
            {
                errors.Add(new ValidationError()
                {
                    ErrorMessage = "Because of errors in the properties definition, we cannot complete the rules validation. Please fix the properties errors first."
                });
            }
            else
            {
                // Parse all rules for all blocks.
                // Since each list of rules has a different type, we don't want to convert it to a list of generic rules, so that we don't lose info.
                // So, we will create a dictionary where the key is the rule collection, and the value will be the type we will use to parse them.
                Dictionary<List<ModelRule>, RuleType> ruleCollections = new Dictionary<List<ModelRule>, RuleType>();
                if (modelToValidate.MessageRules != null && modelToValidate.MessageRules.Count > 0)
                {
                    ruleCollections.Add(modelToValidate.MessageRules, RuleType.MessageRule);
                }
                if (modelToValidate.SimulationRules != null && modelToValidate.SimulationRules.Count > 0)
                {
                    ruleCollections.Add(modelToValidate.SimulationRules, RuleType.Simulation);
                }
                if (modelToValidate.TimerDefinitions.Count > 0)
                {
                    foreach (RulesEngineTimerDefinition timer in modelToValidate.TimerDefinitions)
                    {
                        if (timer.Rules.Count > 0)
                        {
                            ruleCollections.Add(timer.Rules, RuleType.Timer);
                        }
                        else
                        {
                            errors.Add(new ValidationError()
                            {
                                ErrorMessage = "Timer " + timer.Name + " has no rules. Every timer needs at least one rule.",
                                Position = 0
                            });
                        }
                    }
                }

                foreach (KeyValuePair<List<ModelRule>, RuleType> kvp in ruleCollections)
                {
                    foreach (ModelRule modelRule in kvp.Key)
                    {
                        try
                        {
                            ParsedRule? rule = ParserStatics.Parse(modelRule, modelToValidate, kvp.Value);
                            if (rule == null)
                            {
                                errors.Add(new ValidationError()
                                {
                                    ErrorMessage = $"Rule could not be parsed correctly as {kvp.Value}.",
                                    RuleName = modelRule.Name,
                                    Position = 0
                                });
                            }
                        }
                        catch (ParsingException ex)
                        {
                            errors.Add(new ValidationError()
                            {
                                ErrorMessage = ex.Message,
                                RuleName = modelRule.Name,
                                Position = ex.Position
                            });
                        }
                        catch (Exception ex)
                        {
                            errors.Add(new ValidationError()
                            {
                                ErrorMessage = "An error occurred while parsing the model. " + ex.Message,
                            });
                        }
                    }
                }
            }

            return new (modelToValidate, errors);
        }

        private static void VerifyBuiltInProperties(RuleBasedModelDefinition modelToValidate,
            SchemaDefinition schema, List<ValidationError> errors)
        {
            // We will not verify the telemetry messages schema, because IoT Central doesn't require to define them.
            VerifyBuiltInProperties(modelToValidate, "Instance", schema.BuiltInProperties.InstanceProperties, errors);
            VerifyBuiltInProperties(modelToValidate, "Incoming", schema.BuiltInProperties.IncomingProperties, errors);
        }

        private static void VerifyBuiltInProperties(
            RuleBasedModelDefinition modelToValidate,
            string propertyType,
            List<ModelPropertyDefinition> builtInProperties,
            List<ValidationError> errors)
        {
            List<ModelPropertyDefinition> modelProperties;
            switch (propertyType)
            {
                case "Instance":
                    modelProperties = modelToValidate.InstancePropertyDefinitions;
                    break;
                case "Incoming":
                    modelProperties = modelToValidate.MessagePropertiesDefinition.Incoming;
                    break;
                default:
                    throw new Exception("Unsupported property type");
            }

            foreach (ModelPropertyDefinition prop in builtInProperties)
            {
                if (!modelProperties.Any(p => p.Name == prop.Name && p.Type == prop.Type))
                {
                    errors.Add(new ValidationError()
                    {
                        ErrorMessage = $"Missing built-in {propertyType} property: the model should have a property '{prop.Name}' of type '{prop.Type}'"
                    }
                    );
                }
            }
        }

        private static void VerifyPropertyNames(string propertyType, List<ModelPropertyDefinition> properties,
            List<ValidationError> errors)
        {
            if (properties.Select(p => p.Name).Distinct().Count() < properties.Count)
            {
                errors.Add(new ValidationError()
                {
                    ErrorMessage = propertyType + " properties must have a unique name."
                });
            }
        }
    }
}
