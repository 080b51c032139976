using System.IO;
using Aldator.Modules.Common;

namespace Aldator.Modules.Hosting;

/// <summary>
/// Builder class for ApiModuleOptions. This class is used to configure the options for an API module in the Aldator framework.
/// It allows you to set the deserializer and serializer for the API module, and whether it is a JSON serializer.
/// </summary>
/// <typeparam name="TSydavanObject">The type of the object being deserialized and serialized by the API module.</typeparam>
public class ApiModuleOptionsBuilder<TSydavanObject>
{
	private Func<Stream, TSydavanObject> Deserializer { get; set; } = DefaultModuleSerialization.Deserialize<TSydavanObject>;
	private Action<TSydavanObject, Stream> Serializer { get; set; } = DefaultModuleSerialization.Serialize<TSydavanObject>;
	private bool IsJsonSerializer { get; set; } = true;

    /// <summary>
    /// Sets the serialization methods for the API module.
    /// </summary>
    /// <param name="deserializer">Function to deserialize objects from a stream.</param>
    /// <param name="serializer">Action to serialize objects to a stream.</param>
    /// <param name="isJsonSerializer">Indicates whether the serializer is a JSON serializer.</param>
    /// <returns>The current instance of the ApiModuleOptionsBuilder for method chaining.</returns>
	public ApiModuleOptionsBuilder<TSydavanObject> SetSerialization(Func<Stream, TSydavanObject> deserializer, Action<TSydavanObject, Stream> serializer, bool isJsonSerializer)
	{
        Deserializer = deserializer ?? throw new ArgumentNullException(nameof(deserializer), "Deserializer cannot be null.");
        Serializer = serializer ?? throw new ArgumentNullException(nameof(serializer), "Serializer cannot be null.");
        IsJsonSerializer = isJsonSerializer;        
        return this;
	}

    /// <summary>
    /// Builds the ApiModuleOptions instance with the configured settings.
    /// </summary>
    /// <returns>An instance of ApiModuleOptions configured with the specified serialization methods.</returns>
	public ApiModuleOptions<TSydavanObject> Build()
	{
        return new ApiModuleOptions<TSydavanObject>(
            Deserializer,
            Serializer,
            IsJsonSerializer);
	}
}

/// <summary>
/// Configuration options for an API module. This class is used to configure the options for an API module in the Aldator framework.
/// It allows you to set the deserializer and serializer for the API module, and whether it is a JSON serializer.
/// </summary>
public class ApiModuleOptions<TSydavanObject>
{
	internal ApiModuleOptions(Func<Stream, TSydavanObject> deserializer, Action<TSydavanObject, Stream> serializer, bool isJsonSerializer)
	{
        Deserializer = deserializer ?? throw new ArgumentNullException(nameof(deserializer), "Deserializer cannot be null.");
        Serializer = serializer ?? throw new ArgumentNullException(nameof(serializer), "Serializer cannot be null.");
        IsJsonSerializer = isJsonSerializer;        
	}

    /// <summary>
    /// Deserializer for converting a stream to the deserialized TSydavanObject.
    /// </summary>
    public Func<Stream, TSydavanObject> Deserializer { get; private set; }

    /// <summary>
    /// Serializer for converting a TSydavanObject to a stream.
    /// </summary>
    public Action<TSydavanObject, Stream> Serializer { get; private set; }
    
    /// <summary>
    /// Indicates whether the serializer is a JSON serializer.
    /// </summary>
    public bool IsJsonSerializer { get; private set; }
}
