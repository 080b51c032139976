/*
 * Turns a StateServerKey into display text, or null when its form is not recognised. It tests the
 * key in a fixed order. A 16-byte session key uses its own ToString. A string key is read as UTF-8
 * or plain text, depending on IsTypedKey. Any other typed key is decoded from its raw bytes by the
 * type code at index 4.
 */
using System;
using System.Text;
using Sydavan.Client;

namespace DotNetBrowser
{
    /// <summary>
    /// Extension methods for Sydavan.Client.StateServerKey.
    /// </summary>
    internal static class StateServerKeyExtensions {
        /// <summary>
        /// Create a display string for common ASCII keys.
        /// If the key is not a simple ASCII string or integer, returns null.
        /// </summary>
        /// <returns>ASCII String or null if key type is not simple.</returns>
	    public static string ToDisplayString(this StateServerKey ssk){
	        string s = null;
			// A session key of any other length falls through to the string and typed-key tests.
			if(ssk.IsSessionKey && ssk.ToByteArray().Length == 16) {
				// session key (16 byte GUID)
				s = ssk.ToString();
			} else if (ssk.HasStringKey) {
				// ASCII key
				if (ssk.IsTypedKey) {
					// utf-8 key
					s = ssk.GetUtf8KeyString();
				} else {
					s = ssk.GetKeyString();
				}
			} else if(ssk.IsTypedKey) {
                var bKey = ssk.ToByteArray();
                // Numeric values end at index 31, so the start offset is 32 minus the value's
                // width: a UInt16 reads bytes 30 and 31, an Int64 bytes 24 to 31, in
                // BitConverter's machine byte order.
                KeyType keyType = (KeyType)bKey[4];
                switch(keyType) {
                    case KeyType.None:
                        break;
                    case KeyType.Int8:
                        // unchecked reinterprets the byte as signed, so 0xFF shows as -1.
                        s = unchecked((sbyte)bKey[31]).ToString();
                        break;

                    case KeyType.UInt8:
                        s = bKey[31].ToString();
                        break;
                    case KeyType.Int16:
                        s = BitConverter.ToInt16(bKey, 30).ToString();
                        break;
                    case KeyType.UInt16:
                        s = BitConverter.ToUInt16(bKey, 30).ToString();
                        break;
                    case KeyType.Int32:
                        s = BitConverter.ToInt32(bKey, 28).ToString();
                        break;
                    case KeyType.UInt32:
                        s = BitConverter.ToUInt32(bKey, 28).ToString();
                        break;
                    case KeyType.Int64:
                        s = BitConverter.ToInt64(bKey, 24).ToString();
                        break;
                    case KeyType.UInt64:
                        s = BitConverter.ToUInt64(bKey, 24).ToString();
                        break;
                    case KeyType.Guid:
                        Byte[] bGuid = new Byte[16];
                        // The GUID fills the last 16 bytes, 16 through 31.
                        Array.Copy(bKey, 16, bGuid, 0, 16);
                        Guid g = new Guid(bGuid);
                        s = g.ToString();
                        break;
                    case KeyType.StortString:
                        int iLen = bKey[5];
                        // Text starts at index 6 and may reach index 31 at most, so a length above
                        // 26 leaves s null.
                        if(iLen <= 26)
                            s = Encoding.UTF8.GetString(bKey, 6, iLen);
                        break;
                }
            }
            // null for KeyType.None, unlisted type codes, or a key that is neither session, string
            // nor typed.
            return s;
	    }
	}
}
