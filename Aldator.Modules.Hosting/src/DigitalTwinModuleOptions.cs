using Aldator.Modules.Abstractions;

namespace Aldator.Modules.Hosting;

/// <summary>
/// Builder class for DigitalTwinModuleOptions. This class is used to configure the options for a digital twin module in the Aldator framework.
/// It allows you to set the lock mode, timeout, and expiration type for the digital twin module
/// </summary>
internal class DigitalTwinModuleOptionsBuilder<TSydavanObject>
{
	private LockMode LockMode { get; set; }
	private TimeSpan Timeout { get; set; } = TimeSpan.Zero;
	private ExpirationType ExpirationType { get; set; } = ExpirationType.Sliding;

    /// <summary>
    /// Sets the lock mode for the digital twin module.
    /// </summary>
    /// <param name="lockMode">The lock mode to use for the digital twin module.</param>
    /// <returns>Digital twin module options builder.</returns>
	public DigitalTwinModuleOptionsBuilder<TSydavanObject> SetLockMode(LockMode lockMode)
	{
		this.LockMode = lockMode;
        return this;
	}

    /// <summary>
    /// Sets the timeout for the digital twin module.
    /// </summary>
    /// <param name="timeout">The timeout to use for the digital twin module.</param>
    /// <returns>Digital twin module options builder.</returns>
	public DigitalTwinModuleOptionsBuilder<TSydavanObject> SetTimeout(TimeSpan timeout)
	{
        Timeout = timeout;
        return this;
    }

    /// <summary>
    /// Sets the expiration type for the digital twin module.
    /// </summary>
    /// <param name="expirationType">The expiration type to use for the digital twin module.</param>
    /// <returns>Digital twin module options builder.</returns>
    public DigitalTwinModuleOptionsBuilder<TSydavanObject> SetExpirationType(ExpirationType expirationType)
    {
        ExpirationType = expirationType;
        return this;
    }

    /// <summary>
    /// Builds the DigitalTwinModuleOptions instance with the configured settings.
    /// </summary>
	public DigitalTwinModuleOptions<TSydavanObject> Build()
	{
        return new DigitalTwinModuleOptions<TSydavanObject>(
            LockMode,
            Timeout,
            ExpirationType);
	}
}

/// <summary>
/// Configuration options for a digital twin module. This class is used to configure the options for a digital twin module in the Aldator framework.
/// It allows you to set the lock mode, timeout, and expiration type for the digital twin module.
/// </summary>
/// <typeparam name="TSydavanObject">The type of object the digital twin model is managing.</typeparam>
public class DigitalTwinModuleOptions<TSydavanObject>
{
	internal DigitalTwinModuleOptions(LockMode lockMode, TimeSpan timeout, ExpirationType expirationType)
	{
        LockMode = lockMode;
        Timeout = timeout;
        ExpirationType = expirationType;
	}

    /// <summary>
    /// The lock mode to use for the digital twin module.
    /// </summary>
    public LockMode LockMode { get; private set; }

    /// <summary>
    /// The timeout for the digital twin module. This is the maximum time the digital twin module will wait for a lock to be acquired.
    /// </summary>
    public TimeSpan Timeout { get; private set; }

    /// <summary>
    /// Expiration type for the digital twin module.
    /// </summary>
	public ExpirationType ExpirationType { get; private set; }
}
