using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace Aldator.Modules.Common;

/// <summary>Small helpers shared by the modules and connectors.</summary>
public static class Toolbox
{
    /// <summary>The first IPv4 address of this host.</summary>
    public static string GetLocalIPAddress()
    {
        var host = Dns.GetHostEntry(Dns.GetHostName());
        foreach (var ip in host.AddressList)
        {
            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                return ip.ToString();
            }
        }
        throw new Exception("No network adapters with an IPv4 address was detected.");
    }

    /// <summary>The Name of the member's [Display] attribute, else the member's name.</summary>
    public static string GetDisplayName(this Enum value)
    {
        var member = value.GetType().GetMember(value.ToString()).FirstOrDefault();
        return member?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();
    }

    /// <summary>
    /// Delays for retries: 1, 2, 4, ... milliseconds, doubling up to <c>maxDelayMilliseconds</c>,
    /// which is then repeated. Callers stop once the maximum is reached.
    /// </summary>
    public static class ExponentialBackoffSequence
    {
        public static IEnumerator<int> Create(int maxDelayMilliseconds)
        {
            long delay = 1;
            while (true)
            {
                yield return (int)Math.Min(delay, maxDelayMilliseconds);
                if (delay < maxDelayMilliseconds)
                {
                    delay *= 2;
                }
            }
        }
    }
}
