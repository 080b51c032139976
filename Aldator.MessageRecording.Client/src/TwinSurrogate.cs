/*
 * Digital-twin state for one recording partition, holding its recording id, partition number and
 * message file name. Init reads the base recording folder for the current operating system from
 * appsettings.json. IsSuccessfullyInitialized stays null until Init runs and then records the
 * outcome, so Init must run before PathToBaseRecordingFolder is read.
 */
using System;
using Microsoft.Extensions.Configuration;
using Aldator.Modules.DigitalTwin.Abstractions;
using System.Runtime.InteropServices;
namespace Aldator.MessageRecording.Client;

public class TwinSurrogate : DigitalTwinBase<TwinSurrogate>
{
    public string PathToBaseRecordingFolder { get; set; }
    public string RecordingId { get; set; }
    public int PartitionNumber { get; set; }
    public string MessageFileName { get; set; }
    public bool? IsSuccessfullyInitialized { get; set; }

    /// <summary>
    /// Reads the base recording folder for the current operating system from appsettings.json.
    /// </summary>
    /// <param name="id">Id of the twin.</param>
    /// <param name="model">Id of initial serialized model input-model for the twin.</param> 
    public override void Init(string id, string model)
    {
        // AddJsonFile without optional set to true throws if appsettings.json is missing, so Init
        // fails with an exception rather than setting the flag to false.
        var configuration = new ConfigurationBuilder()
            .AddJsonFile("appsettings.json")
            .Build();

        if (configuration != null)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                PathToBaseRecordingFolder = configuration.GetValue<string>("PathToBaseRecordingFolder");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                PathToBaseRecordingFolder = configuration.GetValue<string>("PathToBaseRecordingFolderLinux");
            }
            else
            {
                // Any other platform, such as macOS, throws here and leaves
                // IsSuccessfullyInitialized unchanged.
                throw new Exception("The detected OS is not currently supported by AldaTor Digital Twins(tm) runtime.");
            }

            IsSuccessfullyInitialized = true;
        }
        else
        {
            IsSuccessfullyInitialized = false;
        }
    }

    public bool HasCorrespondingMsgDataSource { get; set; } = true;
}
