using System.Collections.Generic;

namespace Aldator.Browser
{
    /// <summary>
    /// The browser's main window. This part holds its deserializer registry, which the object pane reads:
    /// a deserializer per application (namespace) id, and a global one for the others.
    /// </summary>
    public partial class frmMain : DevExpress.XtraEditors.XtraForm
    {
        private static Dictionary<uint, DeserializerProviderBase> _applicationDeserializers = new Dictionary<uint, DeserializerProviderBase>();
        private static DeserializerProviderBase _globalDeserializer = null;

        public static Dictionary<uint, DeserializerProviderBase> ApplicationDeserializers
        {
            get { return _applicationDeserializers; }
            set { _applicationDeserializers = value; }
        }

        public static DeserializerProviderBase GlobalDeserializer
        {
            get { return _globalDeserializer; }
            set { _globalDeserializer = value; }
        }
    }
}
