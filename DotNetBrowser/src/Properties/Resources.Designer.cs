// Strongly typed access to Properties/Resources.resx (the form a resource designer generates).
namespace DotNetBrowser.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("DotNetBrowser.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ERR_INVALID_HEX_KEY
        {
            get { return ResourceManager.GetString("ERR_INVALID_HEX_KEY", resourceCulture); }
        }

        internal static string ERR_NOT_ADMIN
        {
            get { return ResourceManager.GetString("ERR_NOT_ADMIN", resourceCulture); }
        }

        internal static string EULA
        {
            get { return ResourceManager.GetString("EULA", resourceCulture); }
        }

        internal static string INFO_FIND_NO_OBJ
        {
            get { return ResourceManager.GetString("INFO_FIND_NO_OBJ", resourceCulture); }
        }

        internal static string INFO_FIND_NO_OBJ_TITLE
        {
            get { return ResourceManager.GetString("INFO_FIND_NO_OBJ_TITLE", resourceCulture); }
        }

        internal static string INFO_PARENT_DOESNT_EXIST
        {
            get { return ResourceManager.GetString("INFO_PARENT_DOESNT_EXIST", resourceCulture); }
        }

        internal static string INFO_QUERYING_SERVER
        {
            get { return ResourceManager.GetString("INFO_QUERYING_SERVER", resourceCulture); }
        }

        internal static string INFO_QUERYING_SERVER_TITLE
        {
            get { return ResourceManager.GetString("INFO_QUERYING_SERVER_TITLE", resourceCulture); }
        }

        internal static string INFO_RETRIEVING_METADATA
        {
            get { return ResourceManager.GetString("INFO_RETRIEVING_METADATA", resourceCulture); }
        }

        internal static string INFO_RETRIEVING_NAMESPACES
        {
            get { return ResourceManager.GetString("INFO_RETRIEVING_NAMESPACES", resourceCulture); }
        }

        internal static string INFO_SORTING
        {
            get { return ResourceManager.GetString("INFO_SORTING", resourceCulture); }
        }

        internal static string INFO_SORTING_STATUS_TITLE
        {
            get { return ResourceManager.GetString("INFO_SORTING_STATUS_TITLE", resourceCulture); }
        }

        internal static string PRODUCT_NAME
        {
            get { return ResourceManager.GetString("PRODUCT_NAME", resourceCulture); }
        }

        internal static string WARN_CANT_LOAD_ASSEMBLY
        {
            get { return ResourceManager.GetString("WARN_CANT_LOAD_ASSEMBLY", resourceCulture); }
        }

        internal static string WARN_CANT_LOAD_ASSEMBLY_TITLE
        {
            get { return ResourceManager.GetString("WARN_CANT_LOAD_ASSEMBLY_TITLE", resourceCulture); }
        }

        internal static string WARN_CANT_PERFORM_WHILE_OFFLINE
        {
            get { return ResourceManager.GetString("WARN_CANT_PERFORM_WHILE_OFFLINE", resourceCulture); }
        }

        internal static string WARN_CANT_RETRIEVE_APP_NAMES
        {
            get { return ResourceManager.GetString("WARN_CANT_RETRIEVE_APP_NAMES", resourceCulture); }
        }

        internal static string WARN_CONFIRM_BIG_SORT
        {
            get { return ResourceManager.GetString("WARN_CONFIRM_BIG_SORT", resourceCulture); }
        }

        internal static string WARN_CONFIRM_BIG_SORT_TITLE
        {
            get { return ResourceManager.GetString("WARN_CONFIRM_BIG_SORT_TITLE", resourceCulture); }
        }

        internal static string WARN_CONFIRM_CLEAR_STORE
        {
            get { return ResourceManager.GetString("WARN_CONFIRM_CLEAR_STORE", resourceCulture); }
        }

        internal static string WARN_CONFIRM_CLEAR_TITLE
        {
            get { return ResourceManager.GetString("WARN_CONFIRM_CLEAR_TITLE", resourceCulture); }
        }

        internal static string WARN_CONFIRM_DELETE
        {
            get { return ResourceManager.GetString("WARN_CONFIRM_DELETE", resourceCulture); }
        }

        internal static string WARN_CONFIRM_DELETE_TITLE
        {
            get { return ResourceManager.GetString("WARN_CONFIRM_DELETE_TITLE", resourceCulture); }
        }

        internal static string WARN_CONFIRM_MULTIPLE_DELETE
        {
            get { return ResourceManager.GetString("WARN_CONFIRM_MULTIPLE_DELETE", resourceCulture); }
        }

        internal static string WARN_DELETE_FAILED
        {
            get { return ResourceManager.GetString("WARN_DELETE_FAILED", resourceCulture); }
        }

        internal static string WARN_DELETE_FAILED_TITLE
        {
            get { return ResourceManager.GetString("WARN_DELETE_FAILED_TITLE", resourceCulture); }
        }

        internal static string WARN_LOCAL_SYDAVAN_INACTIVE
        {
            get { return ResourceManager.GetString("WARN_LOCAL_SYDAVAN_INACTIVE", resourceCulture); }
        }

        internal static string WARN_NOT_LICENSED
        {
            get { return ResourceManager.GetString("WARN_NOT_LICENSED", resourceCulture); }
        }

        internal static string WARN_NO_SYDAVAN_SERVICE
        {
            get { return ResourceManager.GetString("WARN_NO_SYDAVAN_SERVICE", resourceCulture); }
        }

        internal static string WARN_REMOTE_SYDAVAN_INACTIVE
        {
            get { return ResourceManager.GetString("WARN_REMOTE_SYDAVAN_INACTIVE", resourceCulture); }
        }

        internal static string WARN_SERVICE_UNAVAILABLE
        {
            get { return ResourceManager.GetString("WARN_SERVICE_UNAVAILABLE", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Clear
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Clear", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Close
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Close", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Copy
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Copy", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Delete
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Delete", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Find
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Find", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Function
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Function", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Help
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Help", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Refresh
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Refresh", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap RefreshObj2
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("RefreshObj2", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Save
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Save", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap _assembly
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("_assembly", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap magnify
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("magnify", resourceCulture); }
        }

        internal static global::System.Drawing.Icon Icon_2
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("Icon_2", resourceCulture); }
        }

        internal static global::System.Drawing.Icon Icon_4
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("Icon_4", resourceCulture); }
        }
    }
}
