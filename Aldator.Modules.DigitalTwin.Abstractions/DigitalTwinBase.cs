namespace Aldator.Modules.DigitalTwin.Abstractions;

/// <summary>
/// State that every digital twin instance carries, whatever its model.
/// </summary>
public abstract class DigitalTwinBase
{
    public string Id { get; set; } = string.Empty;

    public string Model { get; set; } = string.Empty;

    /// <summary>The app id of the namespace whose messages created this instance.</summary>
    public uint SourceNamespaceAppId { get; set; }

    /// <summary>When the simulation next runs this instance; <see cref="ulong.MaxValue"/> for never.</summary>
    public ulong NextSimulationTimeUnixMsec { get; set; } = ulong.MaxValue;

    public virtual void Init(string id, string model)
    {
        Id = id;
        Model = model;
    }
}

/// <summary>
/// Base of a twin model's class. The host calls <see cref="InitInternalAsync"/> once when it creates an instance.
/// </summary>
public abstract class DigitalTwinBase<T> : DigitalTwinBase where T : DigitalTwinBase<T>, new()
{
    public Task InitInternalAsync(string id, string model, InitContext<T> initContext)
    {
        Init(id, model);
        return InitAsync(initContext);
    }

    /// <summary>Lets a model start timers and read shared data when an instance is created.</summary>
    protected virtual Task InitAsync(InitContext<T> initContext)
    {
        return Task.CompletedTask;
    }
}
