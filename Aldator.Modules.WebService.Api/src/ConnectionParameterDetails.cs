/*
 * Describes one connection setting that a client must supply. Scope defaults to ACDT, and the
 * parameter lists are filtered on that value.
 */
using System;

namespace Aldator.Modules.WebService.Api
{
    public class ConnectionParameterDetails
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public bool Required { get; set; }
        public string Description { get; set; }
        public ParameterScope Scope { get; set; } = ParameterScope.ACDT;
    }
}
