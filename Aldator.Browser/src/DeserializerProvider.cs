using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Aldator.Client;
using Newtonsoft.Json;
using System.Dynamic;

namespace Aldator.Browser
{
	/// <summary>
	/// Defines the behavior of deserialization providers
	/// </summary>
	[Serializable]
	public abstract class DeserializerProviderBase
	{
		/// <summary>
		/// Deserializes an object from a stream.
		/// </summary>
		/// <param name="stream">The stream containing the serialized object</param>
		/// <returns>A reconstitued object</returns>
		public abstract object Deserialize( Stream stream );

		/// <summary>
		/// Gets a friendly, display name for the deserializer type
		/// </summary>
		public abstract string FriendlyName { get; }

		/// <summary>
		/// Gets or sets the name of the object instance.
		/// </summary>
		public abstract string FullName { get; set; }
	}

	/// <summary>
	/// Used to deserialize data from the serialized version of an instance of
	/// a type in the specified assembly.
	/// </summary>
	[Serializable]
	public class BinaryFormatterProvider : DeserializerProviderBase
	{
		/// <summary>
		/// Gets a static instance of the binary formatter provider.
		/// </summary>
		public static readonly BinaryFormatterProvider Instance = new BinaryFormatterProvider();
		private BinaryFormatterProvider()
			: base()
		{}

		/// <summary>
		/// Gets a friendly name for this deserializer.
		/// </summary>
		public override string FriendlyName
		{
			get { return "BinaryFormatter"; }
		}

		/// <summary>
		/// Gets the full name of this deserializer type (fully qualified).
		/// </summary>
		public override string FullName
		{
			get { return typeof(BinaryFormatter).FullName; }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Deserializes an object from the specified stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns></returns>
		public override object Deserialize(Stream stream)
		{
			var formatter = new BinaryFormatter();
			return formatter.Deserialize( stream );
		}
	}

	/// <summary>
	/// Deserializes the object using a JSON serializer
	/// </summary>
	[Serializable]
	public class JsonProvider : DeserializerProviderBase
	{
		/// <summary>
		/// Create a deserialization provider to deserialize a JSON object after discarding a number of bytes.
		/// </summary>
		/// <param name="skipCount">Describes the number of bytes to be discarded before deserialization</param>
		public JsonProvider(int skipCount)
		{
			SkipCount = skipCount;
		}

		/// <summary>
		/// Gets a friendly name for the deserializer.
		/// </summary>
		public override string FriendlyName
		{
			get { return "JSON"; }
		}

		/// <summary>
		/// Gets the full name of this deserializer type (fully qualified).
		/// </summary>
		public override string FullName
		{
			get { return typeof( JsonSerializer ).FullName; }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Gets or sets the number of bytes to skip.
		/// </summary>
		public int SkipCount { get; set; }

		/// <summary>
		/// Deserializes a JSON object from the specified stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns></returns>
		public override object Deserialize(Stream stream)
		{
			if ( SkipCount > stream.Length )
			{
				throw new SerializationException( $"The JSON deserializer is configured to skip {SkipCount} bytes, but the object is only {stream.Length} bytes long." );
			}

			stream.Position += SkipCount;
			var serializer = new JsonSerializer();
			using ( var sr = new StreamReader( stream ) )
			{
				using ( var reader = new JsonTextReader( sr ) )
				{
					return serializer.Deserialize<ExpandoObject>( reader );
				}
			}
		}
	}
}
