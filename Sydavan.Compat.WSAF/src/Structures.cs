/*
 * Mirrors the native event-list header and notification record as plain classes, and packs or
 * unpacks them in a MemoryStream field by field in little-endian order. Writers and readers must
 * visit fields in the same sequence and widths, because nothing in the stream marks where one
 * field ends.
 */
using System;
using System.IO;

namespace Sydavan.Compat.WSAF
{
	// This class contains structures and constants that exist in the SYDAVAN library
	internal class Structures
	{
		// Buffer size constants
		public const int NC_EVENT_QUEUE_CAPACITY = 1000;
		public const int NOTIF_MAX_RETRIES_AFTER_LIST_INCOMPLETE_FLAG = 10;

		// Interop constants -- copied from corresponding sydavan_shared library members
		public const uint MGTI_APPID_SYSTEM_REGOPS = 805306376;

		public static int sizeof_SOSSLIB_EV_HDR = 8;
		/// <summary>
		/// Matches the record layout below: 1 + 1 + 2 + 4 + 4 + 4 + 40 key bytes = 56; the header
		/// is two four-byte ints, 8.
		/// </summary>
		public static int sizeof_SOSSLIB_EV_NOTIF = 56;
		public static int sizeof_SYDAVAN_OBJKEY = 40;

		public const int SOSSLIB_READ_EV_NOTIF = 512;
		public const int SOSSLIB_EVENT_LIST_INCOMPLETE = 8;

		public const int SOSSLIB_NOT_SCOPE_NC = 1;
		public const int SOSSLIB_NOT_SCOPE_OBJ = 2;

		public const int SOSSLIB_NOT_TYPE_CRE = 1;
		public const int SOSSLIB_NOT_TYPE_UPD = 2;
		public const int SOSSLIB_NOT_TYPE_REM = 3;
		public const int SOSSLIB_NOT_TYPE_CRE_REG = 4;
		public const int SOSSLIB_NOT_TYPE_CLR_REG = 5;
		public const int SOSSLIB_NOT_TYPE_REM_REG = 6;

		// SOSSLIB_EV_HDR
		internal class SOSSLIB_EV_HDR
		{
			public UInt32 nentries = 0;
			public Int32 id = 0;

			public override string ToString()
			{
				return string.Format("SOSSLIB_EV_HDR [nentries={0}, id={1}]", nentries, id);
			}
		}

		// SOSSLIB_EV_NOTIF
		internal class SOSSLIB_EV_NOTIF
		{
			public byte not_scope = 0;
			public byte not_type = 0;
			public UInt16 reserved0;
			public Int32 reg_id = 0;
			public Int32 verno = 0;
			public Int32 region_appid = 0;
			public byte[] key;

			public SOSSLIB_EV_NOTIF()
			{
				// The key array is sized up front so read_SOSSLIB_EV_NOTIF can fill it in place
				// without allocating.
				key = new byte[Structures.sizeof_SYDAVAN_OBJKEY];
			}

			public override string ToString()
			{
				return string.Format("SOSSLIB_EV_NOTIF [not_scope={0}, not_type={1}, reserved0={2}, reg_id={3}, verno={4}, region_appid={5}]",
					not_scope, not_type, reserved0, reg_id, verno, region_appid);
			}
		}

		public static void write_SOSSLIB_EV_HDR(MemoryStream buffer, UInt32 numEntries, int id)
		{
			// The unsigned count is cast to int without changing its bits; read_HSV_KVLIST_HDR
			// casts it back, so values above int.MaxValue survive the round trip.
			PutInt(buffer, (int)numEntries);
			PutInt(buffer, id);
		}

		public static void read_HSV_KVLIST_HDR(MemoryStream buffer, SOSSLIB_EV_HDR header)
		{
			header.nentries = (UInt32)GetInt(buffer);
			header.id = GetInt(buffer);
		}

		public static void write_SOSSLIB_EV_NOTIF(MemoryStream buffer, byte scope, byte type, UInt16 reserved0, UInt32 reg_id, UInt32 verno,
			UInt32 region_appid, byte[] key)
		{
			buffer.WriteByte(scope);
			buffer.WriteByte(type);
			PutShort(buffer, reserved0);
			PutInt(buffer, (int)reg_id);
			PutInt(buffer, (int)verno);
			PutInt(buffer, (int)region_appid);
			// Exactly sizeof_SYDAVAN_OBJKEY bytes are written, so key must hold at least 40 bytes
			// or MemoryStream.Write throws.
			buffer.Write(key, 0, Structures.sizeof_SYDAVAN_OBJKEY);
		}

		/// <summary>
		/// Read an SOSSLIB_EV_NOTIF from the provided buffer
		/// </summary>
		/// <param name="buffer">Buffer from which to read the data</param>
		/// <param name="str">Data structure into which to read the data</param>
		public static void read_SOSSLIB_EV_NOTIF(MemoryStream buffer, SOSSLIB_EV_NOTIF str)
		{
			// Reads follow the same order and widths as write_SOSSLIB_EV_NOTIF, so the two single
			// bytes come before the reserved short.
			str.not_scope = (byte)buffer.ReadByte();
			str.not_type = (byte)buffer.ReadByte();
			str.reserved0 = GetShort(buffer);
			str.reg_id = GetInt(buffer);
			str.verno = GetInt(buffer);
			str.region_appid = GetInt(buffer);
			buffer.Read(str.key, 0, Structures.sizeof_SYDAVAN_OBJKEY);
		}

		// Packing and unpacking ints and such
		internal static void PutInt(MemoryStream buffer, int value)
		{
			// Low byte first: 0x01020304 is written as 04 03 02 01.
			buffer.WriteByte((byte)value);
			buffer.WriteByte((byte)(value >> 8));
			buffer.WriteByte((byte)(value >> 16));
			buffer.WriteByte((byte)(value >> 24));
		}

		internal static int GetInt(MemoryStream buffer)
		{
			// The shifted bytes never overlap, so adding them rebuilds the value exactly; a top
			// byte of 0x80 or more yields a negative int.
			return
					(0x000000ff & buffer.ReadByte()) +
					((0x000000ff & buffer.ReadByte()) << 8) +
					((0x000000ff & buffer.ReadByte()) << 16) +
					((0x000000ff & buffer.ReadByte()) << 24);
		}

		internal static void PutShort(MemoryStream buffer, UInt16 value)
		{
			buffer.WriteByte((byte)value);
			buffer.WriteByte((byte)(value >> 8));
		}

		internal static UInt16 GetShort(MemoryStream buffer)
		{
			// Two bytes are assembled low first; the cast keeps the result within 0 to 65535.
			return (UInt16)((0x000000ff & buffer.ReadByte()) + ((0x000000ff & buffer.ReadByte()) << 8));
		}
	} // class Structures
} // namespace Sydavan.Compat.WSAF
