/*
 * Describes one declared parameter; RulesEngineFunction.ValidateParameters checks each argument
 * against its Type.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public class FunctionParameter
    {
        public string Name { get; set; }

        public ResolutionType Type { get; set; }

        public string Description { get; set; }
    }
}
