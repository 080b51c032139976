using Azure.DigitalTwins.Core;
using Newtonsoft.Json;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
    /// <summary>
    /// Contains logic to generator Azure digital twins service model json file from the provided real-time digital twins ot rule based digital twins
    /// model file (a zip or json).
    /// </summary>
    public class Generator
    {
        /// <summary>
        /// Method produces Azure Digital Twins service model json file from the specified real-time digital twins model or from the list of .Net objects of
        /// specified types.
        /// </summary>
        /// <param name="pathToRtdtModelInputJsonFile">Path to the real-time digital twins model (json). Could be specified instead of the .Net types list.</param>
        /// <param name="pathToRtdtModelInputZipFile">Path to the zipped real-time digital twins model (.Net types list: path to the assembly, state object type name,
        /// or path to the file with .Net types descriptions (provide RTools utility obtains this file by itself  since it has access to the assembly, specified by the 
        /// first column).String that describes AldaTor Digital Twins object model class (Getter/setter properties and their .Net types). For example, RTT.exe a.dll 
        /// MyNameSpace.MyClassName or RTT.exe c:\models\mymodel.json " +
        /// </param>
        /// <param name="ADTModelIdentifier">ADT model name in the format dtmi:your domain name:model name;1.</param>  
        /// <param name="pathToADTModelFile">Path to which the ADT model json file should be written.</param>  
        /// <param name="dtModelType">The name of the .Net type that represents real-time digital twins object state (model).</param>  
        /// <param name="dtMsgType">The name of the .Net type that represents real-time digital twins object messages.</param>  
        /// <param name="overwrite">If true the Azure digital twins service model json file is overwritten. If false the output json file is not overwritten.</param>  
        /// <param name="inlineScheme">If true, the model's complex properties schema (e.g. custom .Net types or enums) are produced inline, 
        /// as the part of the property declaration. If false, property types declarations are placed into the separate element of the 
        /// model json file, and only the $id of the corresponding json schema is provided with the property type declaration.</param>
        /// <param name="addTestProperties">If true, simple .net data types properties are added to the model and can be used in tests. This 
        /// functionality is added for debugging purposes. In the common case, the flag must be 'false'. </param>
        public static 
            (int, string, string) ProduceADTModel(string pathToRtdtModelInputJsonFile, string pathToRtdtModelInputZipFile, string ADTModelIdentifier, string ADTModelDisplayName,
                string pathToADTModelFile, string dtModelType, string dtMsgType, bool overwrite, bool inlineScheme, bool addTestProperties = false)
        {
            (int, string, string) exitCodeMessageAndTitle = (0, string.Empty, string.Empty);


            // Set from which inputs are non-empty, and a non-empty dtModelType is checked last, so
            // it always wins. Giving a type name switches the source to CommandLineParameter even
            // when a zip path is given; that case still takes the same zip branch of the switch
            // below.
            ModelDefinitionSource definitionSource = ModelDefinitionSource.Unspecified;
            string aldaTorModelName = string.Empty;
            // Holds the text read from model.json or <zip name>.json. It is filled
            // only when one of those files is found, and is then deserialized into appsettings.
            string modelDotJsonText = string.Empty;
            string modelName = string.Empty;
            string modelType = string.Empty;
            // Filled only from the AssemblyName setting of model.json. When it is empty, the state
            // and message types are resolved from comma-separated ModelType and MessageType
            // strings instead.
            string dtTypesAssemblyPath = string.Empty;
            string messageType = string.Empty;
            string applicationSettingsJsonPath = string.Empty;
            // Folder the zip is extracted into, named after the zip without its extension and
            // placed next to it. Every config edit happens in this folder, and the zip is finally
            // rebuilt from it.
            string extractedPackageItemsPath = string.Empty;
            // Path of the modelDefinition*.json file. It is only used when ruleDefinitionDetected is
            // true, which is what selects the rule-based path.
            string ruleDefModelDotJsonPath = string.Empty;
            int lastSlashPosition = 0;
            // Raised when appsettings.json is the only config found. It selects the ExpandoObject
            // rewrite, which adds or replaces three top-level settings.
            bool modelJsonIsApplicationSettingsJson = false;
            // When set, this takes priority over the other two rewrite branches once the output
            // file has been written.
            bool aldatorPackageJsonDetected = false;
            // True when model.json or <zip name>.json was found. The code then deserializes that
            // file for the type names and later serializes it back with persistence enabled.
            bool modelJsonDetected = false;
            // Marks that a modelDefinition*.json file exists. That makes
            // the model rule-based and skips loading .NET types.
            bool ruleDefinitionDetected = false;

            // Prints the runtime version and framework description before any work starts; neither
            // takes part in the result.
            Console.WriteLine(Environment.Version);
            Console.WriteLine(RuntimeInformation.FrameworkDescription);

            Type stateObjectType = null; Type msgObjectType = null;
            PropertyInfo[] stateObjectProperties = null; PropertyInfo[] msgObjectProperties = null;
            // Filled only on the rule-based path. When it is non-empty, the component is built
            // from these arrays instead of the reflected PropertyInfo arrays.
            RulesBasedModelPropertyInfo[] rbModelInstancePropertyInfo = null; RulesBasedModelPropertyInfo[] rbModelInstanceTelemetryInfo = null;
            DigitalTwinConfiguration appsettings = null;


            // First takes the model name between the last ':' and the first ';' of the identifier,
            // e.g. dtmi:com:example:thermostat;1 gives thermostat, which later selects the module
            // to update in the package config. An identifier without ';' gives a negative length,
            // throws, and the catch below returns -8.
            try
            {
                // Let's extract aldator model name from the ADT model identifier:
                aldaTorModelName = ADTModelIdentifier.Substring(ADTModelIdentifier.LastIndexOf(':') + 1,
                     ADTModelIdentifier.IndexOf(';') - (ADTModelIdentifier.LastIndexOf(':') + 1));

                // Both paths empty is rejected with -3 before anything touches the file system.
                // The message names only the zip because a JSON-only input is rejected with the
                // same code just below.
                if (string.IsNullOrEmpty(pathToRtdtModelInputJsonFile) && string.IsNullOrEmpty(pathToRtdtModelInputZipFile))
                {
                    exitCodeMessageAndTitle.Item2 = "You have to specify the path to the model's .zip file (via the rtdt_zip_file_path command line parameter).";
                    exitCodeMessageAndTitle.Item3 = exitCodeMessageAndTitle.Item2;
                    exitCodeMessageAndTitle.Item1 = -3;

                    return exitCodeMessageAndTitle;
                }

                // There are different ways to tell service runtime where to find an object's model.
                // The are only two strong options now:, from the model zip or from the model json file
                // (possibly specified as the command line attribute).
                // An additional option - the service is started from within a docker file with model types
                // being specified as the environment variables.
                if (!string.IsNullOrEmpty(pathToRtdtModelInputZipFile))
                {
                    definitionSource = ModelDefinitionSource.ModelZip;
                }
                else if (!string.IsNullOrEmpty(pathToRtdtModelInputJsonFile))
                {
                    definitionSource = ModelDefinitionSource.ModelJson;
                }

                // And model file could be further specified via the command line if model is in the file system, or via the environment,
                // if the model is in the docker.
                if (!string.IsNullOrEmpty(dtModelType))
                {
                    definitionSource = ModelDefinitionSource.CommandLineParameter;
                }

                // With at least one path set, the source is never Unspecified here. A JSON path
                // with no zip path and no dtModelType ends in ModelJson and returns -3, so every
                // successful run goes through the zip branch.
                switch (definitionSource)
                {
                    case ModelDefinitionSource.ModelJson:
                        {
                            exitCodeMessageAndTitle.Item2 = "You have to specify the path to the model's .zip file (via the rtdt_zip_file_path command line parameter).";
                            exitCodeMessageAndTitle.Item3 = exitCodeMessageAndTitle.Item2;
                            exitCodeMessageAndTitle.Item1 = -3;

                            return exitCodeMessageAndTitle;
                        }
                    case ModelDefinitionSource.CommandLineParameter:
                    case ModelDefinitionSource.ModelZip:
                    case ModelDefinitionSource.CommandLineParamsFile:
                        {
                            // Command-line type names are taken first. appsettings.json values
                            // replace them only for a ModelZip source, and model.json values
                            // replace them in every case at the deserialization after the switch.
                            if (!string.IsNullOrEmpty(dtModelType))
                            {
                                modelType = dtModelType;
                            }

                            if (!string.IsNullOrEmpty(dtMsgType))
                            {
                                messageType = dtMsgType;
                            }

                            // Detect if the model is a rule-based model.
                            // Zip could have been merged with other items generated by the platform (such as node.js file to throw a model outside of the
                            // dotNetCore platform). The extracted package items will be under the folder determined as follows - first let's try to unzip the file:


                            string curDir = string.Empty; string zipNameWOPath = string.Empty;
                            // Only a backslash counts as a separator, so folder and base name are
                            // split Windows-style. With no backslash, or one at index 0, the zip
                            // is taken as relative to the current directory.
                            lastSlashPosition = pathToRtdtModelInputZipFile.LastIndexOf("\\");
                            if (lastSlashPosition > 0)
                            {
                                // There is a path.
                                curDir = pathToRtdtModelInputZipFile.Substring(0, lastSlashPosition);
                                // Drops the backslash and the four-character extension: for
                                // C:\m\pkg.zip (length 12, last backslash at 4) the substring
                                // starts at 5 with length 12 - 4 - 5 = 3, giving pkg.
                                zipNameWOPath = pathToRtdtModelInputZipFile.Substring(lastSlashPosition + 1, pathToRtdtModelInputZipFile.Length - lastSlashPosition - 5);
                            }
                            else
                            {
                                curDir = Directory.GetCurrentDirectory();
                                // Same cut without a folder: pkg.zip (length 7) keeps 7 - 4 = 3
                                // characters, giving pkg.
                                zipNameWOPath = pathToRtdtModelInputZipFile.Substring(0, pathToRtdtModelInputZipFile.Length - 4);
                            }

                            // The extraction folder sits beside the zip, e.g. C:\m\pkg, and it is
                            // reused on every run for the same package.
                            extractedPackageItemsPath = System.IO.Path.Combine(curDir, zipNameWOPath);
                            // Empties the target folder first because ExtractToDirectory without
                            // overwrite throws on any file that already exists there, such as one
                            // left by an earlier run. Subfolders are kept, but their files are
                            // removed.
                            CleanModelWorkingDirectory(extractedPackageItemsPath);

                            // Extracts the whole package. The config search below looks only at
                            // files directly in this folder, not in its subfolders.
                            ZipFile.ExtractToDirectory(pathToRtdtModelInputZipFile, extractedPackageItemsPath);

                            // The config search and every later rewrite work on the extracted
                            // copies, never on files inside the zip itself.
                            applicationSettingsJsonPath = extractedPackageItemsPath;


                            var directory = new DirectoryInfo(applicationSettingsJsonPath);
                            // Only top-level .json files are checked, by exact case-sensitive name
                            // except for the case-insensitive modelDefinition prefix. When several
                            // files match, the path from the last one enumerated is kept, while
                            // every flag that was raised stays set.
                            foreach (var file in directory.EnumerateFiles().Where(f => f.Extension == ".json"))
                            {
                                // Be careful here - JSON schema definition could be in the JSON file (even if unlikely). So let's
                                // follow this precise predefined logic:
                                // -  If model.json file is presented within the ZIP then consider it as the model definition (model)
                                // -  If {same name as in the ZIP}.json file is presented within the ZIP then consider it as the model definition (model)
                                // -  If the ZIP contains the modelDefinitionWithStrings.json - this is the rule-based logic
                                if (file.Name == "model.json")
                                {
                                    pathToRtdtModelInputJsonFile = file.FullName;
                                    modelJsonDetected = true;
                                }
                                else if (string.CompareOrdinal(file.Name, zipNameWOPath + ".json") == 0)
                                {
                                    pathToRtdtModelInputJsonFile = file.FullName;
                                    modelJsonDetected = true;
                                }
                                else if (file.Name.StartsWith("modelDefinition", StringComparison.OrdinalIgnoreCase))
                                {
                                    // The rule definition file does not set the config path. A
                                    // rule-based package therefore still needs the package config
                                    // or appsettings.json beside it, or -6 is returned.
                                    ruleDefinitionDetected = true;
                                    ruleDefModelDotJsonPath = file.FullName;
                                }
                                else if (file.Name == "aldatorPackage.json")
                                {
                                    pathToRtdtModelInputJsonFile = file.FullName;
                                    // Marks the package config as the file whose module entry
                                    // receives the new model identifier once the output has been
                                    // written.
                                    aldatorPackageJsonDetected = true;
                                }
                            }


                            // No luck with the above, let's try the application setting file
                            if (string.IsNullOrEmpty(pathToRtdtModelInputJsonFile))
                            {
                                // Looked up only when none of the names above matched. File names
                                // in one folder are unique, so the count is either 0 or 1.
                                var appsettingsFile = directory.EnumerateFiles().Where(f => f.Name == "appsettings.json");

                                if (appsettingsFile.Count() == 1)
                                {
                                    pathToRtdtModelInputJsonFile = appsettingsFile.FirstOrDefault().FullName;

                                    // need to set the type from appsetting.json to instruct creation of the Json model before
                                    // or after we check it within the file:
                                    modelJsonIsApplicationSettingsJson = true;

                                    // Type names are read from appsettings.json only for a plain
                                    // zip source. When dtModelType was given, the source is
                                    // CommandLineParameter and the command-line values are kept
                                    // without the checks below.
                                    if (definitionSource == ModelDefinitionSource.ModelZip)
                                    {
                                        using JsonDocument appConfigJsonDoc = JsonDocument.Parse(File.ReadAllText(pathToRtdtModelInputJsonFile));
                                        // TryGetProperty matches the top-level name exactly, so a
                                        // ModelType key with different casing counts as missing
                                        // and leads to -4.
                                        if (appConfigJsonDoc.RootElement.TryGetProperty("ModelType", out JsonElement modelTypeVal))
                                        {
                                            modelType = modelTypeVal.ToString();
                                        }
                                        if (appConfigJsonDoc.RootElement.TryGetProperty("MessageType", out JsonElement typeVal))
                                        {
                                            messageType = typeVal.ToString();
                                        }

                                        if (string.IsNullOrEmpty(modelType))
                                        {
                                            exitCodeMessageAndTitle.Item2 = "The appsetting.json configuration file does not contain the ModelType attribute.";
                                            exitCodeMessageAndTitle.Item3 = exitCodeMessageAndTitle.Item2;
                                            exitCodeMessageAndTitle.Item1 = -4;
                                            return exitCodeMessageAndTitle;
                                        }
                                        if (string.IsNullOrEmpty(messageType))
                                        {
                                            exitCodeMessageAndTitle.Item2 = "The appsetting.json configuration file does not contain the MessageType attribute.";
                                            exitCodeMessageAndTitle.Item3 = exitCodeMessageAndTitle.Item2;
                                            exitCodeMessageAndTitle.Item1 = -5;
                                            return exitCodeMessageAndTitle;
                                        }
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(pathToRtdtModelInputJsonFile))
                            {
                                // Only model.json or <zip name>.json is read here. The package
                                // config and appsettings.json are read again from disk when they
                                // are rewritten after the output is written.
                                if (modelJsonDetected)
                                {
                                    // Were we able to detect path to model json before
                                    modelDotJsonText = File.ReadAllText(pathToRtdtModelInputJsonFile);
                                }

                            }
                            else
                            {
                                // Reached when no known config file sits at the top of the zip,
                                // including a package that holds only a rule definition file.
                                exitCodeMessageAndTitle.Item2 = "The specified ZIP file does not contain the aldatorPackage.json configuration file" +
                                    " (the legacy model's configuration files, model.json or the " +
                                    zipNameWOPath + ".json, were not found too).";
                                exitCodeMessageAndTitle.Item3 = exitCodeMessageAndTitle.Item2;
                                exitCodeMessageAndTitle.Item1 = -6;
                                return exitCodeMessageAndTitle;
                            }

                            break;
                        }
                }

                if (modelJsonDetected)
                {
                    // Values from model.json replace any command-line or appsettings type names.
                    // Its AssemblyName decides how the .NET types are located below.
                    appsettings = JsonConvert.DeserializeObject<DigitalTwinConfiguration>(modelDotJsonText);
                    modelType = appsettings.ModelType;
                    dtTypesAssemblyPath = appsettings.AssemblyName;
                    messageType = appsettings.MessageType;
                }

                string componentModelDisplayName = string.Empty;
                // Rule-based packages skip reflection entirely: their properties come from the
                // definition file and their component title from the supplied display name. Legacy
                // packages take the title from the state type's name instead.
                if (ruleDefinitionDetected)
                {
                    // This is given rule-based model - let's analyze components of its model 
                    // and extract property name and type:
                    (rbModelInstancePropertyInfo, rbModelInstanceTelemetryInfo) = BuildRulesBasedModelPropertyInfo(ruleDefModelDotJsonPath);

                    componentModelDisplayName = ADTModelDisplayName + " AldaTor RTDT component";
                }
                else
                {
                    // This is legacy model (assembly model or native C# model)
                    if (modelJsonDetected && !string.IsNullOrEmpty(dtTypesAssemblyPath))
                    {
                        // Assembly path, extraction folder and type name go to
                        // DTToolbox.GetRequestedType. The same assembly supplies both the state
                        // type and the message type.
                        stateObjectType = DTToolbox.GetRequestedType(dtTypesAssemblyPath, extractedPackageItemsPath, modelType);
                        msgObjectType = DTToolbox.GetRequestedType(dtTypesAssemblyPath, extractedPackageItemsPath, messageType);
                    }
                    else
                    {
                        // Without an assembly path, each type string must contain a comma, and its
                        // first two parts are passed as the first and third arguments. A string
                        // without a comma leaves the type null, so GetProperties below throws and
                        // the run ends with -8.
                        string[] parts = null;

                        if (modelType.Contains(','))
                        {
                            parts = modelType.Split(',');
                            if (parts.Length >= 2)
                            {
                                stateObjectType = DTToolbox.GetRequestedType(parts[0], extractedPackageItemsPath, parts[1]);// type + assmbly
                            }
                            else
                            {
                                stateObjectType = DTToolbox.GetRequestedType(modelType, extractedPackageItemsPath, modelType);// type + assmbly
                            }
                        }

                        if (messageType.Contains(','))
                        {
                            parts = messageType.Split(',');
                            if (parts.Length >= 2)
                            {
                                msgObjectType = DTToolbox.GetRequestedType(parts[0], extractedPackageItemsPath, parts[1]);// type + assmbly
                            }
                            else
                            {
                                msgObjectType = DTToolbox.GetRequestedType(messageType, extractedPackageItemsPath, messageType);
                            }
                        }
                    }

                    // We are using model-based deserialization to produce a model:
                    stateObjectProperties = stateObjectType.GetProperties();
                    // GetProperties returns public instance and static properties, indexers
                    // included. BuildProperties later drops indexers by checking their index
                    // parameters.
                    msgObjectProperties = msgObjectType.GetProperties();


                    // Only the state type's short name, not its namespace, goes into the component
                    // title.
                    componentModelDisplayName = stateObjectType.Name + " AldaTor RTDT component";
                }


                // if the modelVersion is 1 then the interface id is "dtmi:" 
                // then the domain, current interface id: "dtmi:domain" 
                // then other hierarchy segments if any+ ':interfaceId' , 
                // and ends with ';modelVersion' 
                // ' for example, "dtmi:com:example_manufacturerOne:thermostat;1": that indicates version 1 of the thermostat model from 
                // the domain com.example_manufacturerOne.

                // Let's build the model from Microsoft's prototype (so we don't need to deal with the Azure digital twins services SDK)

                string adtModelPrototype = ProduceADTModelImpl(ADTModelIdentifier, ADTModelDisplayName, addTestProperties);

                // Must follow ProduceADTModelImpl, which throws on an identifier without ';',
                // because the component code cuts the identifier at that ';' without checking it.
                // Null arrays are passed for whichever source is not in use.
                string componentModel = ProduceAldaTorRTDTModel(ADTModelIdentifier, componentModelDisplayName,
                    stateObjectProperties, msgObjectProperties, rbModelInstancePropertyInfo, rbModelInstanceTelemetryInfo, inlineScheme);

                // Both interfaces go into one JSON array, separated by a carriage return. The root
                // names its component's schema as <identifier prefix>:rtdt;<version>, and the
                // second element carries exactly that Id, so the two must stay together.
                string aldatorRTDTModel = $"[{adtModelPrototype},\r{componentModel}]";

                bool fileExists = File.Exists(pathToADTModelFile);

                // Equivalent to !fileExists || overwrite. When the file exists and overwrite is
                // false, nothing is written, the package is left untouched, and -7 is returned.
                if (!fileExists || (fileExists && (overwrite == true)))
                {
                    File.WriteAllText(pathToADTModelFile, aldatorRTDTModel);

                    // Let's modify the source config file to point to the model we just produced.
                    // There are several possibilities of the json file that served as the soure of the
                    // model definition; let's cover them:
                    // 
                    // aldatorPackage.json with the "azureDigitalTwinModelIdentifier" property of a module such as for example:
                    // {
                    //  "AzureDigitalTwinModelName": "None",
                    //  "schemaVersion": 311,
                    //  "modules": [
                    //   {
                    //    "azureDigitalTwinModelIdentifier": "None",  << this element here
                    //    "dateCreated": "\/Date(1723488002228)\/",
                    //    "modelType": "RTDT_RuleBasedModel,zp-snapshot-of-1723488002231661"
                    //   }
                    //  ]
                    // }


                    if (aldatorPackageJsonDetected)
                    {
                        // Parsed as a mutable node tree, so only the matching module's identifier
                        // changes and all other content is kept as it was.
                        var rootConfigNode = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(pathToRtdtModelInputJsonFile)).AsObject();

                        // When no module name matches, the config file is not rewritten, but the
                        // zip is still rebuilt below.
                        if (SetAzureDigitalTwinModelIdentifierProperty(rootConfigNode, aldaTorModelName, ADTModelIdentifier))
                        {
                            // Indented output is used, so the rewritten file's whitespace can
                            // differ from the original even where no values changed.
                            var options = new JsonSerializerOptions { WriteIndented = true };
                            string updatedAldatorPackageJson = rootConfigNode.ToJsonString(options);

                            File.WriteAllText(pathToRtdtModelInputJsonFile, updatedAldatorPackageJson);
                        }
                    }
                    else if (modelJsonIsApplicationSettingsJson)
                    {
                        // Note: 
                        // We will process the model config file which was a json kind of appsettings.json. We do not need to create the
                        // full json copy in memory just to convert is back to the string to write to the file.
                        // Intead let's create an event object wresser which we can add a new proeprty or modify existing one by appending it with the value
                        // at the end of the config file
                        // {...{"AzureDigitalTwinModelName":"...","EnablePersistence":true, "PersistenceProvider"::"AzureDigitalTwinsService" }}
                        var root = System.Text.Json.JsonSerializer.Deserialize<ExpandoObject>(File.ReadAllText(pathToRtdtModelInputJsonFile));

                        // System.Text.Json turns each value of the ExpandoObject into a
                        // JsonElement and writes it back as is, so only the three keys set here
                        // change. New keys are appended after the existing ones.
                        var rootAsDict = (IDictionary<string, object>)root;

                        // Replaces an existing key in place or adds it, e.g. {"ModelType":"A,B"}
                        // becomes
                        // {"ModelType":"A,B","AzureDigitalTwinModelName":"dtmi:...;1","EnablePersistence":true,"PersistenceProvider":"AzureDigitalTwinsService"}.
                        if (rootAsDict.ContainsKey("AzureDigitalTwinModelName"))
                        {
                            rootAsDict["AzureDigitalTwinModelName"] = ADTModelIdentifier;
                        }
                        else
                        {
                            rootAsDict.Add("AzureDigitalTwinModelName", ADTModelIdentifier);
                        }

                        if (rootAsDict.ContainsKey("EnablePersistence"))
                        {
                            rootAsDict["EnablePersistence"] = true;
                        }
                        else
                        {
                            rootAsDict.Add("EnablePersistence", true);
                        }

                        if (rootAsDict.ContainsKey("PersistenceProvider"))
                        {
                            rootAsDict["PersistenceProvider"] = "AzureDigitalTwinsService";
                        }
                        else
                        {
                            rootAsDict.Add("PersistenceProvider", "AzureDigitalTwinsService");
                        }

                        var options = new JsonSerializerOptions { WriteIndented = true };
                        string updatedAldatorPackageJson = System.Text.Json.JsonSerializer.Serialize(root, options);

                        File.WriteAllText(pathToRtdtModelInputJsonFile, updatedAldatorPackageJson);
                    }
                    else
                    {
                        // model.json was zipped after GeneratedModels folder and AssemblyOdel from the GeneratedModels folder.
                        // Just need to set model.json.
                        // { .. , "EnablePersistence":true/false, "PersistenceProvider"::"AzureDigitalTwinsService"  }
                        appsettings.AzureDigitalTwinModelName = ADTModelIdentifier;
                        // Reached for model.json or <zip name>.json. The object deserialized
                        // earlier is updated and serialized back over the same file with
                        // Newtonsoft.
                        appsettings.EnablePersistence = true;
                        appsettings.PersistenceProviderName = "AzureDigitalTwinsService";

                        string json = JsonConvert.SerializeObject(appsettings, Newtonsoft.Json.Formatting.Indented);

                        File.WriteAllText(pathToRtdtModelInputJsonFile, json);
                    }

                    // We need to update the model .zip file as well since those (valid) values might be pointed
                    // by the zip file description (to be sent to the docker).
                    File.Move(pathToRtdtModelInputZipFile, pathToRtdtModelInputZipFile + ".bak", true);
                    // The original zip is moved aside first because CreateFromDirectory throws if
                    // the target already exists. Passing includeBaseDirectory as false keeps
                    // entries at the archive root, as in the extracted layout. If zipping throws,
                    // the catch returns -8 and the .bak file still holds the original package.
                    ZipFile.CreateFromDirectory(extractedPackageItemsPath, pathToRtdtModelInputZipFile, CompressionLevel.Optimal, false);
                    // Removed only after the new zip has been written successfully.
                    File.Delete(pathToRtdtModelInputZipFile + ".bak");

                }
                else
                {
                    // Only the code is set here; the message and the title stay empty.
                    exitCodeMessageAndTitle.Item1 = -7;
                }
            }
            catch (Exception ex)
            {
                string exceptionTitle = "Error producing the Azure digital twins service model";

                StringBuilder exceptionDescriptionBuilder = new StringBuilder();
                // Item3 gets the title plus whatever WriteTo puts into this builder, while Item2
                // gets the text LocalToolbox.MessageBuilder builds from the same title and
                // exception.
                ex.WriteTo(exceptionDescriptionBuilder);

                string exceptionInfo = LocalToolbox.MessageBuilder(exceptionTitle, ex);

                exitCodeMessageAndTitle.Item2 = exceptionInfo;
                exitCodeMessageAndTitle.Item3 = exceptionTitle + ": " + exceptionDescriptionBuilder.ToString();
                exitCodeMessageAndTitle.Item1 = -8;
            }

            // A code of 0 with empty message and title means the model file was written and the
            // package updated.
            return exitCodeMessageAndTitle;
        }

        /// <summary>
        /// Reads the rule definition file and returns two arrays. The first holds state properties:
        /// instance properties, plus one list-typed entry per event list and per anomaly-detected
        /// property. The second holds telemetry taken from incoming message properties. Only
        /// Double, Bool, String and DateTimeOffset entries are kept; entries of any other type are
        /// dropped. Names are cleaned down to letters, digits and underscores.
        /// </summary>
        public static (RulesBasedModelPropertyInfo[], RulesBasedModelPropertyInfo[]) BuildRulesBasedModelPropertyInfo(string pathToRuleDefModelDotJsonFile)
        {
            List<RulesBasedModelPropertyInfo> rbModelPropertyInfo = new List<RulesBasedModelPropertyInfo>();
            List<RulesBasedModelPropertyInfo> rbModelTelemetryInfo = new List<RulesBasedModelPropertyInfo>();

            string modelDescription = File.ReadAllText(pathToRuleDefModelDotJsonFile);

            // Each run of other characters becomes one underscore: Motor temp (C) gives
            // Motor_temp_C_, since the space, the " (" run and the ")" each become a single
            // underscore.
            var rexClean = new Regex(@"([^A-Za-z0-9_]+)");

            // not to break-down the application model, let's rename the instance property name according to the prototype requirements,
            // i.e. removing all unnecessary characters.

            RuleBasedModelDefinition rbModel = Newtonsoft.Json.JsonConvert.DeserializeObject<RuleBasedModelDefinition>(modelDescription);

            // Analyze instance properties first
            foreach (ModelPropertyDefinition prop in rbModel.InstancePropertyDefinitions)
            {
                Type propType = null;

                // DateTimeOffset maps to DateTime here; both give the same dateTime schema in
                // BuildTypeSchema. Any other type leaves propType null, and the property is
                // dropped.
                switch (prop.Type)
                {
                    case ModelPropertyType.Number:
                        propType = typeof(double);
                        break;
                    case ModelPropertyType.Boolean:
                        propType = typeof(bool);
                        break;
                    case ModelPropertyType.String:
                        propType = typeof(string);
                        break;
                    case ModelPropertyType.DateTimeString:
                        propType = typeof(DateTime);
                        break;
                }

                string correctedName = rexClean.Replace(prop.Name, "_");

                if (propType != null)
                {
                    rbModelPropertyInfo.Add(new RulesBasedModelPropertyInfo { Name = correctedName, PropertyType = propType });
                }
            }

            // Each event list becomes a property typed List<RulesEngineEvent> with an eventList__
            // prefix. BuildTypeSchema turns it into a map whose value schema is the event type's
            // object schema.
            if (rbModel.EventListDefinitions != null && rbModel.EventListDefinitions.Count > 0)
            {
                foreach (var evLstDef in rbModel.EventListDefinitions)
                {
                    string correctedName = rexClean.Replace(evLstDef.Name, "_");

                    rbModelPropertyInfo.Add(new RulesBasedModelPropertyInfo { Name = "eventList__" + correctedName, PropertyType = typeof(List<RulesEngineEvent>) });
                }
            }

            // In the same way, each anomaly detection definition adds a datapoints__ property of
            // List<AnomalyDetectionDataPoint>, named after the watched property.
            if (rbModel.PropertyAnomalyDetectionDefinitions != null && rbModel.PropertyAnomalyDetectionDefinitions.Count > 0)
            {
                foreach (var propAnomaly in rbModel.PropertyAnomalyDetectionDefinitions)
                {
                    string correctedName = rexClean.Replace(propAnomaly.PropertyName, "_");

                    rbModelPropertyInfo.Add(new RulesBasedModelPropertyInfo { Name = "datapoints__" + correctedName, PropertyType = typeof(List<AnomalyDetectionDataPoint>) });
                }
            }

            // Only incoming message properties become telemetry. BuildProperties later skips any
            // whose cleaned name matches a state property.
            foreach (ModelPropertyDefinition msgInProp in rbModel.MessagePropertiesDefinition.Incoming)
            {
                Type propType = null;

                switch (msgInProp.Type)
                {
                    case ModelPropertyType.Number:
                        propType = typeof(double);
                        break;
                    case ModelPropertyType.Boolean:
                        propType = typeof(bool);
                        break;
                    case ModelPropertyType.String:
                        propType = typeof(string);
                        break;
                    case ModelPropertyType.DateTimeString:
                        propType = typeof(DateTime);
                        break;
                }

                string correctedName = rexClean.Replace(msgInProp.Name, "_");

                if (propType != null)
                {
                    rbModelTelemetryInfo.Add(new RulesBasedModelPropertyInfo { Name = correctedName, PropertyType = propType });
                }
            }

            return (rbModelPropertyInfo.ToArray(), rbModelTelemetryInfo.ToArray());
        }

        /// <summary>
        /// Method prepares string representation of the Azure digital twins service model's file prolog which is the 
        /// only model's json element different from all other models' components.
        /// </summary>
        /// <param name="modelId">ADT model name in the format dtmi:your domain name:model name;1.</param>
        /// <param name="modelDisplayName">Model display name (could have any characters) to shown in the UI.</param>
        public static string ProduceADTModelImpl(string modelId, string modelDisplayName, bool addTestProperties = false)
        {
            // The last ';' splits off the version; e.g. dtmi:com:example:thermostat;2 gives
            // version 2 and prefix dtmi:com:example:thermostat.
            int versionSeparator = modelId.LastIndexOf(';');
            if (versionSeparator < 0)
            {
                throw new ArgumentException("Azure digital twins model name must be in" +
                    " the format dtmi:<domain>:<unique-model-identifier>;<model-version-number>.", modelId);
            }

            int modelVersion;
            // A non-numeric or empty suffix falls back to version 1, e.g. ...;x is treated as
            // ...;1.
            if (!int.TryParse(modelId.Substring(versionSeparator + 1, modelId.Length - versionSeparator - 1), out modelVersion))
            {
                modelVersion = 1;
            }

            // This is the model identifier that will be used for mapping schema of the real-time digital twin's 
            // API prototype model
            string complexSchemaName = $"{modelId.Substring(0, versionSeparator)}:rtdt;{modelVersion}";

            List<CommonItem> model = new List<CommonItem>();
            // The test properties go ahead of the component entry and use the same display names
            // BuildTypeSchema gives integer, dateTime, double and string.
            if (addTestProperties)
            {
                model.Add(new PropertyItem { Name = "intProp", Schema = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Integer) });
                model.Add(new PropertyItem { Name = "dateTimeProp", Schema = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.DateTime) });
                model.Add(new PropertyItem { Name = "doubleProp", Schema = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Double) });
                model.Add(new PropertyItem { Name = "stringProp", Schema = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.String) });
            }

            // The schema here, e.g. dtmi:com:example:thermostat:rtdt;2, must equal the component
            // interface's Id, which is built the same way from the same identifier.
            model.Add(new ComponentItem
            {
                Name = "aldator_rtdt", // Fixed value
                Schema = complexSchemaName
            });

            // Null members are left out of the output, so the root carries no schemas entry.
            return JsonConvert.SerializeObject(new AzureDTModelPrototype
            {
                Id = modelId,
                DisplayName = modelDisplayName,
                Contents = model
            },
            Newtonsoft.Json.Formatting.Indented,
            new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// Method prepares the string representation of the Azure digital twins service model's component for the specified 
        /// type of the real-time digital twins object.
        /// </summary>
        /// <param name="originalModelId">Modell identifier in the form dtmi:domain:modelName;version</param>
        /// <param name="componentModelDisplayName">Model display name (could have any characters) to shown in the UI.</param>
        /// <param name="propertyInfo">The list of .Net types of each of the real-time digital twin's object properties.</param>
        /// <param name="telemetryInfo">The list of .Net types of the telemetry message properties.</param>
        /// <param name="rbModelPropertyInfo">The list of .Net types of each of the real-time digital twin's rule-based model properties.</param>
        /// <param name="rbModelTelemetryInfo">The list of .Net types of the telemetry rule-based model properties.</param>
        /// <param name="inlineScheme">If true, the model's complex properties schema (e.g. custom .Net types or enums) are produced inline, 
        /// as the part of the property declaration. If false, property types declarations are placed into the separate element of the 
        /// model json file, and only the $id of the corresponding json schema is provided with the property type declaration.</param>
        public static string ProduceAldaTorRTDTModel(string originalModelId, string componentModelDisplayName, PropertyInfo[] propertyInfo, PropertyInfo[] telemetryInfo,
            RulesBasedModelPropertyInfo[] rbModelPropertyInfo, RulesBasedModelPropertyInfo[] rbModelTelemetryInfo,  bool inlineScheme)
        {
            // Assumes ';' is present, since ProduceADTModelImpl has already thrown otherwise. With
            // ';' missing, versionSeparator would be -1 and the Substring calls below would throw.
            int versionSeparator = originalModelId.LastIndexOf(';');
            int modelVersion;
            if (!int.TryParse(originalModelId.Substring(versionSeparator + 1, originalModelId.Length - versionSeparator - 1), out modelVersion))
            {
                modelVersion = 1;
            }

            // Must equal the component schema the root refers to, e.g.
            // dtmi:com:example:thermostat:rtdt;2.
            string componentId = $"{originalModelId.Substring(0, versionSeparator)}:rtdt;{modelVersion}"; // fixed value

            // Even if the complex property schema were not defined in at least one model of the model json, we can still refer to the schema's Id.
            // This is especially important since it is not known, if subsequent models in the model.json file (or in any model hierarchy) define
            // the same schema or not.
            string complexSchemaBaseName = originalModelId.Substring(0, versionSeparator) ?? "";

            List<CommonItem> componentContents = new List<CommonItem>();
            // Collects every complex schema built while walking the types. It also serves as the
            // lookup that lets a repeated ID be reused.
            List<ComplexCommonSchema> schemas = new List<ComplexCommonSchema>();

            // The rule-based builder is chosen only when at least one rule-based property exists;
            // otherwise the reflected arrays are used.
            if (rbModelPropertyInfo != null && rbModelPropertyInfo.Length > 0)
            {
                // The code behind handles rule-based model client requests. The object data model is RBM's model, which has the same statis for all
                // RBM objects.
                BuildComponentForRulesBasedModel(componentContents, schemas, complexSchemaBaseName, rbModelPropertyInfo, rbModelTelemetryInfo, modelVersion, inlineScheme);
            }
            else  // Still handle the model to support legacy code!
            {
                BuildComponentModel(componentContents, schemas, complexSchemaBaseName, propertyInfo, telemetryInfo, modelVersion, inlineScheme);
            }

            // In inline mode the schemas list is set to null and left out of the output, since
            // each property then embeds its own schema object.
            string componentPrototype = JsonConvert.SerializeObject(new AzureDTModelPrototype
            {
                Id = componentId,
                DisplayName = componentModelDisplayName,
                Contents = componentContents,
                Schemas = inlineScheme ? null : schemas
            },
            Newtonsoft.Json.Formatting.Indented,
            new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });

            return componentPrototype;
        }

        /// <summary>
        /// Method builds the real-time digital twin object definition for the rule-based model
        /// </summary>
        /// <param name="contents">The model component's list of properties, telemetry, relationship, command and target time series items.</param>
        /// <param name="schemas">The list of the schema definition defined within the model's file.</param>
        /// <param name="complexSchemaBaseName">The name prefix for the model schema definition.</param>
        /// <param name="propertyInfo">The list of rule-based model's object properties and types.</param>
        /// <param name="telemetryInfo">The list of rule-based model's object telemetry message properties and their type.</param>
        /// <param name="version">The name suffix for the model's schema definition.</param>
        /// <param name="inlineScheme">If true, the model's complex properties schema (e.g. custom .Net types or enums) are produced inline, 
        /// as the part of the property declaration. If false, property types declarations are placed into the separate element of the 
        /// model json file, and only the $id of the corresponding json schema is provided with the property type declaration.</param>
        public static void BuildComponentForRulesBasedModel(List<CommonItem> contents, List<ComplexCommonSchema> schemas,
            string complexSchemaBaseName, RulesBasedModelPropertyInfo[] propertyInfo, RulesBasedModelPropertyInfo[] telemetryInfo,
            int version, bool inlineScheme)
        {

            // The counter is shared across both passes, so the suffixes added to repeated inline
            // IDs keep rising from the properties into the telemetry.
            int iteration = 0;
            // Properties must be added first, because the telemetry pass checks contents for names
            // that are already present.
            BuildProperties(ADTMetamodelClass.Property, contents, schemas, complexSchemaBaseName, propertyInfo, inlineScheme, version, ref iteration);

            // Then write the definition of the telemetry. Note that telemetry might develop different schema from the property values with
            // the same property name; so each of them gets an unique item in the component model
            BuildProperties(ADTMetamodelClass.Telemetry, contents, schemas, complexSchemaBaseName, telemetryInfo, inlineScheme, version, ref iteration);
        }

        /// <summary>
        /// Method builds the real-time digital twin object definition for the legacy model or for the native C# model for the assembly. Legacy C# models
        /// should be gracefully handled for the purpose of conversion or Azure digital twins inter-operability.
        /// </summary>
        /// <param name="contents">The model component's list of properties, telemetry, relationship, command and target time series items.</param>
        /// <param name="schemas">The list of the schema definition defined within the model's file.</param>
        /// <param name="complexSchemaBaseName">The name prefix for the model schema definition.</param>
        /// <param name="propertyInfo">The list of legacy C# object model's object properties and types.</param>
        /// <param name="telemetryInfo">The list of legacy C# object model's object telemetry message properties and their type.</param>
        /// <param name="version">The name suffix for the model's schema definition.</param>
        /// <param name="inlineScheme">If true, the model's complex properties schema (e.g. custom .Net types or enums) are produced inline, 
        /// as the part of the property declaration. If false, property types declarations are placed into the separate element of the 
        /// model json file, and only the $id of the corresponding json schema is provided with the property type declaration.</param>
        public static void BuildComponentModel(List<CommonItem> contents, List<ComplexCommonSchema> schemas,
            string complexSchemaBaseName, PropertyInfo[] propertyInfo, PropertyInfo[] telemetryInfo,
            int version, bool inlineScheme)
        {
            // Same two-pass order and shared counter as the rule-based builder, here fed with
            // reflected PropertyInfo arrays.
            int iteration = 0; 
            BuildProperties(ADTMetamodelClass.Property, contents, schemas, complexSchemaBaseName, propertyInfo, inlineScheme, version, ref iteration);

            // Then write the definition of the telemetry. Note that telemetry might develop different schema from the property values with
            // the same property name; so each of them gets an unique item in the component model
            BuildProperties(ADTMetamodelClass.Telemetry, contents, schemas, complexSchemaBaseName, telemetryInfo, inlineScheme, version, ref iteration);
        }

        /// <summary>
        /// Turns each entry of a PropertyInfo or RulesBasedModelPropertyInfo array into a property
        /// or telemetry item in contents, using BuildTypeSchema for its schema value. Indexers are
        /// skipped. Telemetry whose name is already in contents is dropped with a console note,
        /// although its schema has already been built and added to schemas. The ref counter is
        /// passed through so that all calls share one sequence.
        /// </summary>
        public static void BuildProperties<T>(ADTMetamodelClass targetType, List<CommonItem> contents, List<ComplexCommonSchema> schemas,
            string complexSchemaBaseName, T[] propertyList,
            bool inlineScheme, int version, ref int iteration)
        {
            (Schema schema, object schemaValue, string itemSchemaName) schemaInfo = (Schema.Unknown, "unsupported", "unsupported");
            string propName = string.Empty;
            Type propType = null;
            // True means the entry has no index parameters. It is recomputed only for PropertyInfo
            // entries and stays true for rule-based ones.
            bool hasNoIndexParameters = true; // unless explicitly specified  include property into the model

            foreach (var prop in propertyList)
            {
                 // First get the type name to analyze if this is one of the supported types:
                 if (prop as PropertyInfo != null)
                 {
                    propName = (prop as PropertyInfo).Name;
                    propType = (prop as PropertyInfo).PropertyType;
                    hasNoIndexParameters = (prop as PropertyInfo).GetIndexParameters().Length == 0;
                 }
                 else if (prop is RulesBasedModelPropertyInfo)
                 {
                    propName = (prop as RulesBasedModelPropertyInfo).Name;
                    propType = (prop as RulesBasedModelPropertyInfo).PropertyType;
                 }

                // Schema building runs before the item kind is checked. It therefore advances the
                // counter, and may add to schemas, even for telemetry that is skipped below.
                if (hasNoIndexParameters)
                {
                    // Parses both the model's schema for the property (and schema), and the $id (or built-in name) to be
                    //  re-used in the property model description
                    schemaInfo = BuildTypeSchema(schemas, complexSchemaBaseName, propName, propType, inlineScheme, version, ref iteration);

                    // Data from the value of the schema (current Microsoft's schema for the model .json file)
                    switch (targetType)
                    {
                        case ADTMetamodelClass.Telemetry:
                            // Compares against every item added so far, properties and earlier
                            // telemetry alike, using case-sensitive name equality.
                            if (contents.Find(delegate(CommonItem t) { return t.Name == propName; }) == null)
                                contents.Add(new TelemetryItem { Name = propName, Schema = schemaInfo.schemaValue });
                            else
                            {
                                Console.WriteLine("Skipping telemetry property " + propName + " since it is already defined as the class property.");
                            }
                            break;
                        case ADTMetamodelClass.Property:
                            // Properties are added without any duplicate check.
                            contents.Add(new PropertyItem { Name = propName, Schema = schemaInfo.schemaValue });
                            break;
                        default: break;
                    }
                }
            }
        }
             

        /// <summary>
        /// Method builds schema (an interface that all JSON elements should implement) definying given .Net type as the Azure digital twins model type that supports all
        /// Azure digital twins service common features (such as units, localizable strings, etc.). 
        /// </summary>
        /// <param name="schemas">The list of the model RTDT element schemas defined within the model's file.</param>
        /// <param name="complexSchemaBaseName">The name prefix for the model schema definition name.</param>
        /// <param name="propertyName">Real-time digital twin's object's .Net type's property name (class or structure attribute) that must be added (as Azure digital twins
        /// definition the corresponding schema element) into the list of schemas.</param>
        /// <param name="propertyType">The data type of the real-time digital twin's object's property.</param>
        /// <param name="version">The version of the model.</param>
        /// <param name="inlineScheme">If true,the model's complex properties schema (e.g. custom .Net types or enums) are produced inline, 
        /// as the part of the property declaration. If false, property types declarations are placed into the separate element of the 
        /// model json file, and only the $id of the corresponding json schema is provided with the property type declaration.</param>
        public static (Schema cSchema, object cSchemaValue, string itemSchemaName) BuildTypeSchema(List<ComplexCommonSchema> schemas, string complexSchemaBaseName,
            string propertyName, Type propertyType, bool inlineScheme, int version, ref int iteration)
        {
            (Schema cSchema, object cSchemaValue, string itemSchemaName) result = (Schema.Unknown, "unsupported", "unsupported");

            // Counted on every call, nested calls included, so the value reflects how many types
            // have been visited so far. It appears only in the inline IDs of repeated schemas.
            iteration++;

            // Element types of arrays and collections arrive with an empty name, so their IDs use
            // data in its place, e.g. base:data:point;1.
            if (string.IsNullOrEmpty(propertyName))
            {
                // so this is a schema item; in this case digital twins service appends "value" to the original item name
                propertyName = "data";
            }

            // Matches on the short CLR type name alone. Nullable<int> has the name Nullable`1, so
            // it falls into the default case and reaches the unsupported-generic exception.
            switch (propertyType.Name)
            {

                // Each simple type sets the schema kind, the emitted schema value and the item
                // schema name, the last two to the same display name of that Schema value.
                case "Boolean":
                    result.cSchema = Schema.Boolean;
                    result.cSchemaValue = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Boolean);
                    result.itemSchemaName = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Boolean);
                    break;

                // Integer types up to 32 bits, UInt32 included, map to integer; the 64-bit types
                // map to long below.
                case "Byte":
                case "SByte":
                case "Int16":
                case "Int32":
                case "UInt16":
                case "UInt32":
                    result.cSchema = Schema.Integer;
                    result.cSchemaValue = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Integer);
                    result.itemSchemaName = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Integer);
                    break;

                case "Int64":
                case "UInt64":
                    result.cSchema = Schema.Long;
                    result.cSchemaValue = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Long);
                    result.itemSchemaName = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Long);
                    break;

                case "float":
                case "Single":
                    result.cSchema = Schema.Float;
                    result.cSchemaValue = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Float);
                    result.itemSchemaName = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Float);
                    break;

                // Decimal is written with the double schema.
                case "Decimal":
                case "Double":
                    result.cSchema = Schema.Double;
                    result.cSchemaValue = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Double);
                    result.itemSchemaName = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.Double);
                    break;

                case "String":
                    result.cSchema = Schema.String;
                    result.cSchemaValue = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.String);
                    result.itemSchemaName = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.String);
                    break;

                case "DateTime":
                case "DateTimeOffset":
                    result.cSchema = Schema.DateTime;
                    result.cSchemaValue = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.DateTime);
                    result.itemSchemaName = Aldator.Modules.Common.Toolbox.GetDisplayName(Schema.DateTime);
                    break;

                default: // may handle other type altogether and return if the property is not simple
                    {
                        // value of the schema property is $it of one of the schema element in the schemas array.
                        // If a complex property type declaration is not provided within the model component element, the service framework
                        // is not aware how to handle this property and refuses the whole component model declaration.
                        // Format of the schema $id: <complex schema base name>:<property name>:<type name>;<data-model-version-number>

                        string typeName = propertyType.Name.Replace('`', '_'); // remove .Net tick from the generic type (generic value container)

                        // Together with the tick replacement above, List`1 becomes List_1 and
                        // Int32[] becomes Int32.
                        typeName = typeName.Replace("[]", ""); // expunge mark that else a given type represents an array

                        // Builds a lower-cased ID of the form
                        // <prefix>:<property>:<type>;<version>. For example, property
                        // eventList__alarms of type List`1 under dtmi:com:ex:pump, version 1,
                        // gives dtmi:com:ex:pump:eventlist__alarms:list_1;1.
                        result.itemSchemaName = $"{complexSchemaBaseName}:{propertyName}:{typeName};{version}".ToLower();

                        // A schema with this ID from an earlier call means the same property name
                        // and type name were already seen, such as a telemetry entry that mirrors
                        // a property.
                        var searchedSchema = schemas.Find(x => x.Id == result.itemSchemaName);

                        if (searchedSchema != null)
                        {
                            result.cSchema = searchedSchema.SchemaType;
                            // An object schema whose fields are still being built means the type contains itself.
                            if (searchedSchema is ObjectSchema openSchema && openSchema.Fields == null)
                            {
                                throw new NotSupportedException("The type " + propertyType.Name + " contains itself, which a digital twin model cannot describe.");
                            }
                            // In inline mode the repeat gets the counter appended to its type
                            // part, e.g. iteration 7 turns list_1 into list_17, and a fresh schema
                            // is then built under that ID. In referenced mode the existing ID is
                            // returned at once, so the definition appears only once.
                            if (inlineScheme)
                            {
                                result.itemSchemaName = $"{complexSchemaBaseName}:{propertyName}:{typeName}{iteration};{version}".ToLower();
                            }
                            result.cSchemaValue = result.itemSchemaName;

                            if (!inlineScheme)
                            {
                                return result;
                            }
                        }

                        if (propertyType.IsEnum)
                        {
                            // Enum values are passed as integers.
                            List<EnumValueCommon> enumValues = new List<EnumValueCommon>();
                            // Literal enum fields have the enum's own type. The instance field
                            // value__ has the underlying type, so the check below skips it.
                            var values = propertyType.GetFields();
                            for(int i = 0; i < values.Length; i++)
                            {
                                var field = values[i];
                                if (field.FieldType.IsEnum)  // datatype + "value__"
                                {
                                    enumValues.Add(new EnumValueInt { Name = field.Name, DisplayName = field.Name, EnumValue = Convert.ToInt32(field.GetRawConstantValue()) });
                                }
                            }

                            EnumSchema eSchema = new EnumSchema
                            {
                                Id = result.itemSchemaName,
                                ValueSchema = EnumValueSchema.integer,
                                EnumValues = enumValues
                            };

                            result.cSchema = Schema.Enum;
                            // Inline mode embeds the schema object itself, while referenced mode
                            // puts only its ID. The schema is added to the list in either case.
                            result.cSchemaValue = inlineScheme ? eSchema : result.itemSchemaName;
                            schemas.Add(eSchema);
                        }
                        else if (propertyType.IsArray)
                        {
                            // Arrays are represented as maps of their element type.
                            // Microsoft mostly discourages you nesting your DTDL data into the arrays or maps - since "By design, the Maps schema is intended to serialize small amounts
                            // of keyed data whose high-level schema does not change between application instances."

                            result.cSchema = Schema.Map;

                            Type elemType = propertyType.GetElementType();

                            // Arrays become maps with a default key, and the value schema comes
                            // from a recursive call on the element type with an empty name. For
                            // example, property path of type Point[] gives map base:path:point;1,
                            // whose value pathValue refers to base:data:point;1.
                            MapSchema mapSchema = new MapSchema
                            {
                                Id = result.itemSchemaName,
                                MapKey = new MapKey(),
                                MapValue = new MapValue { Name = propertyName + "Value", Schema = BuildTypeSchema(schemas, complexSchemaBaseName, string.Empty, elemType, inlineScheme, 
                                    version, ref iteration).cSchemaValue }
                            };

                            result.cSchema = Schema.Map;
                            result.cSchemaValue = inlineScheme ? mapSchema : result.itemSchemaName;
                            schemas.Add(mapSchema);

                        }
                        else if (propertyType.IsGenericType)
                        {
                            if (propertyType.Name == "List`1" || propertyType.Name == "LinkedList`1" || propertyType.Name == "Queue`1" ||
                                propertyType.Name == "ConcurrentQueue`1" || propertyType.Name == "ConcurrentBag`1" || propertyType.Name == "Stack`1" ||
                                    propertyType.Name == "ConcurrentStack`1" ||  propertyType.Name == "HashSet`1" || propertyType.Name == "SortedSet`1" 
                                ) // register a map with key to be a string
                            {
                                // Single-argument collections are mapped through their element
                                // type, in the same way as arrays.
                                Type genType = propertyType.GetGenericArguments()[0];

                                MapSchema mapSchema = new MapSchema
                                {
                                    Id = result.itemSchemaName,
                                    MapKey = new MapKey(),
                                    MapValue = new MapValue { Name = propertyName + "Value", Schema = BuildTypeSchema(schemas, complexSchemaBaseName, string.Empty, genType, inlineScheme, version, ref iteration).cSchemaValue }
                                };

                                result.cSchema = Schema.Map;
                                result.cSchemaValue = inlineScheme ? mapSchema : result.itemSchemaName;
                                schemas.Add(mapSchema);
                            }
                            else if (propertyType.Name == "Dictionary`2" || propertyType.Name == "SortedDictionary`2" || propertyType.Name == "ConcurrentDictionary`2" ||
                                propertyType.Name == "SortedList`2")
                            {
                                // Dictionaries keep only the value type. The key type is not
                                // examined, and the map key stays at MapKey's defaults.
                                Type genType = propertyType.GetGenericArguments()[1];

                                MapSchema mapSchema = new MapSchema
                                {
                                    Id = result.itemSchemaName,
                                    MapKey = new MapKey(),
                                    MapValue = new MapValue { Name = propertyName + "Value", Schema = BuildTypeSchema(schemas, complexSchemaBaseName, string.Empty, genType, inlineScheme, version, ref iteration).cSchemaValue }
                                };

                                result.cSchema = Schema.Map;
                                result.cSchemaValue = inlineScheme ? mapSchema : result.itemSchemaName;
                                schemas.Add(mapSchema);
                            }
                            else
                            {
                                // Any other generic type aborts the whole run, and the caller
                                // reports it as -8.
                                throw new NotSupportedException("The type " + propertyType.Name + " as a property of real-time digital twin object is not yet supported. " +
                                    "Please contact AldaTor support (support@vendor.example) to add support for this type.");
                            }

                        }
                        else // complex type
                        {
                            // Any remaining type is treated as an object. Its public instance
                            // fields and non-indexed properties become fields, each typed by a
                            // recursive call that uses the member's own name.
                            ObjectSchema oSchema = new ObjectSchema
                            {
                                Id = result.itemSchemaName,
                                Fields = null
                            };
                            // In referenced mode this list becomes the component's schemas array.
                            schemas.Add(oSchema);

                            List<ObjectField> objectFields = new List<ObjectField>();

                            // FlattenHierarchy affects only static members, which this binding
                            // excludes; inherited public instance members are returned anyway.
                            // Methods, events, constructors and nested types are skipped below.
                            MemberInfo[] members = propertyType.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                            for (int i = 0; i < members.Length; i++)
                            {
                                var member = members[i];
                                Type memberType = null;


                                ObjectField oField;
                                if (member.MemberType == MemberTypes.Field)
                                {
                                    memberType = (member as FieldInfo).FieldType;
                                }
                                else if (member.MemberType == MemberTypes.Property)
                                {
                                    var propInfo = (member as PropertyInfo);
                                    // Microsoft discorages  sending model client indexed calls to Azure digital twins services, so we simply skip all indexed properties of the type:
                                    if (propInfo.GetIndexParameters().Length != 0) // skip indexed properties
                                        continue;

                                    memberType = propInfo.PropertyType;
                                }
                                else
                                {
                                    continue;
                                }

                                // Child schemas are added to the list during these recursive
                                // calls, so nested definitions end up after the object that uses
                                // them.
                                oField = new ObjectField
                                {
                                    Name = member.Name,
                                    Schema = BuildTypeSchema(schemas, complexSchemaBaseName, member.Name, memberType, inlineScheme, version, ref iteration).cSchemaValue
                                };
                                objectFields.Add(oField);
                            }

                            oSchema.Fields = objectFields;

                            result.cSchema = Schema.Object;
                            result.cSchemaValue = inlineScheme ? oSchema : result.itemSchemaName;
                        }
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Removes generated assembly and generated state object types that were generated on previous run - we regenrate these items every time between runs. 
        /// </summary>
        /// <param name="modelWorkingDirectory">Model working directory path.</param>
        public static void CleanModelWorkingDirectory(string modelWorkingDirectory)
        {
            // Creates the folder when it is missing. Otherwise it deletes every file in it and in
            // its subfolders, depth first, and leaves the subfolders in place. Any exception is
            // ignored, so an undeletable file stays behind, and if the package holds a file of the
            // same name, extraction then throws in the caller.
            try
            {

                if (!Directory.Exists(modelWorkingDirectory))
                {
                    Directory.CreateDirectory(modelWorkingDirectory);
                }
                else
                {
                    var directory = new DirectoryInfo(modelWorkingDirectory);

                    // Recurse into subdirectories
                    foreach (var subDir in directory.EnumerateDirectories())
                    {
                        CleanModelWorkingDirectory(subDir.FullName);
                    }

                    // Delete files in the current directory
                    foreach (var file in directory.EnumerateFiles())
                    {
                        file.Delete();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finds the first module in the root's modules array whose moduleName equals the given
        /// name, ignoring case, sets its azureDigitalTwinModelIdentifier to the model identifier,
        /// and reports whether such a module was found. Only that one module changes, even if
        /// others share the name. A root without modules throws, and a moduleName that is not a
        /// string makes GetValue throw.
        /// </summary>
        private static bool SetAzureDigitalTwinModelIdentifierProperty(System.Text.Json.Nodes.JsonObject root, string aldatorModuleName, string adtModelName)
        {

            // Note: 
            // It might also be possible that the aldator model-containing module name may not always found (may be empty)

            //   "modules": [
            //    {
            //     "azureDigitalTwinModelIdentifier": "None",  << this element here
            //     "dateCreated": "\/Date(1723488002228)\/",
            //     "modelType": "RTDT_RuleBasedModel,zp-snapshot-of-1723488002231661"
            //    }
            //   ]
            // }
            var targetModule = root["modules"]
                .AsArray()
                .OfType<System.Text.Json.Nodes.JsonObject>()
                .FirstOrDefault(m =>
                    string.Equals(m["moduleName"]?.GetValue<string>(), aldatorModuleName, StringComparison.OrdinalIgnoreCase));
      

            // Returning false makes the caller skip rewriting the config file.
            if (targetModule == null)
            {
                return false;
            }
            else
            {

                // Set the property
                targetModule["azureDigitalTwinModelIdentifier"] = adtModelName;
                return true;
            }
        }

    }
}
