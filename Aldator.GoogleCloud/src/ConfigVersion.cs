/*
 * Version lookup data: a PastVersionMappings entry for the console version overrides
 * CurrentVersion.
 */
using System;
using System.Collections.Generic;

namespace Aldator.GoogleCloud
{
    [Serializable]
    public class ConfigVersion
    {
        public string CurrentVersion { get; set; }
        public Dictionary<string, string> PastVersionMappings { get; set; }
    }
}
