/*
 * Static helpers for the web service: mapping EnumMember strings back to enum values, applying EF
 * Core migrations at startup, checking status strings, validating post-logout redirect URLs
 * against an allow-list, and listing the settings each connection type needs. The string overload
 * of GetConnectionParameters resolves a UI name to a ConnectionType and delegates to the typed
 * overload. If that fails, it falls back to persistence and alert provider definitions. The typed
 * overload builds a fixed list and filters it by Scope according to the digital-twin flag.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Aldator.Connectors.Common;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.Common.AlertProviderDefinitions;
using System.Text.Json;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Controllers;
using Aldator.Modules.WebService.DataLayer;

namespace Aldator.Modules.WebService.Api
{
	public static class Utilities
    {
        /// <summary>
        /// Finds the enum field whose EnumMember Value equals the input exactly and returns its
        /// constant. Unlike ParseEnumMember in ConnectionUploadRequest, a miss returns default,
        /// which for a non-nullable enum T is the zero value rather than null.
        /// </summary>
        public static T? GetEnumValueFromEnumMemberValue<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum)
            {
                throw new ArgumentException($"{type} is not an enum");
            }

            FieldInfo[] fields = type.GetFields();
            // GetFields with no flags returns public fields, including the enum's value__ instance
            // field, which has no EnumMember attribute and so drops out. SingleOrDefault throws if
            // two members share the same EnumMember Value.
            var field = fields
                .SelectMany(f => f.GetCustomAttributes(
                    typeof(EnumMemberAttribute), false), (
                        f, a) => new { Field = f, Att = a })
                .SingleOrDefault(a => ((EnumMemberAttribute)a.Att).Value == description);

            // GetRawConstantValue yields the boxed underlying number, which the cast unboxes into
            // T.
            return field == null ? default : (T)field.Field.GetRawConstantValue();
        }

        /// <summary>
        /// Ensures that the underlying database for a specific database context
        /// is initialized with Entity Framework migrations (in other words,
        /// creates and migrates the database to the latest model version).
        /// 
        /// The service provider will attempt to read/print to the default
        /// <see cref="ILogger"/> if it encounters an error.
        /// </summary>
        /// <typeparam name="T">The database context type.</typeparam>
        /// <param name="app">The host application.</param>
        public static void EnsureDatabaseMigration<T>(this IApplicationBuilder app) where T : DbContext
        {
            // Resolving inside a scope lets a scoped DbContext be created and then disposed
            // together with the scope.
            using (var scope = app.ApplicationServices.CreateScope())
            {
                try
                {
                    var context = scope.ServiceProvider.GetService<T>();
                    // Migrate creates the database if needed and applies pending migrations. If T
                    // is not registered, the null dereference throws and is logged the same way as
                    // any migration failure.
                    context!.Database.Migrate();
                }
                catch (Exception ex)
                {
                    // Failures are logged rather than rethrown, so startup continues even when
                    // migration fails.
                    var logger = scope.ServiceProvider.GetService<ILogger<Program>>();
                    logger!.LogError(ex, "Database Creation/Migrations failed.");
                }
            }
        }

        /// <summary>
        /// Uses an ordinal, case-sensitive match: only lowercase "enabled" or "disabled" pass,
        /// while "Enabled" or null return false.
        /// </summary>
        public static bool IsSupportedStatus(string status)
        {
            if (string.CompareOrdinal(status, "enabled") == 0 || string.CompareOrdinal(status, "disabled") == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Only the exact lowercase "disabled" counts; any other value, including unsupported ones,
        /// reads as not disabled.
        /// </summary>
        public static bool IsUserDisabled(string status)
        {
            if (string.CompareOrdinal(status, "disabled") == 0)
                return true;
            return false;
        }

        public static bool IsValidPostLogoutRedirect(IEnumerable<string> allowedUris, string incomingUrl)
        {
            if (!Uri.TryCreate(incomingUrl, UriKind.Absolute, out var incoming))
                return false;

            foreach (var allowed in allowedUris)
            {
                // Malformed allow-list entries are skipped instead of failing the whole check.
                if (!Uri.TryCreate(allowed, UriKind.Absolute, out var allowedUri))
                    continue;

                // Port compares effective ports, so an explicit default port such as :443 on https
                // matches one that is omitted.
                if (string.Equals(incoming.Scheme, allowedUri.Scheme, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(incoming.Host, allowedUri.Host, StringComparison.OrdinalIgnoreCase) &&
                    incoming.Port == allowedUri.Port &&
                    string.Equals(incoming.AbsolutePath.TrimEnd('/'), allowedUri.AbsolutePath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Dynamically generates a list of parameters required to connect to the connection type
        /// </summary>
        /// <param name="connectionType">The type of Data Connector that will be used to connect to a Data Source</param>
        public static IEnumerable<ConnectionParameterDetails> GetConnectionParameters(string connectionType, bool isDigitalTwin)
        {
            // The type starts as Undefined, so if FromUiFriendlyString throws or returns
            // Undefined, the name is tried against the provider lookups below.
            var type = ConnectionType.Undefined;
            try
            {
                type = type.FromUiFriendlyString(connectionType);
            }
            catch (Exception)
            {
            }
            if (type != ConnectionType.Undefined)
            {
                return GetConnectionParameters(type, isDigitalTwin);
            }
            // can we match this to a database?
            if (PersistenceProviderStatics.IsPersistenceProvider(connectionType))
            {
                // Provider definitions are copied field by field. Scope is not set, so every entry
                // keeps ACDT and no digital-twin filtering happens on this path.
                return PersistenceProviderStatics.GetProviderParameters(connectionType)
                    .Select(p => new ConnectionParameterDetails()
                    {
                        Description = p.Description, Name = p.Name, Required = p.Required, Type = p.Type
                    });
            }

            // This is checked only after the persistence lookup, so a name known to both sources
            // resolves as a persistence provider.
            if (AlertProviderStatics.IsAlertProvider(connectionType))
            {
                return AlertProviderStatics.GetProviderParameters(connectionType)
                    .Select(p => new ConnectionParameterDetails()
                    {
                        Description = p.Description, Name = p.Name, Required = p.Required, Type = p.Type
                    });
            }

            // Names that match none of the three sources reach the caller as an ArgumentException.
            throw new ArgumentException("Unsupported connection type.");

        }

        /// <summary>
        /// Returns a fixed parameter list for each supported type, filtered by Scope: a non-twin
        /// request drops DTOnly entries, a twin request drops ACOnly entries, and ACDT entries
        /// always remain. Example: KafkaOnPrem yields four entries for a twin, and three otherwise
        /// because DataSource Topics is dropped.
        /// </summary>
        public static IEnumerable<ConnectionParameterDetails> GetConnectionParameters(ConnectionType connectionType, bool isDigitalTwin)
        {
            IEnumerable<ConnectionParameterDetails> cpd;
            switch (connectionType)
            {
                case ConnectionType.EventHubs:
                    cpd = new List<ConnectionParameterDetails>
                    {
                        new ConnectionParameterDetails{ Name = "Event Hub Name", Type = "text", Required = true, Description = "The name of the Azure Event Hub"},
                        new ConnectionParameterDetails{ Name = "Event Hub Connection String", Type = "text", Required = true, Description = "Connection string for connecting to Azure Event Hub"},
                        new ConnectionParameterDetails{ Name = "Event Hub Events Endpoint", Type = "text", Required = true, Description = "Event Hub connection string in form of an Event Hub compatible endpoint"},
                        new ConnectionParameterDetails{ Name = "Storage Connection String", Type = "text", Required = true, Description = "Connection string for connecting to the Azure Storage account used by Azure IoT Hub for leasing and check-pointing"},
                        new ConnectionParameterDetails{ Name = "Consumer Group Name", Type = "text", Required = true, Description = "The name of the optional consumer group within Azure Event Hub to use for receiving events"},
                        new ConnectionParameterDetails{ Name = "Maximum Batch Size", Type = "text", Required = false, Description = "The maximum number of events (messages) that can be processed at once as one dataset"}
                    };
                    break;

                case ConnectionType.KafkaNativeAzure:
                    cpd = new List<ConnectionParameterDetails>
                    {
                        new ConnectionParameterDetails{ Name = "Azure Connection String", Type = "string", Required = true, Description = "The Azure connection string used to set the Kafka connector grids bootstrap.servers and security."},
                        new ConnectionParameterDetails{ Name = "Consume Topics", Type = "textarea", Required = true, Description = "Comma-separated list of MSG module or Digital Twin model names and consumer topics in the order: moduleName,topic. One module/model name and consumer topic pair per line."},
                        new ConnectionParameterDetails{ Name = "DataSource Topics", Type = "textarea", Required = true, Scope = ParameterScope.DTOnly, Description = "Comma-separated list of DigitalTwin model names and producer topics in the order: moduleName,topic. One module name and send-to-datasource topic pair per line."},
                        new ConnectionParameterDetails{ Name = "Kafka Message Filter", Type = "file", Required = false, Description = "This is a zip archive storing the JAR containing the ConsumerRecordFilter implementation (and any necessary dependencies) for filtering messages from a Kafka broker."
                        }
                    };
                    break;

                // On-premises Kafka differs from the Azure variant only in its first entry, which
                // is a properties file instead of a connection string.
                case ConnectionType.KafkaOnPrem:
                    cpd = new List<ConnectionParameterDetails>
                    {
                        new ConnectionParameterDetails{ Name = "On-premises Kafka connect properties", Type = "textarea", Required = true, Description = "The properties file required for a Kafka Consumer and Kafka producer to connect to an on-premises Kafka cluster. This file should include the 'bootstrap.servers' property. If this file contains key/value serializer/deserializers they will be internally overwritten to use ByteArraySerializer/ByteArrayDeserializer."},
                        new ConnectionParameterDetails{ Name = "Consume Topics", Type = "textarea", Required = true, Description = "Comma-separated list of MSG module or Digital Twin model names and consumer topics in the order: moduleName,topic. One module/model name and consumer topic pair per line."},
                        new ConnectionParameterDetails{ Name = "DataSource Topics", Type = "textarea", Required = true, Scope = ParameterScope.DTOnly, Description = "Comma-separated list of DigitalTwin model names and producer topics in the order: moduleName,topic. One module name and send-to-datasource topic pair per line."},
                        new ConnectionParameterDetails{ Name = "Kafka Message Filter", Type = "file", Required = false, Description = "This is a zip archive storing the JAR containing the ConsumerRecordFilter implementation (and any necessary dependencies) for filtering messages from a Kafka broker."
                        }
                    };
                    break;

                case ConnectionType.AmazonSimpleQueueService:
                    cpd = new List<ConnectionParameterDetails>
                    {
                        new ConnectionParameterDetails { Name = "AWS Access key", Type = "string", Required = true, Description = "The AWS access key with IAM credentials for programatic access to the Simple Queue Service Queue."},
                        new ConnectionParameterDetails { Name = "AWS Private Key", Type = "string", Required = true, Description = "The AWS private key for the access key that has IAM credentials for programatic access to the Simple Queue Service Queue."},
                        new ConnectionParameterDetails { Name = "AWS Queue Region", Type = "string", Required = true, Description = "The AWS region the Simple Queue Service Queue is running in."},
                        new ConnectionParameterDetails { Name = "AWS Queue URL", Type = "string", Required = true, Description = "The AWS Queue URL of the Simple Queue Service Queue."},
                    };
                    break;

                default:
                    // Undefined, and any type without a list here, throws rather than returning an
                    // empty list.
                    throw new ArgumentException("unrecognized connection type");
            }
            if (!isDigitalTwin)
            {
                // Where wraps the list lazily, so Scope is evaluated each time the result is
                // enumerated, and callers receive a deferred sequence rather than a List.
                cpd = cpd.Where(p => p.Scope != ParameterScope.DTOnly);
            }
            else
            {
                cpd = cpd.Where(p => p.Scope != ParameterScope.ACOnly);
            }

            return cpd;
        }
    }
}
