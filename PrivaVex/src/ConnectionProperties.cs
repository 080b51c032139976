/*
 * Holds one cloud project connection's settings, which a COM host fills in and hands to AddHost;
 * instances count as equal when name, project ID and key file path match, with Zone ignored.
 */
using System.Runtime.InteropServices;

namespace PrivaVex
{
    [Guid("4CA2F866-92B8-44DC-8588-70510992F202")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class ConnectionProperties : IConnectionProperties
    {
        public string Name { get; set; }

        public string ProjectId { get; set; }

        public string KeyFilePath { get; set; }

        public string Zone { get; set; }

        public bool Equals(ConnectionProperties props)
        {
            if (props == null) { return false; }
            return Name.Equals(props.Name) && ProjectId.Equals(props.ProjectId) && KeyFilePath.Equals(props.KeyFilePath);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ConnectionProperties);
        }

        public override int GetHashCode()
        {
            // Hashing on Name alone agrees with Equals, because equal instances share a Name; a
            // null Name throws here and in Equals.
            return Name.GetHashCode();
        }
    }
}
