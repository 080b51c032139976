/*
 * Records one cache operation as its cache, region, key, operation type and item version. Only the
 * key and region are exposed as properties; the other three fields are read solely by ToString,
 * which joins all five with colons.
 */
using System;
using System.Globalization;

namespace Sydavan.Compat.WSAF
{
	[Serializable]
	public class DataCacheOperationDescriptor
	{
		private string _regionName;
		private string _key;
		private string _cacheName;
		private DataCacheOperations _opType;
		private DataCacheItemVersion _version;

		#region ------------ Properties --------------
		public string Key
		{
			get { return _key; }
		}

		public string RegionName
		{
			get { return _regionName; }
		}
		#endregion
		
		public DataCacheOperationDescriptor(string cacheName, string regionName, string key, DataCacheOperations opType,
		                                    DataCacheItemVersion version)
		{
			_regionName = regionName;
			_key = key;
			_cacheName = cacheName;
			_opType = opType;
			_version = version;
		}

		/// <summary>
		/// Leaves all fields at their defaults, so the null string fields print as empty segments
		/// in ToString.
		/// </summary>
		internal DataCacheOperationDescriptor()
		{
		}

		public override string ToString()
		{
			var culture = CultureInfo.CurrentCulture;
			return string.Format(culture, "{0}:{1}:{2}:{3}:{4}", _cacheName, _opType, _regionName, _key, _version);
		}
	}
}
