using Microsoft.Extensions.Configuration;

namespace Aldator.Modules.WebService.ServiceLayer.AiAssistant
{
    /// <summary>
    /// The assistant's instructions to the language model, one text file per task, read once from
    /// the folder AiAssistant:PromptsPath (by default the Prompts folder beside the program).
    /// </summary>
    public class AiPromptCache
    {
        private readonly Dictionary<string, string> _prompts = new(StringComparer.OrdinalIgnoreCase);

        public AiPromptCache(IConfiguration configuration)
        {
            string folder = configuration["AiAssistant:PromptsPath"] ?? Path.Combine(AppContext.BaseDirectory, "Prompts");
            foreach (string file in Directory.EnumerateFiles(folder, "*.txt"))
            {
                _prompts[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
            }
        }

        /// <summary>The prompt of a task with its {placeholders} filled.</summary>
        public string Get(string name, IDictionary<string, string> values)
        {
            if (!_prompts.TryGetValue(name, out string? text)) throw new KeyNotFoundException($"No AI prompt named {name} was loaded.");
            foreach (var value in values) text = text.Replace("{" + value.Key + "}", value.Value);
            return text;
        }
    }
}
