/*
 * Data shared across instances or models: Type picks model or global scope, Key names the entry,
 * and Properties holds the values.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum SharedDataType
    {
        Model,
        Global
    }

    public class SharedDataPayload
    {
        public SharedDataType Type { get; set; }
        public string Key { get; set; }
        public ModelPropertyCollection Properties { get; set; }
    }
}
