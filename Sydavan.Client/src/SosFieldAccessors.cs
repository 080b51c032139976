/*
 * Provides three indexed accessors for fixed-size arrays of ulong, uint and byte fields. Each
 * stores an offset and an element count at construction. Each checks every index against 0 to
 * length − 1 before calling the getter or setter it was given, passing along the offset and index;
 * the accessor itself reads and writes no memory. With length 4, index 3 reaches the delegate,
 * while index 4 or −1 throws IndexOutOfRangeException.
 */
namespace Sydavan.Client
{
    using System;

	public class UInt64Accessor
	{
		/// <summary>
		/// Passed unchanged to every getter and setter call, so the delegates decide how offset and
		/// index map to storage.
		/// </summary>
		private uint _offset;
		private int _length;

		private Func<uint, int, ulong> _getter;
		private Action<uint, int, ulong> _setter;

		internal UInt64Accessor(uint offset, int length, Func<uint, int, ulong> getter, Action<uint, int, ulong> setter)
		{
			_offset = offset;
			_length = length;
			_getter = getter;
			_setter = setter;
		}

		public ulong this[int index]
		{
			get
			{
				// Negative and too-large indexes are rejected here, so the delegates only ever see
				// 0 to _length − 1.
				if (index >= 0 && index < _length)
				{
					return _getter(_offset, index);
				}
				else
				{
					throw new IndexOutOfRangeException(string.Format("Invalid array index value: {0}", index));
				}
			}
			set
			{
				if (index >= 0 && index < _length)
				{
					_setter(_offset, index, value);
				}
				else
				{
					throw new IndexOutOfRangeException(string.Format("Invalid array index value: {0}", index));
				}
			}
		}
	}

	public class UInt32Accessor
	{
		/// <summary>
		/// Same role as in UInt64Accessor: it is forwarded to the delegates and never interpreted
		/// here.
		/// </summary>
		private uint _offset;


		private int _length;

		private Func<uint, int, uint> _getter;
		private Action<uint, int, uint> _setter;

		internal UInt32Accessor(uint offset, int length, Func<uint, int, uint> getter, Action<uint, int, uint> setter)
		{
			_offset = offset;
			_length = length;
			_getter = getter;
			_setter = setter;
		}

		public uint this[int index]
		{
			get
			{
				if (index >= 0 && index < _length)
				{
					return _getter(_offset, index);
				}
				else
				{
					throw new IndexOutOfRangeException(string.Format("Invalid array index value: {0}", index));
				}
			}
			set
			{
				if (index >= 0 && index < _length)
				{
					_setter(_offset, index, value);
				}
				else
				{
					throw new IndexOutOfRangeException(string.Format("Invalid array index value: {0}", index));
				}
			}
		}
	}

	public class ByteAccessor
	{
		private uint _offset;
		private int _length;

		private Func<uint, int, byte> _getter;
		private Action<uint, int, byte> _setter;

		internal ByteAccessor(uint offset, int length, Func<uint, int, byte> getter, Action<uint, int, byte> setter)
		{
			_offset = offset;
			_length = length;
			_getter = getter;
			_setter = setter;
		}

		public byte this[int index]
		{
			get
			{
				if (index >= 0 && index < _length)
				{
					return _getter(_offset, index);
				}
				else
				{
					throw new IndexOutOfRangeException(string.Format("Invalid array index value: {0}", index));
				}
			}
			set
			{
				if (index >= 0 && index < _length)
				{
					_setter(_offset, index, value);
				}
				else
				{
					throw new IndexOutOfRangeException(string.Format("Invalid array index value: {0}", index));
				}
			}
		}
	}
}
