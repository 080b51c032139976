using System;
using System.Runtime.InteropServices;

namespace PrivaVex
{
  [ComVisible(true)]
  [Guid("57AF54B5-55FA-4FAF-8D9E-D40C2AD8F4AC")]
  [ClassInterface(ClassInterfaceType.None)]
  public class VMEntry:IVMEntry
  {
    /// <summary>VM's Id</summary>
    public ulong Id { get; set; }

    /// <summary>Vm's name</summary>
    public string Name { get; set; }

    /// <summary>VM's state</summary>
    public string State { get; set; }

    /// <summary>VM's processor's platform</summary>
    public string CpuPlatform { get; set; }

    /// <summary>VM's instance type</summary>
    public string InstanceType { get; set; }

    /// <summary>VM's private IP address</summary>
    public string PrivateIp { get; set; }

    /// <summary>VM's public IP address</summary>
    public string PublicIp { get; set; }

    /// <summary>VM's attached logical drives</summary>
    public Array BlockDevices { get; set; }

    /// <summary>VM's zone</summary>
    public string Zone { get; set; }

    /// <summary>VM's CPU cores count</summary>
    public int CpuCount { get; set; }

    /// <summary>Is CPU shared among other VMs or not</summary>
    public bool IsCpuShared { get; set; }

    /// <summary>Amount of memory available to the VM (in MBytes)</summary>
    public int Memory { get; set; }
  }
}
