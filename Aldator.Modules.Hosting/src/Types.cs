namespace Aldator.Modules.Hosting;

public enum LockMode : int
{
    None = 0,
    Exclusive = 1
}

internal enum MessageType : short  // these external values must never change
{
    Unknown = 0,
    Message = 1
}
