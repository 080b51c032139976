namespace Aldator.Modules.WebService.DataLayer.GridModels
{
    /// <summary>One entry of a deployment's log as the grid keeps it: the service's own notes and the modules' alerts.</summary>
    public class AlertMessageDetails
    {
        /// <summary>Error, Warning, Info or Debug.</summary>
        public string Severity { get; set; } = "Info";
        public string Message { get; set; } = string.Empty;
        /// <summary>The module or twin model the entry is about; empty for the deployment's own log.</summary>
        public string? Category { get; set; }
        /// <summary>Unix time in milliseconds.</summary>
        public long Timestamp { get; set; }
    }

    /// <summary>One object (instance) of a module or twin model, read from the module's namespace in the grid.</summary>
    public class ModuleInstance
    {
        public string Id { get; set; } = string.Empty;
        public string ModuleName { get; set; } = string.Empty;
        /// <summary>The object as the module stores it (JSON).</summary>
        public object? Module { get; set; }
    }
}
