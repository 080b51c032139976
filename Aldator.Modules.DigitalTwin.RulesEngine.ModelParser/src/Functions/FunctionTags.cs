namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    /// <summary>
    /// Values of the Tag attribute that the parser acts on.
    /// </summary>
    public static class FunctionTags
    {
        /// <summary>The function may only be called from simulation rules.</summary>
        public const string DisableOutsideOfSimulation = "DisableOutsideOfSimulation";
    }
}
