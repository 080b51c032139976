/*
 * Model types for Azure state. AzureDirectory holds a WAN address and a server version, both
 * starting at fixed defaults. AzureVMInstance describes one VM and orders and equates instances
 * solely by UniqueInstanceID. It also derives a short id from that string and turns raw status
 * fields into a display state.
 */
using System;
using System.Net;

namespace Aldator.Azure;

public class AzureDirectory
{
    public IPAddress MyWanIp { get; set; }
    public Version VersionOnServer { get; set; }

    public AzureDirectory()
    {
        MyWanIp = IPAddress.None;
        VersionOnServer = new Version("0.0.0.0");
    }
}


public class AzureVMInstance : IComparable, IComparable<AzureVMInstance>, IEquatable<AzureVMInstance>
{
    #region Fields

    private string _strInstanceState = String.Empty;

    #endregion


    #region Methods

    public int CompareTo(object obj)
    {
        // Any argument that is not an AzureVMInstance becomes null through as, so this instance
        // sorts after it.
        return CompareTo(obj as AzureVMInstance);
    }


    public int CompareTo(AzureVMInstance otherObject)
    {
        if (otherObject == null) return 1;
        return UniqueInstanceID.CompareTo(otherObject.UniqueInstanceID);
    }


    public bool Equals(AzureVMInstance otherObject)
    {
        if (otherObject == null) return false;
        return UniqueInstanceID.Equals(otherObject.UniqueInstanceID);
    }

    #endregion


    #region Properties

    public string DeploymentName { get; set; }
    public string ResourceGroup { get; set; }
    public string ComputerName { get; set; }
    public string UniqueInstanceID { get; set; }

    /// <summary>
    /// Returns the text between the first and second underscore: "vm_3_a" gives "3". A null or
    /// empty id, or one with no underscore, gives an empty string.
    /// </summary>
    public static string UniqueInstanceIdToShortInstanceId(string uniqueInstanceId)
    {
        var shortInstanceId = string.Empty;
        if (!string.IsNullOrEmpty(uniqueInstanceId))
        {
            var idParts = uniqueInstanceId.Split('_');
            if (idParts.Length > 1)
            {
                shortInstanceId = idParts[1];
            }
        }
        return shortInstanceId;
    }

    public string Location { get; set; }
    public IPAddress PrivateIP { get; set; }
    public IPAddress PublicIP { get; set; }
    public string VMSize { get; set; }
    public string DNSName { get; set; }

    /// <summary>
    /// A non-empty InstanceStateDetails is returned verbatim. Otherwise Succeeded becomes Running;
    /// Deleting, Creating and Updating pass through; anything else, including null, becomes Unknown
    /// status. The field only keeps the last computed value.
    /// </summary>
    public string InstanceState
    {
        get
        {
            if (String.IsNullOrEmpty(InstanceStateDetails))
            {
                switch (InstanceStatus)
                {
                    case "Succeeded": _strInstanceState = "Running"; break;
                    case "Deleting": _strInstanceState = "Deleting"; break;
                    case "Creating": _strInstanceState = "Creating"; break;
                    case "Updating": _strInstanceState = "Updating"; break;
                    default: _strInstanceState = "Unknown status"; break;
                }
            }
            else
            {
                _strInstanceState = InstanceStateDetails;
            }
            return _strInstanceState;
        }
    }

    public string InstanceStatus { get; set; }
    public string InstanceStateDetails { get; set; }
    public string SYDAVANPorts { get; set; }
    public string SubnetName { get; set; }
    public string SecurityGroup { get; set; }

    #endregion
}
