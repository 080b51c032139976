/*
 * Name-keyed property values carried by SharedDataPayload; the dictionary starts empty.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System.Collections.Generic;

    public class ModelPropertyCollection
    {
        public Dictionary<string, ModelPropertyObject> Properties { get; set; } = new Dictionary<string, ModelPropertyObject>();
    }
}
