using System;
using System.IO;
using System.Reflection;

namespace Aldator.Browser
{
	/// <summary>
	/// Specifies a custom deserializer to be used to deserialize objects.
	/// </summary>
	[Serializable]
	public class CustomDeserializationConfig : DeserializerProviderBase
	{
		#region Private state
		private string _deserializationMethod;
		private string _deserializationType;
		private string _fullName;
		private string _path;

		[NonSerialized]
		private Assembly _deserializationAssembly;
		#endregion

		/// <summary>
		/// Constructs a new custom deserialization config
		/// </summary>
		public CustomDeserializationConfig()
			: base()
		{ }

		/// <summary>
		/// Gets or sets the assembly that contains the deserializer type and method.
		/// </summary>
		public Assembly Assembly
		{
			get { return _deserializationAssembly; }
			set { _deserializationAssembly = value; }
		}

		/// <summary>
		/// Gets or sets the name of the deserialization method
		/// </summary>
		public string DeserializationMethod
		{
			get { return _deserializationMethod; }
			set { _deserializationMethod = value; }
		}

		/// <summary>
		/// Gets or sets the name of the type that implements the deserialization method.
		/// </summary>
		public string DeserializationType
		{
			get { return _deserializationType; }
			set { _deserializationType = value; }
		}

		/// <summary>
		/// Gets or sets the name of the object instance.
		/// </summary>
		public override string FullName
		{
			get { return _fullName; }
			set { _fullName = value; }
		}

		/// <summary>
		/// Gets or sets the path to the file that contains the type.
		/// </summary>
		public string Path
		{
			get { return _path; }
			set { _path = value; }
		}

		/// <summary>
		/// Gets a human-friendly name for this deserialization type.
		/// </summary>
		public override string FriendlyName
		{
			get 
			{
				if (_deserializationMethod == null ||
					_deserializationType == null)
				{
					return string.Empty;
				}
					
				string friendlyName = "";
				int lastDot = _deserializationType.LastIndexOf( '.' );
				if ( lastDot == -1 )
				{
					friendlyName = _deserializationType;
				}
				else
				{
					friendlyName = _deserializationType.Substring( lastDot + 1 );
				}
				friendlyName = friendlyName + "." + this.DeserializationMethod;
				return friendlyName;
			}
		}
		#region implemented abstract members of DeserializerProvider
		/// <summary>
		/// Deserializes an object from the stream using the configured custom method.
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		public override object Deserialize(Stream stream)
		{
			if ( _deserializationAssembly == null )
			{
				lock ( this )
				{
					if ( _deserializationAssembly == null )
					{
						_deserializationAssembly = Assembly.LoadFrom( Path );
					}
				}
			}

			Type deserializationType = _deserializationAssembly.GetType( DeserializationType, false, false );
			if (deserializationType == null)
			{
				throw new ApplicationException(String.Format("Unable to find custom deserialization type {0} in {1}", DeserializationType, FullName));
			}
	
			object deserializer = null;
			var methodInfo = deserializationType.GetMethod( DeserializationMethod,
				BindingFlags.Instance | BindingFlags.Static |
				BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.FlattenHierarchy, null, new Type[] { typeof( Stream ) }, null );

			if (methodInfo == null)
			{
                throw new ApplicationException(String.Format("Unable to find deserialization method {0} in {1}.",
					DeserializationMethod, DeserializationType));
			}

			if (!methodInfo.IsStatic)
			{
				try
				{
					deserializer = Activator.CreateInstance( deserializationType );
				}
				catch (MissingMethodException e)
				{
					throw new ApplicationException("Unable to create an instance of the custom deserialization class. Ensure that the deserializer has a constructor that takes zero arguments, or make the deserialization method static.", e);
				}
			}
			return methodInfo.Invoke( deserializer, new object[] { stream } );
		}
		#endregion
	}
}
