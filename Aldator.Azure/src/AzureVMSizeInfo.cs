/*
 * Describes a VM size and formats it for display.
 */
using System;

namespace Aldator.Azure;

public class AzureVMSizeInfo
{
    public string Name { get; set; }
    public int? Cores { get; set; }
    public double? MemoryGB { get; set; }
    public string Family { get; set; }

    public override string ToString()
    {
        string result = string.Empty;
        // Memory below 1 GB shows one decimal, so 0.5 GB with 2 cores gives "X (0.5 GB, 2 CPUs)".
        // A null MemoryGB fails this test and prints empty.
        if (MemoryGB < 1.0)
            result = String.Format("{0} ({1:N1} GB, {2} CPUs)", Name, MemoryGB, Cores);
        else
            result = String.Format("{0} ({1:N0} GB, {2} CPUs)", Name, MemoryGB, Cores);

        return result;
    }
}
