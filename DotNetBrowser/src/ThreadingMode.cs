namespace DotNetBrowser
{
    /// <summary>Threading asked for on the command line (/MULTITHREADED, /SINGLETHREADED).</summary>
    internal enum ThreadingMode
    {
        Default,
        ForceMulti,
        ForceSingle
    }
}
