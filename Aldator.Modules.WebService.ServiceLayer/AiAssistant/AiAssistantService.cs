/*
 * Keeps one AI assistant record per deployment, holding its settings and a log of notifications in
 * the database, and runs language-model tasks against a chat-completions endpoint: chat, query and
 * chart generation, anomaly detection and idea generation. Every task goes through Complete, which
 * looks up the organization and its OpenAI key, builds a system, history and user message list,
 * and posts it. The system text comes from AiPromptCache, filled either with module metadata by
 * ModulePrompt or with values specific to the task. Answers that should be JSON pass through
 * TryParse, and a reply that does not parse goes back as plain text. Anomaly detection writes each
 * anomaly it gets back into the notification log through LogAsync.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Aldator.Modules.WebService.ServiceLayer.Grid;
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.QueryHistoricalData;
using Aldator.Modules.WebService.ServiceLayer.Widget;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using AiAssistantEntity = Aldator.Modules.WebService.DataLayer.EfClasses.AiAssistant;

namespace Aldator.Modules.WebService.ServiceLayer.AiAssistant
{
    using WidgetHistoricalData = Aldator.Modules.WebService.DataLayer.GridModels.WidgetHistoricalData;

    public interface IAiAssistantService
    {
        void AddOrUpdateSettings(string userId, ExternalDeploymentKey deploymentKey, AiAssistantSettings settings);
        AiAssistantSettings GetSettings(string userId, ExternalDeploymentKey deploymentKey);
        IEnumerable<AiMessageDetails> GetAiMessageHistory(string userId, ExternalDeploymentKey deploymentKey, long? since, string? moduleName);
        IEnumerable<AiMessageDetails> QueryAiMessageHistory(string userId, ExternalDeploymentKey deploymentKey, string? modelName, string? queryName,
            string? widgetName, string? instanceId, string? property, string? groupName, long? anomalyStartTime, AiMessageType? messageType);
        Task LogAsync(string userId, ExternalDeploymentKey deploymentKey, AiMessageDetails message);
        Task ClearAiMessageHistoryAsync(string userId, ExternalDeploymentKey deploymentKey, string? moduleName);
        DetectionEnabledQueries GetDetectionEnabledQueries(string userId, ExternalDeploymentKey deploymentKey);
        AiChatResponse GenerateAiChatResponse(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, string moduleName, AiPrompt prompt);
        AiQueryGenerationResponse GenerateQuery(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, string moduleName, AiPrompt prompt);
        AiChartGenerationResponse GenerateChart(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, string moduleName, AiPrompt prompt);
        AiQueryAnomalyResponse DetectQueryAnomalies(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, QueryHistoricalDataResult historicalData);
        AiWidgetAnomalyResponse DetectWidgetAnomalies(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, WidgetHistoricalData historicalData);
        AiIdeaGenerationResponse GenerateIdeas(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, string modelName,
            string ideaType, IDictionary<string, string> properties, List<JObject> sampleInstances);
    }

    /// <summary>
    /// The AI assistant: its settings and notification log in the database, and its language-model
    /// tasks, sent with the organization's OpenAI key to the chat-completions service that
    /// AiAssistant:ChatCompletionsUrl names.
    /// </summary>
    public class AiAssistantService : IAiAssistantService
    {
        /// <summary>
        /// Used when the configuration has no AiAssistant:ChatCompletionsUrl.
        /// </summary>
        internal const string DefaultChatCompletionsUrl = "https://api.openai.com/v1/chat/completions";
        /// <summary>
        /// One static client serves every instance and request, so connections are reused rather
        /// than opened per call.
        /// </summary>
        private static readonly HttpClient _http = new();
        /// <summary>
        /// Web defaults give camelCase names and case-insensitive reading. The enum converter
        /// writes and reads enums such as AiMessageType by name rather than by number, both in data
        /// sent to the model and in answers parsed from it.
        /// </summary>
        private static readonly JsonSerializerOptions _json = new(JsonSerializerDefaults.Web)
        {
            Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
        };

        private readonly DataContext _context;
        private readonly AiPromptCache _prompts;
        private readonly IConfiguration _configuration;
        private readonly ILogger _logger;

        public AiAssistantService(DataContext context, AiPromptCache prompts, IConfiguration configuration, ILogger<AiAssistantService> logger)
        {
            _context = context;
            _prompts = prompts;
            _configuration = configuration;
            _logger = logger;
        }

        public void AddOrUpdateSettings(string userId, ExternalDeploymentKey deploymentKey, AiAssistantSettings settings)
        {
            // Creates the assistant row when the deployment has none yet, so the first save of
            // settings both inserts the row and fills it.
            var assistant = AssistantOf(userId, deploymentKey);
            assistant.ConsentGiven = settings.ConsentGiven;
            assistant.AiEnabled = settings.AiEnabled;
            assistant.DetectionRefreshInterval = settings.DetectionRefreshInterval;
            assistant.SaveAnomalyDataIntervalSec = settings.SaveAnomalyDataIntervalSec;
            _context.SaveChanges();
        }

        public AiAssistantSettings GetSettings(string userId, ExternalDeploymentKey deploymentKey)
        {
            // Reads without creating anything: a deployment with no assistant row gets a default
            // settings object and nothing is written.
            int deploymentId = _context.GetDeployment(userId, deploymentKey).DeploymentId;
            var assistant = _context.AiAssistants.SingleOrDefault(a => a.DeploymentId == deploymentId);
            return assistant == null ? new AiAssistantSettings() : new AiAssistantSettings
            {
                ConsentGiven = assistant.ConsentGiven,
                AiEnabled = assistant.AiEnabled,
                DetectionRefreshInterval = assistant.DetectionRefreshInterval,
                SaveAnomalyDataIntervalSec = assistant.SaveAnomalyDataIntervalSec
            };
        }

        public IEnumerable<AiMessageDetails> GetAiMessageHistory(string userId, ExternalDeploymentKey deploymentKey, long? since, string? moduleName)
        {
            var notifications = NotificationsOf(userId, deploymentKey);
            // Compared with the stored Timestamp, which LogAsync fills with Unix seconds when the
            // message has none; a notification at exactly that time is included.
            if (since != null) notifications = notifications.Where(n => n.Timestamp >= since);
            if (moduleName != null) notifications = notifications.Where(n => n.ModuleName == moduleName);
            return ToDetails(notifications);
        }

        public IEnumerable<AiMessageDetails> QueryAiMessageHistory(string userId, ExternalDeploymentKey deploymentKey, string? modelName, string? queryName,
            string? widgetName, string? instanceId, string? property, string? groupName, long? anomalyStartTime, AiMessageType? messageType)
        {
            // Each non-null argument narrows the query with one more equality test and null ones
            // are ignored, so all nulls return the whole history of the deployment. modelName is
            // compared with the stored ModuleName.
            var n = NotificationsOf(userId, deploymentKey);
            if (modelName != null) n = n.Where(x => x.ModuleName == modelName);
            if (queryName != null) n = n.Where(x => x.QueryName == queryName);
            if (widgetName != null) n = n.Where(x => x.WidgetName == widgetName);
            if (instanceId != null) n = n.Where(x => x.InstanceId == instanceId);
            if (property != null) n = n.Where(x => x.Property == property);
            if (groupName != null) n = n.Where(x => x.GroupName == groupName);
            if (anomalyStartTime != null) n = n.Where(x => x.AnomalyStartTime == anomalyStartTime);
            // The type is stored as the enum's integer value, so the filter compares against the
            // cast.
            if (messageType != null) n = n.Where(x => x.Type == (int)messageType.Value);
            return ToDetails(n);
        }

        public async Task LogAsync(string userId, ExternalDeploymentKey deploymentKey, AiMessageDetails message)
        {
            // AssistantOf loads the existing notifications and creates the assistant if needed, so
            // the first log entry of a deployment inserts both rows in one save. A message without
            // a Timestamp gets the current Unix time in seconds.
            var assistant = AssistantOf(userId, deploymentKey);
            assistant.AiNotifications.Add(new AiNotification
            {
                Type = (int)message.Type,
                Message = message.Message,
                ModuleName = message.ModuleName,
                QueryName = message.QueryName,
                WidgetName = message.WidgetName,
                InstanceId = message.InstanceId,
                Property = message.Property,
                GroupName = message.GroupName,
                AnomalyStartTime = message.AnomalyStartTime,
                Timestamp = message.Timestamp ?? DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            });
            await _context.SaveChangesAsync();
        }

        public async Task ClearAiMessageHistoryAsync(string userId, ExternalDeploymentKey deploymentKey, string? moduleName)
        {
            var notifications = NotificationsOf(userId, deploymentKey);
            if (moduleName != null) notifications = notifications.Where(n => n.ModuleName == moduleName);
            // The filtered query is loaded with ToList so that tracked entities can be passed to
            // RemoveRange; nothing is deleted until the save below. A null moduleName clears the
            // whole history of the deployment.
            _context.AiNotifications.RemoveRange(notifications.ToList());
            await _context.SaveChangesAsync();
        }

        public DetectionEnabledQueries GetDetectionEnabledQueries(string userId, ExternalDeploymentKey deploymentKey)
        {
            // Only queries and widgets of this deployment with anomaly detection switched on are
            // listed, each list sorted by name.
            int deploymentId = _context.GetDeployment(userId, deploymentKey).DeploymentId;
            return new DetectionEnabledQueries
            {
                QueryNames = _context.Queries.Where(q => q.DeploymentId == deploymentId && q.AnomalyDetectionEnabled).OrderBy(q => q.QueryName).Select(q => q.QueryName).ToList(),
                WidgetNames = _context.Widgets.Where(w => w.DeploymentId == deploymentId && w.AnomalyDetectionEnabled).OrderBy(w => w.WidgetName).Select(w => w.WidgetName).ToList()
            };
        }

        /// <summary>
        /// The module's chat prompt is the system text, followed by the history and the user's
        /// prompt; the model's answer is returned unchanged.
        /// </summary>
        public AiChatResponse GenerateAiChatResponse(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, string moduleName, AiPrompt prompt) =>
            new() { Response = Complete(userId, deploymentKey, orgKey, ModulePrompt(userId, deploymentKey, "chat", moduleName), prompt) };

        public AiQueryGenerationResponse GenerateQuery(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, string moduleName, AiPrompt prompt)
        {
            // The reply is expected to be a query spec in JSON, possibly wrapped in a fenced code
            // block.
            string answer = Complete(userId, deploymentKey, orgKey, ModulePrompt(userId, deploymentKey, "generateQuery", moduleName), prompt);
            var query = TryParse<QuerySpecDetails>(answer);
            // If the reply does not parse, all of it goes back as Explanation and Query stays
            // unset, so callers tell the two cases apart by which one is filled.
            if (query == null) return new AiQueryGenerationResponse { Explanation = answer };
            // The module name and the AI flag are set here, overriding whatever the model put in
            // them.
            query.ModelName = moduleName;
            query.AIGenerated = true;
            return new AiQueryGenerationResponse { Query = query };
        }

        public AiChartGenerationResponse GenerateChart(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, string moduleName, AiPrompt prompt)
        {
            // Same flow as GenerateQuery, but the reply is read as widget details.
            string answer = Complete(userId, deploymentKey, orgKey, ModulePrompt(userId, deploymentKey, "generateChart", moduleName), prompt);
            var chart = TryParse<WidgetDetails>(answer);
            if (chart == null) return new AiChartGenerationResponse { Explanation = answer };
            chart.ModelName = moduleName;
            chart.AIGenerated = true;
            return new AiChartGenerationResponse { Chart = chart };
        }

        public AiQueryAnomalyResponse DetectQueryAnomalies(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, QueryHistoricalDataResult historicalData)
        {
            // An empty result set fails before any call to the model is made.
            if (historicalData.Results.Count == 0) throw new Exception("No data to analyze");
            // The query's own AnomalyPrompt, if the deployment has a query of that name, is added
            // to the detection instructions; without one, that placeholder is filled with an empty
            // string.
            var spec = _context.Queries.SingleOrDefault(q => q.DeploymentId == _context.GetDeployment(userId, deploymentKey).DeploymentId && q.QueryName == historicalData.QueryName);
            // The rows are serialized with the shared options and sent as the user message. The
            // callback stamps each anomaly with the query name.
            var (anomalies, summary) = DetectAnomalies(userId, deploymentKey, orgKey, $"the query {historicalData.QueryName}", spec?.AnomalyPrompt,
                JsonSerializer.Serialize(historicalData.Results, _json), historicalData.ModelName, a => a.QueryName = historicalData.QueryName);
            return new AiQueryAnomalyResponse { QueryName = historicalData.QueryName, Anomalies = anomalies, Summary = summary };
        }

        public AiWidgetAnomalyResponse DetectWidgetAnomalies(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, WidgetHistoricalData historicalData)
        {
            // Mirrors DetectQueryAnomalies for a chart: the data points become the user message,
            // the widget's AnomalyPrompt extends the instructions, and each anomaly is stamped
            // with the widget name.
            if (historicalData.Data.Count == 0) throw new Exception("No data to analyze");
            var widget = _context.Widgets.SingleOrDefault(w => w.DeploymentId == _context.GetDeployment(userId, deploymentKey).DeploymentId && w.WidgetName == historicalData.Name);
            var (anomalies, summary) = DetectAnomalies(userId, deploymentKey, orgKey, $"the chart {historicalData.Name}", widget?.AnomalyPrompt,
                JsonSerializer.Serialize(historicalData.Data, _json), historicalData.ModelName, a => a.WidgetName = historicalData.Name);
            return new AiWidgetAnomalyResponse { WidgetName = historicalData.Name, Anomalies = anomalies, Summary = summary };
        }

        public AiIdeaGenerationResponse GenerateIdeas(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, string modelName,
            string ideaType, IDictionary<string, string> properties, List<JObject> sampleInstances)
        {
            // The idea type, the model name and the property map as JSON fill the generateIdeas
            // prompt.
            string system = _prompts.Get("generateIdeas", new Dictionary<string, string>
            {
                ["ideaType"] = ideaType, ["model"] = modelName, ["properties"] = JsonSerializer.Serialize(properties)
            });
            // The sample instances go as one compact JSON array, written with Newtonsoft because
            // they are JObject values.
            string answer = Complete(userId, deploymentKey, orgKey, system,
                new AiPrompt { Prompt = new Newtonsoft.Json.Linq.JArray(sampleInstances).ToString(Newtonsoft.Json.Formatting.None) });
            // A JSON array of strings is taken as it is. Any other reply is split into trimmed
            // lines with empty ones dropped, so "a\n\n b \n" gives ["a", "b"].
            var ideas = TryParse<List<string>>(answer)
                ?? answer.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            return new AiIdeaGenerationResponse { Ideas = ideas };
        }

        /// <summary>Asks the model for the anomalies in the data and logs each one it names as an Anomaly notification.</summary>
        private (List<AiMessageDetails>, string?) DetectAnomalies(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey,
            string name, string? anomalyPrompt, string data, string modelName, Action<AiMessageDetails> nameIt)
        {
            // name is a phrase such as "the query Sales" that fills the detectAnomalies template,
            // alongside the optional extra prompt.
            string system = _prompts.Get("detectAnomalies", new Dictionary<string, string> { ["name"] = name, ["prompt"] = anomalyPrompt ?? string.Empty });
            string answer = Complete(userId, deploymentKey, orgKey, system, new AiPrompt { Prompt = data });
            // The reply should be a JSON array of messages; entries without text are dropped.
            var anomalies = TryParse<List<AiMessageDetails>>(answer)?.Where(a => !string.IsNullOrEmpty(a.Message)).ToList();
            // When the reply is not such an array, nothing is logged and the raw reply is returned
            // as the summary; on success the summary is null.
            if (anomalies == null) return (new List<AiMessageDetails>(), answer);
            foreach (var anomaly in anomalies)
            {
                // Type and module name are set by the service, whatever the model returned in
                // them.
                anomaly.Type = AiMessageType.Anomaly;
                anomaly.ModuleName = modelName;
                nameIt(anomaly);
                // Each anomaly is stored by blocking on LogAsync, one save per anomaly. A failure
                // stops the loop, with the earlier anomalies already stored.
                LogAsync(userId, deploymentKey, anomaly).GetAwaiter().GetResult();
            }
            return (anomalies, null);
        }

        /// <summary>The task's instructions, with the module's description and properties from the grid.</summary>
        private string ModulePrompt(string userId, ExternalDeploymentKey deploymentKey, string task, string moduleName)
        {
            // task is a prompt file name without .txt, such as chat, generateQuery or
            // generateChart.
            var conn = DeploymentGrid.Connect(_context, userId, deploymentKey);
            var described = ModuleAiMetadataStatics.GetCache(conn).Read(moduleName);
            // The module's cached AI metadata is used when the cache returns it. Otherwise the
            // module's plain properties from the grid are used, or an empty map, which serializes
            // as "{}".
            string metadata = described.Result == ServerResult.Retrieved
                ? JsonSerializer.Serialize(described.Value, _json)
                : JsonSerializer.Serialize(DeploymentGrid.GetModuleProperties(conn, moduleName) ?? new Dictionary<string, string>());
            return _prompts.Get(task, new Dictionary<string, string> { ["model"] = moduleName, ["metadata"] = metadata });
        }

        /// <summary>Sends the instructions, the conversation and the user's prompt to the chat-completions service and returns its answer.</summary>
        private string Complete(string userId, ExternalDeploymentKey deploymentKey, ExternalOrganizationKey orgKey, string system, AiPrompt prompt)
        {
            // The organization must match the key and own the deployment; the user id only appears
            // in the error message.
            var organization = _context.Organizations.SingleOrDefault(o => o.ExternalId == orgKey.ExtOrgId && o.Deployments.Any(d => d.ExternalId == deploymentKey.ExtDeploymentId))
                ?? throw new InvalidOperationException($"Organization {orgKey} is not available to user {userId}.");
            // The result is not used; the call resolves the deployment for this user, so a user
            // who cannot reach it fails here before the key is used.
            _context.GetDeployment(userId, deploymentKey);
            if (string.IsNullOrEmpty(organization.OpenAIKey))
            {
                throw new ApplicationException("The organization has no OpenAI API key; set one among its external API keys.");
            }

            // The message order is fixed: the system instructions first, then earlier turns in
            // their given order, then the new user prompt last. A null history counts as empty.
            var messages = new JsonArray(new JsonObject { ["role"] = "system", ["content"] = system });
            foreach (var turn in prompt.History ?? new List<AiChatMessage>())
            {
                messages.Add(new JsonObject { ["role"] = turn.Role, ["content"] = turn.Content });
            }
            messages.Add(new JsonObject { ["role"] = "user", ["content"] = prompt.Prompt });
            // AiAssistant:Model picks the model, defaulting to gpt-4o.
            var body = new JsonObject { ["model"] = _configuration["AiAssistant:Model"] ?? "gpt-4o", ["messages"] = messages };

            using var request = new HttpRequestMessage(HttpMethod.Post, _configuration["AiAssistant:ChatCompletionsUrl"] ?? DefaultChatCompletionsUrl)
            {
                Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")
            };
            // Each request is authorized with the organization's own key.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", organization.OpenAIKey);
            // Sending and reading are synchronous, so the calling thread blocks until the whole
            // reply is in.
            using var response = _http.Send(request);
            string text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
            // On failure the full body is logged along with the status, while the thrown exception
            // carries only the numeric code.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("The language model answered {Status}: {Text}", response.StatusCode, text);
                throw new ApplicationException($"The language model service answered {(int)response.StatusCode}.");
            }
            // Takes the content of the first choice's message; a reply without that path yields an
            // empty string rather than an error.
            return JsonNode.Parse(text)?["choices"]?[0]?["message"]?["content"]?.GetValue<string>() ?? string.Empty;
        }

        private static T? TryParse<T>(string text) where T : class
        {
            string trimmed = text.Trim();
            // A fenced reply such as "```json\n[...]\n```" loses the backticks at both ends and
            // the first line with the language tag, leaving "[...]\n". Without a newline, IndexOf
            // gives -1, so the substring starts at 0 and everything is kept.
            if (trimmed.StartsWith("```")) trimmed = trimmed.Trim('`').Substring(trimmed.Trim('`').IndexOf('\n') + 1);
            // Only JSON errors become null; a reply that is the literal null also yields null.
            try { return JsonSerializer.Deserialize<T>(trimmed, _json); }
            catch (JsonException) { return null; }
        }

        private AiAssistantEntity AssistantOf(string userId, ExternalDeploymentKey deploymentKey)
        {
            int deploymentId = _context.GetDeployment(userId, deploymentKey).DeploymentId;
            // Notifications are included so that LogAsync can add to the collection of a loaded
            // entity.
            var assistant = _context.AiAssistants.Include(a => a.AiNotifications).SingleOrDefault(a => a.DeploymentId == deploymentId);
            if (assistant == null)
            {
                // The new entity is only added to the context; it is stored by the caller's next
                // save.
                assistant = new AiAssistantEntity { DeploymentId = deploymentId };
                _context.AiAssistants.Add(assistant);
            }
            return assistant;
        }

        private IQueryable<AiNotification> NotificationsOf(string userId, ExternalDeploymentKey deploymentKey)
        {
            int deploymentId = _context.GetDeployment(userId, deploymentKey).DeploymentId;
            // Notifications are matched to the deployment through their assistant within the same
            // query, so nothing is loaded until the result is enumerated.
            return _context.AiNotifications.Where(n => _context.AiAssistants.Any(a => a.AiAssistantId == n.AiAssistantId && a.DeploymentId == deploymentId));
        }

        private static IEnumerable<AiMessageDetails> ToDetails(IQueryable<AiNotification> notifications) =>
            notifications.OrderBy(n => n.Timestamp).ThenBy(n => n.AiNotificationId).AsEnumerable().Select(n => new AiMessageDetails
            {
                Type = (AiMessageType)n.Type,
                Message = n.Message,
                ModuleName = n.ModuleName,
                QueryName = n.QueryName,
                WidgetName = n.WidgetName,
                InstanceId = n.InstanceId,
                Property = n.Property,
                GroupName = n.GroupName,
                AnomalyStartTime = n.AnomalyStartTime,
                Timestamp = n.Timestamp
            }).ToList();
    }
}
