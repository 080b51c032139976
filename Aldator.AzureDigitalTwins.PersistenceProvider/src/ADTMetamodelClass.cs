/*
 * Lists the kinds of element a twin model can declare: the interface itself and its telemetry,
 * properties, commands, relationships and components.
 */
namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
    /// <summary>
    /// DTDL Metamodel classes defined with the DTDL version 2.x (https://github.com/Azure/opendigitaltwins-dtdl/blob/master/DTDL/v2/Readme.md#metamodel)
    /// </summary>
    public enum ADTMetamodelClass
    {
        Interface,
        Telemetry,
        Property,
        Command,
        Relationship,
        Component
    }
}
