/*
 * Records where a model definition came from; Unspecified is zero, the default.
 */
namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
    public enum ModelDefinitionSource
    {
        Unspecified,
        ModelJson,
        ModelZip,
        CommandLineParameter
    }

    
}
