/*
 * Pairs a cache name with a delegate id, built only inside the assembly, and renders them
 * colon-joined.
 */
using System.Globalization;

namespace Sydavan.Compat.WSAF
{
	public class DataCacheNotificationDescriptor
	{
		private string _cacheName;
		private long _delegateId;
		
		#region --------------- Properties ---------------
		public string CacheName
		{
			get { return _cacheName; }
		}

		public long DelegateId
		{
			get { return _delegateId; }
			// Only code in this assembly can reassign the id after construction.
			internal set { _delegateId = value; }
		}
		#endregion

		internal DataCacheNotificationDescriptor(string cacheName, long delId)
		{
			_cacheName = cacheName;
			_delegateId = delId;
		}

		public override string ToString()
		{
			var culture = CultureInfo.CurrentCulture;
			// For cache "orders" and id 42 this yields "orders:42".
			return string.Format(culture, "{0}:{1}", _cacheName, _delegateId);
		}
	}
}
