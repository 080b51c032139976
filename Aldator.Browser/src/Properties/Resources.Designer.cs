namespace Aldator.Browser.Properties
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

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Aldator.Browser.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ABOUT_BOX_TEXT {
            get {
                return ResourceManager.GetString("ABOUT_BOX_TEXT", resourceCulture);
            }
        }

        internal static string COPYRIGHT_PROTECTION_WARNING {
            get {
                return ResourceManager.GetString("COPYRIGHT_PROTECTION_WARNING", resourceCulture);
            }
        }

        internal static string ERR_INVALID_HEX_KEY {
            get {
                return ResourceManager.GetString("ERR_INVALID_HEX_KEY", resourceCulture);
            }
        }

        internal static string ERR_NOT_ADMIN {
            get {
                return ResourceManager.GetString("ERR_NOT_ADMIN", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Icon128 {
            get {
                object obj = ResourceManager.GetObject("Icon128", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string INFO_ASSEMBLIES_REMAIN {
            get {
                return ResourceManager.GetString("INFO_ASSEMBLIES_REMAIN", resourceCulture);
            }
        }

        internal static string INFO_DELETING_OBJECTS {
            get {
                return ResourceManager.GetString("INFO_DELETING_OBJECTS", resourceCulture);
            }
        }

        internal static string INFO_DELETING_OBJECTS_TITLE {
            get {
                return ResourceManager.GetString("INFO_DELETING_OBJECTS_TITLE", resourceCulture);
            }
        }

        internal static string INFO_FIND_NO_OBJ {
            get {
                return ResourceManager.GetString("INFO_FIND_NO_OBJ", resourceCulture);
            }
        }

        internal static string INFO_FIND_NO_OBJ_TITLE {
            get {
                return ResourceManager.GetString("INFO_FIND_NO_OBJ_TITLE", resourceCulture);
            }
        }

        internal static string INFO_OPERATION_CANCELLED_TITLE {
            get {
                return ResourceManager.GetString("INFO_OPERATION_CANCELLED_TITLE", resourceCulture);
            }
        }

        internal static string INFO_PARENT_DOESNT_EXIST {
            get {
                return ResourceManager.GetString("INFO_PARENT_DOESNT_EXIST", resourceCulture);
            }
        }

        internal static string INFO_QUERYING_SERVER {
            get {
                return ResourceManager.GetString("INFO_QUERYING_SERVER", resourceCulture);
            }
        }

        internal static string INFO_QUERYING_SERVER_TITLE {
            get {
                return ResourceManager.GetString("INFO_QUERYING_SERVER_TITLE", resourceCulture);
            }
        }

        internal static string INFO_REFRESH_CANCELLED {
            get {
                return ResourceManager.GetString("INFO_REFRESH_CANCELLED", resourceCulture);
            }
        }

        internal static string INFO_RETRIEVING_METADATA {
            get {
                return ResourceManager.GetString("INFO_RETRIEVING_METADATA", resourceCulture);
            }
        }

        internal static string INFO_RETRIEVING_NAMESPACES {
            get {
                return ResourceManager.GetString("INFO_RETRIEVING_NAMESPACES", resourceCulture);
            }
        }

        internal static string INFO_RETRIEVING_OBJ {
            get {
                return ResourceManager.GetString("INFO_RETRIEVING_OBJ", resourceCulture);
            }
        }

        internal static string INFO_RETRIEVING_OBJ_TITLE {
            get {
                return ResourceManager.GetString("INFO_RETRIEVING_OBJ_TITLE", resourceCulture);
            }
        }

        internal static string INFO_SORTING {
            get {
                return ResourceManager.GetString("INFO_SORTING", resourceCulture);
            }
        }

        internal static string INFO_SORTING_STATUS_TITLE {
            get {
                return ResourceManager.GetString("INFO_SORTING_STATUS_TITLE", resourceCulture);
            }
        }

        internal static DevExpress.Utils.Svg.SvgImage logo {
            get {
                object obj = ResourceManager.GetObject("logo", resourceCulture);
                return ((DevExpress.Utils.Svg.SvgImage)(obj));
            }
        }

        internal static string PRODUCT_NAME {
            get {
                return ResourceManager.GetString("PRODUCT_NAME", resourceCulture);
            }
        }

        internal static string WARN_CANT_LOAD_ASSEMBLY {
            get {
                return ResourceManager.GetString("WARN_CANT_LOAD_ASSEMBLY", resourceCulture);
            }
        }

        internal static string WARN_CANT_LOAD_ASSEMBLY_TITLE {
            get {
                return ResourceManager.GetString("WARN_CANT_LOAD_ASSEMBLY_TITLE", resourceCulture);
            }
        }

        internal static string WARN_CANT_PERFORM_WHILE_OFFLINE {
            get {
                return ResourceManager.GetString("WARN_CANT_PERFORM_WHILE_OFFLINE", resourceCulture);
            }
        }

        internal static string WARN_CANT_REMOVE_ASSEMBLY {
            get {
                return ResourceManager.GetString("WARN_CANT_REMOVE_ASSEMBLY", resourceCulture);
            }
        }

        internal static string WARN_CANT_RETRIEVE_APP_NAMES {
            get {
                return ResourceManager.GetString("WARN_CANT_RETRIEVE_APP_NAMES", resourceCulture);
            }
        }

        internal static string WARN_CONFIRM_BIG_EXPORT {
            get {
                return ResourceManager.GetString("WARN_CONFIRM_BIG_EXPORT", resourceCulture);
            }
        }

        internal static string WARN_CONFIRM_BIG_EXPORT_TITLE {
            get {
                return ResourceManager.GetString("WARN_CONFIRM_BIG_EXPORT_TITLE", resourceCulture);
            }
        }

        internal static string WARN_CONFIRM_BIG_SORT {
            get {
                return ResourceManager.GetString("WARN_CONFIRM_BIG_SORT", resourceCulture);
            }
        }

        internal static string WARN_CONFIRM_BIG_SORT_TITLE {
            get {
                return ResourceManager.GetString("WARN_CONFIRM_BIG_SORT_TITLE", resourceCulture);
            }
        }

        internal static string WARN_CONFIRM_CLEAR {
            get {
                return ResourceManager.GetString("WARN_CONFIRM_CLEAR", resourceCulture);
            }
        }

        internal static string WARN_CONFIRM_CLEAR_STORE {
            get {
                return ResourceManager.GetString("WARN_CONFIRM_CLEAR_STORE", resourceCulture);
            }
        }

        internal static string WARN_CONFIRM_CLEAR_TITLE {
            get {
                return ResourceManager.GetString("WARN_CONFIRM_CLEAR_TITLE", resourceCulture);
            }
        }

        internal static string WARN_CONFIRM_DELETE {
            get {
                return ResourceManager.GetString("WARN_CONFIRM_DELETE", resourceCulture);
            }
        }

        internal static string WARN_CONFIRM_DELETE_TITLE {
            get {
                return ResourceManager.GetString("WARN_CONFIRM_DELETE_TITLE", resourceCulture);
            }
        }

        internal static string WARN_CONFIRM_MULTIPLE_DELETE {
            get {
                return ResourceManager.GetString("WARN_CONFIRM_MULTIPLE_DELETE", resourceCulture);
            }
        }

        internal static string WARN_DELETE_FAILED {
            get {
                return ResourceManager.GetString("WARN_DELETE_FAILED", resourceCulture);
            }
        }

        internal static string WARN_DELETE_FAILED_TITLE {
            get {
                return ResourceManager.GetString("WARN_DELETE_FAILED_TITLE", resourceCulture);
            }
        }

        internal static string WARN_FIND_BAD_GUID {
            get {
                return ResourceManager.GetString("WARN_FIND_BAD_GUID", resourceCulture);
            }
        }

        internal static string WARN_FIND_BAD_HEX {
            get {
                return ResourceManager.GetString("WARN_FIND_BAD_HEX", resourceCulture);
            }
        }

        internal static string WARN_FIND_BAD_KEY_TITLE {
            get {
                return ResourceManager.GetString("WARN_FIND_BAD_KEY_TITLE", resourceCulture);
            }
        }

        internal static string WARN_FIND_BAD_SESSION {
            get {
                return ResourceManager.GetString("WARN_FIND_BAD_SESSION", resourceCulture);
            }
        }

        internal static string WARN_LOCAL_SYDAVAN_INACTIVE {
            get {
                return ResourceManager.GetString("WARN_LOCAL_SYDAVAN_INACTIVE", resourceCulture);
            }
        }

        internal static string WARN_NO_SYDAVAN_SERVICE {
            get {
                return ResourceManager.GetString("WARN_NO_SYDAVAN_SERVICE", resourceCulture);
            }
        }

        internal static string WARN_NOT_LICENSED {
            get {
                return ResourceManager.GetString("WARN_NOT_LICENSED", resourceCulture);
            }
        }

        internal static string WARN_REMOTE_SYDAVAN_INACTIVE {
            get {
                return ResourceManager.GetString("WARN_REMOTE_SYDAVAN_INACTIVE", resourceCulture);
            }
        }

        internal static string WARN_REMOVING_ASSEMBLY_TITLE {
            get {
                return ResourceManager.GetString("WARN_REMOVING_ASSEMBLY_TITLE", resourceCulture);
            }
        }

        internal static string WARN_SERVICE_UNAVAILABLE {
            get {
                return ResourceManager.GetString("WARN_SERVICE_UNAVAILABLE", resourceCulture);
            }
        }
    }
}
