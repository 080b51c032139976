/*
 * Reports true if DOTNET_RUNNING_IN_CONTAINER equals exactly "true" (the check is case-sensitive),
 * or else if the /.dockerenv file exists.
 */
using Microsoft.Extensions.Hosting;
using System;
using System.IO;

namespace Aldator.Modules.WebService.Api
{
    public static class HostEnvironmentExtensions
    {
        public static bool IsDocker(this IHostEnvironment environment)
        {
            if (Environment.GetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER") == "true")
                return true;

            if (File.Exists("/.dockerenv"))
                return true;

            return false;
        }
    }
}
