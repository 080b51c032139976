/*
 * Turns an object's stored bytes into a .NET object for display. DeserializerProviderBase defines
 * a display name, a FullName kept in the saved configuration, and Deserialize(Stream).
 * BinaryFormatterProvider uses the formatter as is. JsonProvider skips a set number of leading
 * bytes and reads the rest as JSON. CustomDeserializationConfig loads an assembly from a path and
 * calls a named method that takes a Stream. The classes are Serializable so Config can store them.
 * The loaded assembly is NonSerialized, so it is loaded again on first use after the settings are
 * read.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Reflection;
using System.IO;
using System.Dynamic;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace DotNetBrowser
{
    [Serializable]
    public class CustomDeserializationConfig : DeserializerProviderBase
    {
        private string _deserializationMethod;

        private string _deserializationType;

        private string _fullName;

        private string _path;

        /// <summary>
        /// Setting Assembly in advance skips the LoadFrom of Path in Deserialize.
        /// </summary>
        public Assembly Assembly { get => _deserializationAssembly; set => _deserializationAssembly = value; }

        [NonSerialized]
        private Assembly _deserializationAssembly;

        public CustomDeserializationConfig() : base()
        { }

        public string DeserializationMethod { get => _deserializationMethod; set => _deserializationMethod = value; }
        public String DeserializationType { get => _deserializationType; set => _deserializationType = value; }
        public override string FullName { get => _fullName; set => _fullName = value; }
        public string Path { get => _path; set => _path = value; }

        public override string FriendlyName
        {
            get
            {
                // Shows the short type name and the method. For example, type "A.B.Reader" and
                // method "Read" give "Reader.Read". A type name without a dot is used whole, and
                // an empty string is returned if either value is unset.
                if (_deserializationMethod == null || _deserializationType == null)
                    return string.Empty;

                string friendly = "";
                int lastDot = _deserializationType.LastIndexOf('.');
                if (lastDot == -1)
                    friendly = _deserializationType;
                else
                    friendly = _deserializationType.Substring(lastDot + 1);
                friendly += ".";
                friendly += _deserializationMethod;

                return friendly;
            }
        }


        public override object Deserialize(Stream stream)
        {
            // The check is repeated inside the lock, so concurrent first calls load the assembly
            // only once.
            if (_deserializationAssembly == null)
            {
                lock (this)
                {
                    if (_deserializationAssembly == null)
                        _deserializationAssembly = Assembly.LoadFrom(Path);
                }
            }

            // The arguments ask for no exception and a case-sensitive name match. A missing type
            // therefore comes back as null, which the next check turns into an
            // ApplicationException.
            Type deserType = _deserializationAssembly.GetType(DeserializationType, false, false);

            if (deserType == null)
                throw new System.ApplicationException(String.Format("Unable to find custom deserialization type {0} in {1}", DeserializationType, FullName));

            object deserializerObj = null;
            // The lookup matches a public or non-public method, static or instance, including
            // inherited static ones. It must take exactly one Stream parameter.
            MethodInfo deserializerMethodInfo = deserType.GetMethod(
                    DeserializationMethod,
                    BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance |
                    BindingFlags.NonPublic | BindingFlags.FlattenHierarchy,
                    null,
                    new Type[] { typeof(Stream) },
                    null
                );

            if (deserializerMethodInfo == null)
                throw new ApplicationException(String.Format("Unable to find deserialization method {0} in {1}.", DeserializationMethod, DeserializationType));

            // An instance method needs an object, created on each call with a parameterless
            // constructor. A static method is invoked with a null target.
            if (!deserializerMethodInfo.IsStatic)
            {
                try
                {
                    deserializerObj = Activator.CreateInstance(deserType);
                }
                catch (MissingMethodException e)
                {
                    throw new ApplicationException("Unable to create an instance of the custom deserialization class. Ensure that the deserializer has a constructor that takes zero arguments, or make the deserialization method static.", e);
                }
            }

            // An exception thrown inside the custom method reaches the caller wrapped in a
            // TargetInvocationException.
            return deserializerMethodInfo.Invoke(deserializerObj, new object[] { stream });
        }
    }

    /// <summary>
    /// These classes are used to configure providers for media data deserialization
    /// (i.e. Sydavan objects -> .Net object).
    /// </summary>
    [Serializable]
    public abstract class DeserializerProviderBase
    {
        public abstract string FriendlyName { get; }
        /// <summary>
        /// fullName is used by the binary serializer that reads/writes the config </summary>
        public abstract string FullName { get; set; }

        public abstract object Deserialize(Stream stream);
        protected DeserializerProviderBase() { }
    }

    [Serializable]
    public class
    BinaryFormatterProvider : DeserializerProviderBase
    {
        /// <summary>
        /// The constructor is private, so this shared instance is the only one.
        /// </summary>
        public static readonly BinaryFormatterProvider Instance = new BinaryFormatterProvider();

        private
        BinaryFormatterProvider()
        { }

        public override string FriendlyName => "BinaryFormatter";

        public override string FullName
        {
            get
            {
                return typeof ( BinaryFormatter ).FullName;
            }
            set
            {
                // FullName is fixed to the formatter's type name, so any attempt to assign it
                // throws.
                throw new System.NotSupportedException();
            }
        }

        public override object 
        Deserialize(Stream stream)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            return formatter.Deserialize ( stream );
        }
    }

    [Serializable]
    public class
    JsonProvider : DeserializerProviderBase
    {
        public
        JsonProvider ( int skipCount )
        {
            SkipCount = skipCount;
        }

        public override string FriendlyName => "JSON";

        public override string FullName
        {
            get
            {
                return typeof ( JsonSerializer ).FullName;
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        public int SkipCount { get; set; }

        public override object
        Deserialize ( Stream stream )
        {
            // The stream must support Length and Position. For example, with SkipCount 4 on a
            // 10-byte stream, reading starts at byte 4. A SkipCount of 12 throws here.
            if ( SkipCount > stream.Length )
            {
                throw new SerializationException ( string.Format ( "The JSON deserializer is configured to skip {0} bytes, but the object is only {1} bytes long.",
                                                                   SkipCount, stream.Length ) );
            }
            // advance past the skipped bytes.
            stream.Position += SkipCount;

            var serializer = new JsonSerializer ();
            // Disposing the StreamReader also closes the stream passed in, so the caller cannot
            // read it afterwards.
            using (var sr = new StreamReader ( stream ))
            using (var reader = new JsonTextReader ( sr ))
            {
                // Reading into an ExpandoObject turns JSON object members into dynamic properties,
                // so no target type is needed.
                return serializer.Deserialize<ExpandoObject> ( reader );
            }
        }

    }
}
