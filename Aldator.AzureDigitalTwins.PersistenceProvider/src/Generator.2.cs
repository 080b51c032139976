/*
 * Turns a real-time digital twin model package, either a JSON file or a ZIP holding configuration
 * and model files, into an Azure Digital Twins model document, and for ZIP input writes
 * persistence settings back into the package. ProduceADTModel picks the input source and reads the
 * configuration. It then gets the twin's property and message members either by reflection over
 * loaded types or from a rules-based definition file through BuildRulesBasedModelPropertInfo.
 * ProduceADTModelImpl emits the outer interface with one component, and ProduceAldaTorRTDTModel
 * emits the component interface, filled by the two component builders, BuildProperties and the
 * recursive BuildTypeSchema. A shared iteration counter and a shared list of complex schemas are
 * passed through these calls so inline schema names stay unique and self-referencing types are
 * caught.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System.Text.Json.Nodes;


namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
    /// <summary>
    /// All members are static and the class holds no state, so each call works only from its
    /// arguments and the files it reads or writes.
    /// </summary>
    public class Generator
    {
        /// <summary>
        /// Returns (status, message, error message). Status is 0 on success, -3 when neither input
        /// path is given, -4 or -5 when a ZIP's appsettings.json lacks ModelType or MessageType, -6
        /// when no model JSON is found in the ZIP, -7 when the output exists and overwrite is
        /// false, and -8 for any exception. A ZIP path wins over a JSON path, and a non-empty
        /// dtModelType switches to the command-line source, which still goes through ZIP
        /// extraction.
        /// </summary>
        public static (int, string, string) ProduceADTModel(string pathToRtdtModelInputJsonFile, string pathToRtdtModelInputZipFile, string ADTModelIdentifier, string ADTModelDisplayName, string pathToADTModelFile, string dtModelType, string dtMsgType, bool overwrite, bool inlineScheme, bool addTestProperties = false)
        {
            (int RetStatus, string RetMessage, string RetErrorMessage) tRetValue = new(0, string.Empty, string.Empty);
            // Set by the checks below in rising priority: JSON, then ZIP, then a command-line
            // model type overriding both.
            ModelDefinitionSource zSource = ModelDefinitionSource.Unspecified;
            string dtModelName = string.Empty;            // The type of the DT model
            string modelProjectName = string.Empty;       // assembly name
            string dtMsgName = string.Empty;              // The type of the DT model's message

            // Path of a rules-based model definition, a .json file whose name starts with
            // modelDefinition. When set, members come from that file instead of from reflection
            // over a loaded type.
            string strZipFileInputJsonFile = string.Empty;

            string inputJson = string.Empty;
            // Holds a folder, not a file: the JSON file's folder or the ZIP extraction folder,
            // which is handed to DTToolbox.GetRequestedType along with the assembly and type
            // names.
            string modelDefintionFile = string.Empty;
            string zipExtractDirectoryPath = string.Empty;
            int backlash;

            Console.WriteLine(Environment.Version);
            Console.WriteLine(RuntimeInformation.FrameworkDescription);

            // Reflection results, filled only when members come from loaded types. The
            // RulesBasedModelPropertyInfo arrays below are filled instead when a modelDefinition
            // file is used, and ProduceAldaTorRTDTModel uses whichever set is non-empty.
            Type dtDefType = null, dtDefMsgType = null;
            PropertyInfo[] dtDefProperties = null;
            PropertyInfo[] dtDefMsgProperties = null;

            RulesBasedModelPropertyInfo[] dtDefRbModelProperties = null;
            RulesBasedModelPropertyInfo[] dtDefRbMsgProperties = null;

            DigitalTwinConfiguration configuration = null;
            // True when appsettings.json is the only usable configuration in the ZIP. It is then
            // read as loose settings, not deserialized into DigitalTwinConfiguration, and
            // rewritten through ExpandoObject after the model is produced.
            bool jsonFileIsConfiguration = false;

            try
            {
                // At least one input path is required, though the message names only the ZIP
                // parameter.
                if (string.IsNullOrEmpty(pathToRtdtModelInputJsonFile) && string.IsNullOrEmpty(pathToRtdtModelInputZipFile))
                {
                    tRetValue.RetErrorMessage = tRetValue.RetMessage = $"You have to specify the path to the <modelname>.zip file (via the rtdt_input_zip_file_path command line parameter).";
                    tRetValue.RetStatus = -3;
                    return tRetValue;
                }

                if (!string.IsNullOrEmpty(pathToRtdtModelInputZipFile))
                {
                    zSource = ModelDefinitionSource.ModelZip;
                }
                else if (!string.IsNullOrEmpty(pathToRtdtModelInputJsonFile))
                {
                    zSource = ModelDefinitionSource.ModelJson;
                }

                // A model type from the command line overrides both file sources. The
                // CommandLineParameter case shares the ZIP branch, so the ZIP is still extracted
                // and searched, but its JSON is neither read nor deserialized as configuration.
                if (!string.IsNullOrEmpty(dtModelType))
                {
                    zSource = ModelDefinitionSource.CommandLineParameter;
                }

                switch (zSource)
                {
                    case ModelDefinitionSource.ModelJson:
                        backlash = pathToRtdtModelInputJsonFile.LastIndexOf("\\");
                        // Only the JSON file's folder is kept here. That folder is also scanned
                        // for a modelDefinition*.json sibling.
                        modelDefintionFile = Path.GetDirectoryName(Path.GetFullPath(pathToRtdtModelInputJsonFile));

                        inputJson = File.ReadAllText(pathToRtdtModelInputJsonFile); ;

                        DirectoryInfo dirictoryForJsonFile = new(modelDefintionFile);
                        // The extension test is case-sensitive while the name prefix test is not.
                        // A rules-based definition is used only when exactly one file matches;
                        // with zero or several matches, members come from reflection.
                        IEnumerable<FileInfo> filesForModelDefinition = dirictoryForJsonFile.EnumerateFiles().Where(f => f.Extension==".json" && f.Name.StartsWith("modelDefinition", StringComparison.OrdinalIgnoreCase));

                        if (filesForModelDefinition != null && filesForModelDefinition.Count() == 1)
                        {
                            strZipFileInputJsonFile = filesForModelDefinition.FirstOrDefault().FullName;
                        }

                        break;
                    case ModelDefinitionSource.ModelZip:
                    case ModelDefinitionSource.CommandLineParameter:

                        // Type names given as arguments are taken first. For a plain ZIP they may
                        // later be replaced by appsettings.json values or by the deserialized
                        // configuration.
                        if (!string.IsNullOrEmpty(dtModelType))
                        {
                            dtModelName = dtModelType;
                        }
                        if(!string.IsNullOrEmpty(dtMsgType))
                        {
                            dtMsgName = dtMsgType;
                        }

                        string parentPathToZipFileExtractDirectoryPath = string.Empty;
                        string zipExtractDirectoryName = string.Empty;
                        // Derives the extraction folder from the ZIP path, assuming a backslash
                        // separator and a four-character extension. For C:\models\pump.zip (length
                        // 18) the backslash is at index 9, so the parent is C:\models and
                        // Substring(10, 18 - 9 - 5 = 4) gives pump. A bare pump.zip has no
                        // backslash and extracts to pump under the current directory.
                        backlash = pathToRtdtModelInputZipFile.LastIndexOf("\\");
                        if (backlash > 0)
                        {
                            parentPathToZipFileExtractDirectoryPath = pathToRtdtModelInputZipFile[..backlash];
                            zipExtractDirectoryName = pathToRtdtModelInputZipFile.Substring(backlash + 1, pathToRtdtModelInputZipFile.Length - backlash - 5);
                        }
                        else
                        {
                            parentPathToZipFileExtractDirectoryPath = Directory.GetCurrentDirectory();
                            zipExtractDirectoryName = pathToRtdtModelInputZipFile.Substring(0, pathToRtdtModelInputZipFile.Length - 4);
                        }

                        zipExtractDirectoryPath = Path.Combine(parentPathToZipFileExtractDirectoryPath, zipExtractDirectoryName);

                        // ZipFile.ExtractToDirectory throws when a file it would write already
                        // exists, so files from an earlier run are deleted first. The folder is
                        // created if missing.
                        CleanModelWorkingDirectory(zipExtractDirectoryPath);

                        ZipFile.ExtractToDirectory(pathToRtdtModelInputZipFile, zipExtractDirectoryPath);

                        modelDefintionFile = zipExtractDirectoryPath;

                        DirectoryInfo dirInfo = new (modelDefintionFile);
                        // Only the extracted root is searched. With exactly one JSON file there,
                        // it is taken as the model input whatever its name, and no rules-based
                        // definition is picked up in that case.
                        IEnumerable<FileInfo> dirFiles = dirInfo.EnumerateFiles().Where(f => f.Extension == ".json");
                        if(dirFiles.Count()==1)
                        {
                            pathToRtdtModelInputJsonFile = dirFiles.FirstOrDefault().FullName;
                        }
                        else
                        {
                            // With several JSON files, model.json or a file named after the ZIP
                            // (pump.json for pump.zip) is the configuration, and a name starting
                            // with modelDefinition marks the rules-based definition. If several
                            // files match, the last one enumerated wins.
                            foreach (FileInfo fileInfo in dirFiles)
                            {
                                if (fileInfo.Name == "model.json")
                                {
                                    pathToRtdtModelInputJsonFile = fileInfo.FullName;
                                }
                                else if (string.CompareOrdinal(fileInfo.Name, zipExtractDirectoryName + ".json") == 0)
                                {
                                    pathToRtdtModelInputJsonFile = fileInfo.FullName;
                                } 
                                else if (fileInfo.Name.StartsWith("modelDefinition", StringComparison.OrdinalIgnoreCase))
                                {
                                    strZipFileInputJsonFile = fileInfo.FullName;     
                                }
                            }

                            // Fallback when neither configuration file exists: appsettings.json
                            // becomes the configuration and is flagged so that it is later edited
                            // as loose JSON.
                            if (string.IsNullOrEmpty(pathToRtdtModelInputJsonFile))
                            {
                                IEnumerable<FileInfo> settingsFileInfo = dirInfo.EnumerateFiles().Where(f => f.Name == "appsettings.json");
                                if (settingsFileInfo.Count() == 1)
                                {
                                    pathToRtdtModelInputJsonFile = settingsFileInfo.FirstOrDefault().FullName;
                                    jsonFileIsConfiguration = true;

                                    // For a plain ZIP the type names must come from
                                    // appsettings.json. In the command-line case they were already
                                    // taken from the arguments.
                                    if (zSource == ModelDefinitionSource.ModelZip)
                                    {
                                        // The using declaration disposes the JsonDocument at the
                                        // end of this block. TryGetProperty matches ModelType and
                                        // MessageType case-sensitively.
                                        using var doc = JsonDocument.Parse(File.ReadAllText(pathToRtdtModelInputJsonFile));

                                        if (doc.RootElement.TryGetProperty("ModelType", out var dt))
                                        {
                                            dtModelName = dt.ToString();
                                        }

                                        if (doc.RootElement.TryGetProperty("MessageType", out var dtm))
                                        {
                                            dtMsgName = dtm.ToString();
                                        }

                                        // A missing or empty model type returns -4, and a missing
                                        // message type returns -5, before anything is written.
                                        if (string.IsNullOrEmpty(dtModelName))
                                        {
                                            tRetValue.RetErrorMessage = tRetValue.RetMessage = $"The appsetting.json configuration file does not contain the ModelType attribute.";
                                            tRetValue.RetStatus = -4;
                                            return tRetValue;
                                        }

                                        if (string.IsNullOrEmpty(dtMsgName))
                                        {
                                            tRetValue.RetErrorMessage = tRetValue.RetMessage = $"The appsetting.json configuration file does not contain the MessageType attribute.";
                                            tRetValue.RetStatus = -5;
                                            return tRetValue;
                                        }
                                    }
                                }
                            }
                        }

                        // Command-line input needs no configuration text. Every other case must
                        // have found a JSON file, or it returns -6 and leaves the extraction
                        // folder in place.
                        if (zSource != ModelDefinitionSource.CommandLineParameter)
                        {
                            if (!string.IsNullOrEmpty(pathToRtdtModelInputJsonFile))
                            {
                                inputJson = File.ReadAllText(pathToRtdtModelInputJsonFile);
                            }
                            else
                            {
                                tRetValue.RetErrorMessage = tRetValue.RetMessage = $"The specified ZIP file does not contain model.json, or the {zipExtractDirectoryName}.json model's configuration file.";
                                tRetValue.RetStatus = -6;
                                return tRetValue;
                            }
                        }

                        break;
                }

                // The configuration supplies the model type, assembly and message type names and
                // replaces any values found earlier. appsettings.json and command-line input skip
                // this step and keep the names already set.
                if (!jsonFileIsConfiguration && zSource != ModelDefinitionSource.CommandLineParameter)
                {
                    configuration = JsonConvert.DeserializeObject<Aldator.Modules.DigitalTwin.Common.DigitalTwinConfiguration>(inputJson);

                    dtModelName = configuration.ModelType;
                    modelProjectName = configuration.AssemblyName;
                    dtMsgName = configuration.MessageType;
                }

                Assembly loadedAssembly = null;

                // With a rules-based definition, members come from that file. The model type is
                // looked up by name, case-insensitively and without throwing, and is used only for
                // the component display name, which falls back to the raw name when the lookup
                // gives null.
                if(!string.IsNullOrEmpty(strZipFileInputJsonFile))
                {
                    (RulesBasedModelPropertyInfo[] propDefTree, RulesBasedModelPropertyInfo[] eventsDefTree) = BuildRulesBasedModelPropertInfo(strZipFileInputJsonFile);

                    dtDefRbModelProperties = propDefTree;
                    dtDefRbMsgProperties = eventsDefTree;
                    dtDefType = Type.GetType(dtModelName, false, true);
                }
                else
                {
                    // With an assembly name from the configuration, both types are loaded through
                    // DTToolbox.GetRequestedType, passing the model folder.
                    if (!string.IsNullOrEmpty(modelProjectName))
                    {
                        dtDefType = DTToolbox.GetRequestedType(modelProjectName, modelDefintionFile, dtModelName);
                        dtDefMsgType = DTToolbox.GetRequestedType(modelProjectName, modelDefintionFile, dtMsgName);
                    }
                    else
                    {
                        // Without an assembly name, a name of the form A,B is split at commas. The
                        // first part goes where the assembly name goes and the second is the type
                        // name, so Pumps,Pumps.PumpModel gives Pumps and Pumps.PumpModel; any
                        // further parts are ignored.
                        string[] typeComponents;
                        if (dtModelName.Contains(','))
                        {
                            typeComponents = dtModelName.Split(',');
                            if(typeComponents.Length>=2)
                            {
                                dtDefType = DTToolbox.GetRequestedType(typeComponents[0], modelDefintionFile, typeComponents[1]);
                            }
                            else
                            {
                                dtDefType = DTToolbox.GetRequestedType(dtModelName, modelDefintionFile, dtModelName);
                            }
                        }

                        if (dtMsgName.Contains(','))
                        {
                            typeComponents = dtMsgName.Split(',');
                            if (typeComponents.Length >= 2)
                            {
                                dtDefMsgType = DTToolbox.GetRequestedType(typeComponents[0], modelDefintionFile, typeComponents[1]);
                            }
                            else
                            {
                                dtDefMsgType = DTToolbox.GetRequestedType(dtMsgName, modelDefintionFile, dtMsgName);
                            }
                        }
                    }

                    // All public properties of both types are read, indexers included.
                    // BuildProperties skips indexers later.
                    dtDefProperties = dtDefType.GetProperties();
                    dtDefMsgProperties = dtDefMsgType.GetProperties();
                }

                // ProduceADTModelImpl runs first and throws ArgumentException, reported as -8,
                // when the identifier has no ';'. ProduceAldaTorRTDTModel then slices the same
                // identifier at that ';'.
                string modelPreamble = ProduceADTModelImpl(ADTModelIdentifier, ADTModelDisplayName, addTestProperties);
                // The component display name is the resolved type's short name, or the configured
                // name when no type was resolved, followed by a fixed suffix.
                string modelTemperature = ProduceAldaTorRTDTModel(ADTModelIdentifier, (dtDefType?.Name ?? dtModelName) + " AldaTor RTDT component", dtDefProperties, dtDefMsgProperties, dtDefRbModelProperties, dtDefRbMsgProperties, inlineScheme);
                // The output is a JSON array of two interfaces, the outer model and the component
                // model it references, separated by a carriage return.
                string modelTotal = $"[{modelPreamble},\r{modelTemperature}]";

                // An existing output without overwrite returns -7 with empty messages and skips
                // the package update below.
                if (File.Exists(pathToADTModelFile) && overwrite == false)
                {
                    tRetValue.RetStatus = -7;
                }
                else
                {
                    File.WriteAllText(pathToADTModelFile, modelTotal);
                
                    // Only a ZIP source is repackaged. JSON and command-line inputs leave their
                    // files unchanged.
                    if (zSource == ModelDefinitionSource.ModelZip)
                    {   
                        if(jsonFileIsConfiguration)
                        {
                            // appsettings.json is loaded into an ExpandoObject so that keys this
                            // code does not know survive the rewrite. The three persistence keys
                            // are then overwritten or added.
                            dynamic configSettings = System.Text.Json.JsonSerializer.Deserialize<ExpandoObject>(File.ReadAllText(pathToRtdtModelInputJsonFile), (JsonSerializerOptions)null);

                            IDictionary<string, object> properties = configSettings;
                            if (properties.ContainsKey("AzureDigitalTwinModelName"))
                            {
                                properties["AzureDigitalTwinModelName"] = ADTModelIdentifier;
                            }
                            else
                            {
                                properties.Add("AzureDigitalTwinModelName", ADTModelIdentifier);
                            }

                            if (properties.ContainsKey("EnablePersistence"))
                            {
                                properties["EnablePersistence"] = true;
                            }
                            else
                            {
                                properties.Add("EnablePersistence", true);
                            }

                            if (properties.ContainsKey("PersistenceProvider"))
                            {
                                properties["PersistenceProvider"] = "AzureDigitalTwinsService";
                            }
                            else
                            {
                                properties.Add("PersistenceProvider", "AzureDigitalTwinsService");
                            }

                            // The settings are written back indented, replacing the file in the
                            // extraction folder that is zipped below.
                            var recordSerializationOptions = new JsonSerializerOptions { WriteIndented = true };
                            string jsonString = System.Text.Json.JsonSerializer.Serialize(configSettings, recordSerializationOptions);
                            
                            File.WriteAllText(pathToRtdtModelInputJsonFile, jsonString);
                        }
                        else
                        {
                            // A model.json or ZIP-named configuration is updated through the typed
                            // object deserialized earlier and written with Newtonsoft.Json.
                            configuration.AzureDigitalTwinModelName = ADTModelIdentifier;
                            configuration.EnablePersistence = true;
                            configuration.PersistenceProviderName = "AzureDigitalTwinsService";

                            string output = JsonConvert.SerializeObject(configuration, Formatting.Indented);
                            File.WriteAllText(pathToRtdtModelInputJsonFile, output);
                        }

                        // CreateFromDirectory throws if the target file exists, so the original
                        // ZIP is moved aside first and deleted only after the new archive is
                        // written. If writing fails, the .bak copy remains.
                        File.Move(pathToRtdtModelInputZipFile, pathToRtdtModelInputZipFile + ".bak");

                        // includeBaseDirectory: false puts the extracted files at the archive
                        // root, the layout the search code above reads.
                        ZipFile.CreateFromDirectory(zipExtractDirectoryPath, pathToRtdtModelInputZipFile, CompressionLevel.Optimal, includeBaseDirectory: false);

                        File.Delete(pathToRtdtModelInputZipFile + ".bak");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, whether from type loading, schema building or
                // file I/O, becomes status -8. RetMessage gets the text from
                // LocalToolbox.MessageBuilder, and RetErrorMessage gets this prefix plus the
                // details that ExceptionExtensions.WriteTo appends.
                string errMsg = $"Error producing the Azure digital twins service model";

                StringBuilder msg = new ();
                Aldator.Modules.Common.ExceptionExtensions.WriteTo(ex, msg);
                string retMessage = Aldator.Modules.DigitalTwin.Common.LocalToolbox.MessageBuilder(errMsg, ex);

                tRetValue.RetMessage = retMessage;
                tRetValue.RetErrorMessage = $"{errMsg}: {msg}";
                tRetValue.RetStatus = -8;
            }

            return tRetValue;
        }

        /// <summary>
        /// Reads a rules-based model definition and returns two arrays of name and type pairs that
        /// stand in for reflected properties. The first holds instance properties plus generated
        /// event-list and anomaly data-point lists, and the second holds incoming message
        /// properties for telemetry. Property types other than Number, Boolean, String and DateTime
        /// are dropped.
        /// </summary>
        public static (RulesBasedModelPropertyInfo[] propDefTree, RulesBasedModelPropertyInfo[] eventDefTree) BuildRulesBasedModelPropertInfo(string pathToRuleDefModelDotJsonFile)
        {
            List<RulesBasedModelPropertyInfo> rbMPropertyList = new();
            List<RulesBasedModelPropertyInfo> rbMEventsList = new();

            string rbModelJson = File.ReadAllText(pathToRuleDefModelDotJsonFile);

            // Each run of characters outside letters, digits and underscore becomes one
            // underscore, so Inlet Temp (C) turns into Inlet_Temp_C_.
            Regex regex = new("([^A-Za-z0-9_]+)");

            // InstancePropertyDefinitions and MessagePropertiesDefinition are iterated without
            // null checks, so the file must contain both. Event lists and anomaly definitions are
            // optional.
            RuleBasedModelDefinition modelDef = JsonConvert.DeserializeObject<RuleBasedModelDefinition>(rbModelJson);
            foreach (ModelPropertyDefinition def in modelDef.InstancePropertyDefinitions)
            {
                Type typeForProperty = null;
                switch (def.Type)
                {
                    case ModelPropertyType.Number:
                        typeForProperty = typeof(double);
                        break;

                    case ModelPropertyType.Boolean:
                        typeForProperty = typeof(bool);
                        break;

                    case ModelPropertyType.String:
                        typeForProperty = typeof(string);
                        break;

                    case ModelPropertyType.DateTime:
                        typeForProperty = typeof(DateTime);
                        break;
                }

                string propName = regex.Replace(def.Name, "_");
                if (typeForProperty != null)
                {
                    rbMPropertyList.Add(new RulesBasedModelPropertyInfo { Name = propName, PropertyType = typeForProperty });
                }
            }

            // Each event list becomes a property prefixed eventList__ of type
            // List<RulesEngineEvent>, which BuildTypeSchema turns into a map schema.
            if (modelDef.EventListDefinitions != null && modelDef.EventListDefinitions.Count > 0)
            {
                foreach (EventListDefinition eventListDef in modelDef.EventListDefinitions)
                {
                    string propName = regex.Replace(eventListDef.Name, "_");
                    rbMPropertyList.Add(new RulesBasedModelPropertyInfo { Name = "eventList__" + propName, PropertyType = typeof(List<RulesEngineEvent>) });
                }
            }

            // Each anomaly-detection definition adds a datapoints__ property, named after its
            // PropertyName, holding a list of data points.
            if (modelDef.PropertyAnomalyDetectionDefinitions != null && modelDef.PropertyAnomalyDetectionDefinitions.Count > 0)
            {
                foreach (PropertyAnomalyDetectionDefinition propDef in modelDef.PropertyAnomalyDetectionDefinitions)
                {
                    string propName = regex.Replace(propDef.PropertyName, "_");
                    rbMPropertyList.Add(new RulesBasedModelPropertyInfo { Name = "datapoints__" + propName, PropertyType = typeof(List<Aldator.Modules.DigitalTwin.RulesEngine.Common.AnomalyDetectionDataPoint>) });
                }
            }

            // Incoming message properties become the telemetry list, using the same type mapping
            // and name cleaning as instance properties.
            foreach (ModelPropertyDefinition def in modelDef.MessagePropertiesDefinition.Incoming)
            {
                Type typeForProperty = null;
                switch (def.Type)
                {
                    case ModelPropertyType.Number:
                        typeForProperty = typeof(double);
                        break;

                    case ModelPropertyType.Boolean:
                        typeForProperty = typeof(bool);
                        break;

                    case ModelPropertyType.String:
                        typeForProperty = typeof(string);
                        break;

                    case ModelPropertyType.DateTime:
                        typeForProperty = typeof(DateTime);
                        break;
                }

                string propName = regex.Replace(def.Name, "_");
                if (typeForProperty != null)
                {
                    rbMEventsList.Add(new RulesBasedModelPropertyInfo { Name = propName, PropertyType = typeForProperty });
                }
            }

            return (rbMPropertyList.ToArray(), rbMEventsList.ToArray());
        }

        /// <summary>
        /// Builds the outer interface JSON: the given Id and display name plus a single component
        /// whose schema is the component interface id. Members left null are omitted from the
        /// output.
        /// </summary>
        public static string ProduceADTModelImpl(string modelId, string modelDisplayName, bool addTestProperties = false)
        {
            int backslashPos = modelId.LastIndexOf(';');

            if (backslashPos < 0)
            {
                throw new ArgumentException("Azure digital twins model name must be in the format dtmi:<domain>:<unique-model-identifier>;<model-version-number>.", modelId);
            }

            // The version is the text after the last ';', or 1 when it does not parse.
            // dtmi:com:example:pump;2 gives the component schema dtmi:com:example:pump:rtdt;2, and
            // dtmi:com:example:pump;x gives dtmi:com:example:pump:rtdt;1.
            if (!int.TryParse(modelId.Substring(backslashPos + 1, modelId.Length - backslashPos - 1), out var ret))
            {
                ret = 1;
            }

            string rtdtSchemaName = $"{modelId[..backslashPos]}:rtdt;{ret}";

            List<CommonItem> itemList = new();
            // Test mode adds four fixed properties, one each with integer, dateTime, double and
            // string schema, ahead of the component.
            if (addTestProperties)
            {
                itemList.Add(new PropertyItem { Name = "intProp", Schema = Schema.Integer.GetDisplayName() });
                itemList.Add(new PropertyItem { Name = "dateTimeProp", Schema = Schema.DateTime.GetDisplayName() });
                itemList.Add(new PropertyItem { Name = "doubleProp", Schema = Schema.Double.GetDisplayName() });
                itemList.Add(new PropertyItem { Name = "stringProp", Schema = Schema.String.GetDisplayName() });
            }
            itemList.Add(new ComponentItem { Name = "aldator_rtdt", Schema = rtdtSchemaName });

            var newModel = new AzureDTModelPrototype
            {
                Id = modelId,
                DisplayName = modelDisplayName,
                Contents = itemList
            };

            return JsonConvert.SerializeObject(newModel, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Builds the component interface. Its Id equals the component schema name that
        /// ProduceADTModelImpl derives from the same identifier, so the outer model's reference
        /// resolves. With inlineScheme, complex schemas are embedded in each content item and
        /// Schemas is left null, so it is omitted. Otherwise items refer to schemas by id, and the
        /// collected list is emitted as the interface's schemas.
        /// </summary>
        public static string ProduceAldaTorRTDTModel(string originalModelId, string componentModelDisplayName, PropertyInfo[] propertyInfo, PropertyInfo[] telementryInfo, RulesBasedModelPropertyInfo[] rbModelPropertyInfo, RulesBasedModelPropertyInfo[] rbModelTelemetryInfo, bool inlineScheme)
        {
            // There is no ';' check here. An identifier without one makes the range [..-1] throw,
            // which is why ProduceADTModel validates it first through ProduceADTModelImpl.
            int backslashPos = originalModelId.LastIndexOf(';');

            if (!int.TryParse(originalModelId.Substring(backslashPos + 1, originalModelId.Length - backslashPos - 1), out var version))
            {
                version = 1;
            }

            string rtdmSchemaName = $"{originalModelId[..backslashPos]}:rtdt;{version}";
            // The identifier without its version, e.g. dtmi:com:example:pump, prefixes every
            // complex schema id.
            string complexSchemaBaseName = originalModelId[..backslashPos] ?? "";

            List<CommonItem> itemList = new();
            List<ComplexCommonSchema> schemas = new();

            // Rules-based members are used whenever any rules-based properties exist; otherwise
            // the reflected ones are used.
            if (rbModelPropertyInfo != null && rbModelPropertyInfo.Length > 0)
            {
                BuildComponentForRulesBasedModel(itemList, schemas, complexSchemaBaseName, 
                    rbModelPropertyInfo, rbModelTelemetryInfo, 
                    version, inlineScheme);
            }
            else
            {
                BuildComponentModel(itemList, schemas, complexSchemaBaseName,
                    propertyInfo, telementryInfo,
                    version, inlineScheme);
            }

            var newModel = new AzureDTModelPrototype
            {
                Id = rtdmSchemaName,
                DisplayName = componentModelDisplayName,
                Contents = itemList,
                Schemas = inlineScheme ? null : schemas
            };

            return JsonConvert.SerializeObject(newModel, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Fills contents from rules-based pairs, properties first and telemetry second, so
        /// telemetry whose name matches an existing property is skipped. One counter spans both
        /// passes so inline schema names do not repeat between them.
        /// </summary>
        public static void BuildComponentForRulesBasedModel(List<CommonItem> contents, List<ComplexCommonSchema> schemas, 
                                                            string complexSchemaBaseName, RulesBasedModelPropertyInfo[] propertyInfo, 
                                                            RulesBasedModelPropertyInfo[] telementryInfo, int version, bool inlineScheme)
        {
            int iteration = 0;

            BuildProperties<RulesBasedModelPropertyInfo>(ADTMetamodelClass.Property, contents, schemas, complexSchemaBaseName, propertyInfo, inlineScheme, version, ref iteration);
            BuildProperties<RulesBasedModelPropertyInfo>(ADTMetamodelClass.Telemetry, contents, schemas, complexSchemaBaseName, telementryInfo, inlineScheme, version, ref iteration);
        }

        /// <summary>
        /// Reflected counterpart of the rules-based builder, with the same order and shared
        /// counter. Indexers in the arrays are skipped by BuildProperties.
        /// </summary>
        public static void BuildComponentModel(List<CommonItem> contents, List<ComplexCommonSchema> schemas, string complexSchemaBaseName, PropertyInfo[] propertyInfo, PropertyInfo[] telementryInfo, int version, bool inlineScheme)
        {
            int iteration = 0;

            BuildProperties<PropertyInfo>(ADTMetamodelClass.Property, contents, schemas, complexSchemaBaseName, propertyInfo, inlineScheme, version, ref iteration);
            BuildProperties<PropertyInfo>(ADTMetamodelClass.Telemetry, contents, schemas, complexSchemaBaseName, telementryInfo, inlineScheme, version, ref iteration);
        }

        /// <summary>
        /// Appends one item per member, of the kind named by targetType, with the schema from
        /// BuildTypeSchema. Properties are always added; telemetry is added only when no item of
        /// that name exists yet.
        /// </summary>
        public static void BuildProperties<T>(ADTMetamodelClass targetType, List<CommonItem> contents, List<ComplexCommonSchema> schemas, string complexSchemaBaseName, T[] propertyList, bool inlineScheme, int version, ref int iteration)
        {
            (Schema typeFormat, object typeSchema, string typeSchemaName) = new (Schema.Unknown, "unsupported", "unsupported");
            string propName = string.Empty;
            Type propType = null;
            bool isIndexed = true;

            foreach (T proInfo in propertyList)
            {
                if(proInfo as PropertyInfo != null)
                {
                    propName = (proInfo as PropertyInfo).Name;
                    propType = (proInfo as PropertyInfo).PropertyType;

                    // isIndexed is true when the property has no index parameters, so ordinary
                    // properties pass the check below and indexers such as this[int] are skipped.
                    // Rules-based entries leave it at its initial true.
                    isIndexed = (proInfo as PropertyInfo).GetIndexParameters().Length == 0;
                }
                else if(proInfo as RulesBasedModelPropertyInfo != null)
                {
                    propName = (proInfo as RulesBasedModelPropertyInfo).Name;
                    propType = (proInfo as RulesBasedModelPropertyInfo).PropertyType;
                }

                if (isIndexed)
                {
                    (typeFormat, typeSchema, typeSchemaName) = BuildTypeSchema(schemas, complexSchemaBaseName, propName, propType, inlineScheme, version, ref iteration);

                    switch (targetType)
                    {
                        case ADTMetamodelClass.Property:
                            contents.Add(new PropertyItem { Name = propName, Schema = typeSchema });
                            break;

                        case ADTMetamodelClass.Telemetry:
                            // Telemetry is matched against everything already in contents,
                            // including properties from the first pass. A duplicate name is
                            // reported on the console and not added.
                            if (contents.Find(t => { return t.Name == propName; }) == null)
                            {
                                contents.Add(new TelemetryItem { Name = propName, Schema = typeSchema });
                            }
                            else
                            {
                                Console.WriteLine($"Skipping telemetry property {propName} since it is already defined as the class property.");
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a .NET type to a model schema and returns its kind, the value for a content item
        /// and the schema name. The value is a primitive name, a complex schema id, or with
        /// inlineScheme the complex schema object itself. Complex types are registered in schemas
        /// and recurse into element, value or member types. iteration rises once per call,
        /// recursive calls included, and feeds only the unique inline ids.
        /// </summary>
        public static (Schema format, object schema, string schemaName) BuildTypeSchema(List<ComplexCommonSchema> schemas, string complexSchemaBaseName, string propertyName, Type propertyType, bool inlineScheme, int version, ref int iteration)
        {
            (Schema formatType, object schema, string schemaName) result = new (Schema.Unknown, "unsupported", "unsupported");
            string propName;

            ++iteration;

            // Collection element types are passed with an empty name, so their complex schemas are
            // named under data, e.g. dtmi:com:example:pump:data:sensor;2.
            if(string.IsNullOrEmpty(propertyName))
            {
                propName = "data";
            }
            else
            {
                propName = propertyName;
            }

            // Matching uses the short Type.Name, so the namespace is ignored. Types not listed,
            // such as Guid or TimeSpan, fall to the default branch and are described as objects
            // built from their public members.
            switch (propertyType.Name)
            {
                case "Boolean":
                    result.formatType = Schema.Boolean;
                    result.schema = Schema.Boolean.GetDisplayName();
                    result.schemaName = Schema.Boolean.GetDisplayName();
                    break;

                // Signed and unsigned integer types of up to 32 bits all map to the integer
                // schema.
                case "Byte":
                case "SByte":
                case "Int16":
                case "Int32":
                case "UInt16":
                case "UInt32":
                    result.formatType = Schema.Integer;
                    result.schema = Schema.Integer.GetDisplayName();
                    result.schemaName = Schema.Integer.GetDisplayName();
                    break;

                case "Int64":
                case "UInt64":
                    result.formatType = Schema.Long;
                    result.schema = Schema.Long.GetDisplayName();
                    result.schemaName = Schema.Long.GetDisplayName();
                    break;
                case "Single":
                case "float":
                    result.formatType = Schema.Float;
                    result.schema = Schema.Float.GetDisplayName();
                    result.schemaName = Schema.Float.GetDisplayName();
                    break;

                // Decimal is described with the double schema.
                case "Decimal":
                case "Double":
                    result.formatType = Schema.Double;
                    result.schema = Schema.Double.GetDisplayName();
                    result.schemaName = Schema.Double.GetDisplayName();
                    break;

                case "String":
                    result.formatType = Schema.String;
                    result.schema = Schema.String.GetDisplayName();
                    result.schemaName = Schema.String.GetDisplayName();
                    break;

                // DateTimeOffset shares the dateTime schema with DateTime.
                case "DateTime":
                case "DateTimeOffset":
                    result.formatType = Schema.DateTime;
                    result.schema = Schema.DateTime.GetDisplayName();
                    result.schemaName = Schema.DateTime.GetDisplayName();
                    break;

                default:
                    // Complex ids join the base id, the property name and the type name, with
                    // backticks turned into underscores and [] removed, then lowercased. A
                    // Readings property of type List<double> under dtmi:com:example:pump with
                    // version 2 gives dtmi:com:example:pump:readings:list_1;2, and a Probe
                    // property of type Sensor[] gives dtmi:com:example:pump:probe:sensor;2.
                    string newPropertyType = propertyType.Name.Replace('`', '_');
                    newPropertyType = newPropertyType.Replace("[]", "");

                    result.schemaName = $"{complexSchemaBaseName}:{propName}:{newPropertyType};{version}".ToLower();

                    // An id already in schemas means the same property name and type name were
                    // seen before, or that the type is still being built further up this
                    // recursion.
                    ComplexCommonSchema foundSchema = schemas.Find(x => x.Id == result.schemaName);
                    if (foundSchema != null)
                    {
                        // Object schemas are added before their fields are filled, so a match with
                        // null Fields means the type reaches itself through its members. That
                        // cannot be described, so generation aborts.
                        if (foundSchema is ObjectSchema openSchema && openSchema.Fields == null)
                        {
                            throw new NotSupportedException($"The type {propertyType.Name} contains itself, which a digital twin model cannot describe.");
                        }
                        result.formatType = foundSchema.SchemaType;
                        // The kind is taken from the earlier schema. With inlining, a second Probe
                        // of type Sensor reached at iteration 7 gets
                        // dtmi:com:example:pump:probe:sensor7;2, and a full new schema is built
                        // below under that id.
                        if (inlineScheme)
                        {
                            //  Now, make the custom type schema name unique. Otthervise validation of the model in the Azure portal will complain, since a custom schema definition and its reference schema name must be unique;
                            result.schemaName = $"{complexSchemaBaseName}:{propName}:{newPropertyType}{iteration};{version}".ToLower();
                        }

                        result.schema = result.schemaName;
                        if (!inlineScheme)  // If the schema name is not unique, we assume that the schema for the type already exit (nto inline)
                        {           
                            break;
                        }
                    }

                    // Enums become integer-valued enum schemas. GetFields also returns the hidden
                    // instance field holding the underlying value, whose type is the underlying
                    // integer, so the IsEnum test keeps only the named constants. Convert.ToInt32
                    // throws OverflowException for a constant outside the Int32 range.
                    if (propertyType.IsEnum) 
                    {
                        List<EnumValueCommon> enumValues = new ();
                        FieldInfo[] infos = propertyType.GetFields();
                        for (int i = 0; i < infos.Length; i++)
                        {
                            FieldInfo info = infos[i];
                            if (info.FieldType.IsEnum)
                            {
                                enumValues.Add(new EnumValueInt { Name = info.Name, DisplayName = info.Name, EnumValue = Convert.ToInt32(info.GetRawConstantValue()) });
                            }
                        }

                        var enumCommon = new EnumSchema
                        {
                            Id = result.schemaName,
                            ValueSchema = EnumValueSchema.integer,
                            EnumValues = enumValues
                        };

                        result.formatType = Schema.Enum;
                        // With inlineScheme the schema object itself goes into the item. It is
                        // still added to schemas, a list that ProduceAldaTorRTDTModel drops when
                        // inlining.
                        result.schema = inlineScheme ? enumCommon : result.schemaName;
                        schemas.Add(enumCommon);
                    }
                    else if (propertyType.IsArray)
                    {
                        // Arrays become maps whose value schema is the element type's, with a
                        // default MapKey.
                        result.formatType = Schema.Map;
                        Type elementType = propertyType.GetElementType();

                        // The element is built before the map is added, so element schemas come
                        // before the map in schemas.
                        var (Format, ElementSchema, SchemaName) = BuildTypeSchema(schemas, complexSchemaBaseName, string.Empty, elementType, inlineScheme, version, ref iteration);
                        var mapCommon = new MapSchema
                        {
                            Id = result.schemaName,
                            MapKey = new MapKey(),
                            MapValue = new MapValue { Name = propName + "Value", Schema = ElementSchema }
                        };

                        result.formatType = Schema.Map;
                        result.schema = inlineScheme ? mapCommon : result.schemaName;
                        schemas.Add(mapCommon);
                    }
                    else if (propertyType.IsGenericType)
                    {
                        // Single-argument collections are recognised by their short generic name,
                        // and their element type becomes the map value.
                        if (propertyType.Name == "List`1" ||
                            propertyType.Name == "LinkedList`1" ||
                            propertyType.Name == "Queue`1" ||
                            propertyType.Name == "ConcurrentQueue`1" ||
                            propertyType.Name == "ConcurrentBag`1" ||
                            propertyType.Name == "Stack`1" ||
                            propertyType.Name == "ConcurrentStack`1" ||
                            propertyType.Name == "HashSet`1" ||
                            propertyType.Name == "SortedSet`1")  // One generic argument
                        {
                            Type elementType = propertyType.GetGenericArguments()[0];
                            var (Format, ElementSchema, SchemaName) = BuildTypeSchema(schemas, complexSchemaBaseName, string.Empty, elementType, inlineScheme, version, ref iteration);

                            var mapCommon = new MapSchema
                            {
                                Id = result.schemaName,
                                MapKey = new MapKey(),
                                MapValue = new MapValue { Name = propName + "Value", Schema = ElementSchema }
                            };

                            result.formatType = Schema.Map;
                            result.schema = inlineScheme ? mapCommon : result.schemaName;
                            schemas.Add(mapCommon);
                        }
                        else if (propertyType.Name == "Dictionary`2" || propertyType.Name == "SortedDictionary`2" || propertyType.Name == "ConcurrentDictionary`2" || propertyType.Name == "SortedList`2")  // Two generic arguments
                        {
                            // Only the value type, the second generic argument, is described. The
                            // key type is not inspected, and the map keeps a default MapKey.
                            Type elementType = propertyType.GetGenericArguments()[1];
                            var (Format, ElementSchema, SchemaName) = BuildTypeSchema(schemas, complexSchemaBaseName, string.Empty, elementType, inlineScheme, version, ref iteration);

                            var mapCommon = new MapSchema
                            {
                                Id = result.schemaName,
                                MapKey = new MapKey(),
                                MapValue = new MapValue { Name = propName + "Value", Schema = ElementSchema }
                            };

                            result.formatType = Schema.Map;
                            result.schema = inlineScheme ? mapCommon : result.schemaName;
                            schemas.Add(mapCommon);
                        }
                        else
                        {
                            // Every other generic type lands here, including interfaces such as
                            // IList<T> and Nullable<T>, whose Name is Nullable`1. A property such
                            // as int? therefore aborts generation with NotSupportedException.
                            throw new NotSupportedException($"The type {propertyType.Name} as a property of real-time digital twin object is not yet supported. Please contact AldaTor support (support@vendor.example) to add support for this type.");
                        }
                    }
                    else
                    {
                        // Other types become object schemas with one field per public instance
                        // field or non-indexer property, inherited ones included. Methods, events
                        // and nested types are passed over.
                        ObjectSchema objectCommon = new ObjectSchema
                        {
                            Id = result.schemaName
                        };

                        // Registered before its fields are built, so a recursive reference to the
                        // same id finds Fields still null and throws instead of recursing without
                        // end.
                        schemas.Add(objectCommon);

                        List<ObjectField> fields = new();
                        foreach (MemberInfo fieldInfo in propertyType.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy))
                        {
                            Type fieldType = null;
                            if (fieldInfo.MemberType == MemberTypes.Field)
                            {
                                fieldType = ((FieldInfo)fieldInfo).FieldType;
                            }
                            else if (fieldInfo.MemberType == MemberTypes.Property)
                            {
                                PropertyInfo memberProperty = (PropertyInfo)fieldInfo;
                                if (memberProperty.GetIndexParameters().Length == 0)
                                {
                                    fieldType = memberProperty.PropertyType;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }

                            ObjectField oneField = new ObjectField
                            {
                                Name = fieldInfo.Name,
                                Schema = BuildTypeSchema(schemas, complexSchemaBaseName, fieldInfo.Name, fieldType, inlineScheme, version, ref iteration).schema
                            };

                            fields.Add(oneField);
                        }

                        // Setting Fields marks the schema as complete, so later lookups of the
                        // same id reuse it instead of throwing.
                        objectCommon.Fields = fields;

                        result.formatType = Schema.Object;
                        result.schema = inlineScheme ? objectCommon : result.schemaName;
                    }
                    break;
            }

            return result;
        }

        // Note! This function deletes all files in the specified directory and its subdirectories
        public static void CleanModelWorkingDirectory(string modelWorkingDirectory)
        {
            // Creates the folder if it is missing. Otherwise it recurses into each subfolder and
            // deletes files bottom-up, leaving the folder tree itself in place. Any exception,
            // such as one from a locked file, is swallowed, so the caller goes on and a leftover
            // file can surface later as an extraction error.
            try
            {
                if (!Directory.Exists(modelWorkingDirectory))
                {
                    Directory.CreateDirectory(modelWorkingDirectory);
                }
                else
                {
                    DirectoryInfo di = new (modelWorkingDirectory);
                    foreach (DirectoryInfo info in di.EnumerateDirectories())
                    {
                        CleanModelWorkingDirectory(info.FullName);
                    }

                    foreach (FileInfo info in di.EnumerateFiles())
                    {
                        info.Delete();
                    }
                }
            }
            catch
            {
            }
        }

    }
}
