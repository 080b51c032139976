using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.Widget;

namespace Aldator.Modules.WebService.ServiceLayer.AiAssistant
{
    /// <summary>Whether the deployment's users agreed to and turned on the AI assistant, and how often it looks for anomalies.</summary>
    public class AiAssistantSettings
    {
        public bool ConsentGiven { get; set; }
        public bool AiEnabled { get; set; }
        public int DetectionRefreshInterval { get; set; }
        public int SaveAnomalyDataIntervalSec { get; set; }
    }

    /// <summary>An AI assistant notification; times in Unix seconds.</summary>
    public class AiMessageDetails
    {
        public AiMessageType Type { get; set; }
        public string? Message { get; set; }
        public string? ModuleName { get; set; }
        public string? QueryName { get; set; }
        public string? WidgetName { get; set; }
        public string? InstanceId { get; set; }
        public string? Property { get; set; }
        public string? GroupName { get; set; }
        public long? AnomalyStartTime { get; set; }
        public long? Timestamp { get; set; }
    }

    /// <summary>The names of the queries and charts whose anomalies the assistant looks for.</summary>
    public class DetectionEnabledQueries
    {
        public List<string> QueryNames { get; set; } = new();
        public List<string> WidgetNames { get; set; } = new();
    }

    /// <summary>One earlier turn of a conversation with the assistant.</summary>
    public class AiChatMessage
    {
        public string Role { get; set; } = "user";
        public string Content { get; set; } = string.Empty;
    }

    /// <summary>What the user asks, with the conversation so far.</summary>
    public class AiPrompt
    {
        public string Prompt { get; set; } = string.Empty;
        public List<AiChatMessage>? History { get; set; }
    }

    public class AiChatResponse
    {
        public string Response { get; set; } = string.Empty;
    }

    /// <summary>The query the assistant wrote, or its answer when it wrote none.</summary>
    public class AiQueryGenerationResponse
    {
        public QuerySpecDetails? Query { get; set; }
        public string? Explanation { get; set; }
    }

    /// <summary>The chart the assistant designed, or its answer when it designed none.</summary>
    public class AiChartGenerationResponse
    {
        public WidgetDetails? Chart { get; set; }
        public string? Explanation { get; set; }
    }

    public class AiQueryAnomalyResponse
    {
        public string QueryName { get; set; } = string.Empty;
        public List<AiMessageDetails> Anomalies { get; set; } = new();
        public string? Summary { get; set; }
    }

    public class AiWidgetAnomalyResponse
    {
        public string WidgetName { get; set; } = string.Empty;
        public List<AiMessageDetails> Anomalies { get; set; } = new();
        public string? Summary { get; set; }
    }

    public class AiIdeaGenerationResponse
    {
        public List<string> Ideas { get; set; } = new();
    }
}
