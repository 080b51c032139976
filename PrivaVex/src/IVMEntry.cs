/*
 * Read-only COM dual interface describing one virtual machine: location, identity, state, network
 * addresses, attached disks and CPU and memory sizing.
 */
using System;
using System.Runtime.InteropServices;

namespace PrivaVex
{
    [ComVisible(true)]
    [Guid("9F3E528E-8ACD-4BBB-8C06-3EE4024189BB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IVMEntry
    {
        string Zone { get; }
        
        ulong Id { get; }
        
        string Name { get; }
        
        string State { get; }
        
        string CpuPlatform { get; }
        
        string InstanceType { get; }
        
        string PrivateIp { get; }
        
        string PublicIp { get; }
        
        /// <summary>
        /// Marshalled as a SafeArray of IDispatch, so each element reaches COM clients as an
        /// automation object.
        /// </summary>
        Array BlockDevices { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)] get; }
        
        int CpuCount { get; }
        
        bool IsCpuShared { get; }
        
        int Memory { get; }
    }
}
