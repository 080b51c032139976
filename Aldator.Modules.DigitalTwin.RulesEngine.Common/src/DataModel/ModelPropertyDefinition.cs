/*
 * Declares one named, typed property of a model or message, with its starting value.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public class ModelPropertyDefinition
    {
        public string Name { get; set; }

        public ModelPropertyType Type { get; set; }

        public object InitialValue { get; set; }
    }
}
