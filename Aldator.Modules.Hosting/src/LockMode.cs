namespace Aldator.Modules.Hosting
{
    /// <summary>
    /// Enum describing option for locking an instance.
    /// </summary>
    public enum LockMode
    {
        /// <summary>
        /// No lock.
        /// </summary>
        None,

        /// <summary>
        /// Exclusive.
        /// </summary>
        Exclusive
    }
}
