using System;

namespace Sydavan.Client
{
	/// <summary>
	/// Bounds-checked view over a native array of bytes that belongs to a host structure.
	/// </summary>
	public class ByteArrayView : IArrayAccessor<byte>
	{
		private IDisposeTracker _host;
		private int _length;
		private unsafe byte* _array;

		/// <summary>
		/// Initializes a new view over <paramref name="length"/> bytes owned by the host.
		/// </summary>
		internal unsafe ByteArrayView(IDisposeTracker host, byte* array, int length)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			_host = host;
			_array = array;
			_length = length;
		}

		/// <summary>
		/// Gets or sets the byte at the given index.
		/// </summary>
		public virtual unsafe byte this[int index]
		{
			get
			{
				if (_host.IsDisposed)
				{
					throw new ObjectDisposedException(_host.GetType().FullName);
				}
				if (index >= 0 && index < _length)
				{
					return _array[index];
				}
				throw new ArgumentOutOfRangeException();
			}
			set
			{
				if (_host.IsDisposed)
				{
					throw new ObjectDisposedException(_host.GetType().FullName);
				}
				if (index >= 0 && index < _length)
				{
					_array[index] = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Gets the number of elements in the view.
		/// </summary>
		public virtual int Length
		{
			get { return _length; }
		}
	}
}
