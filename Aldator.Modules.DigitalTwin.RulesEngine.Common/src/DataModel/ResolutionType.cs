namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum ResolutionType
    {
        Boolean, // bool, unbox as const bool
        String, // string
        Number, // const number
        Property,  // message or model property
        Action,
        DateTimeString,
        Undefined
    }
}
