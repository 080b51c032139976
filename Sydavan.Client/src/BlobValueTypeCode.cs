/*
 * Gives a fixed numeric code to each kind of value a blob can hold. The codes are set explicitly
 * and are not contiguous: 3 to 18 with no 17, then 100 to 102 and 151 to 153.
 */
namespace Sydavan.Client
{
    public enum BlobValueTypeCode
    {
        BOOLEAN_TC = 3,
        CHAR_TC = 4,
        SBYTE_TC = 5,
        BYTE_TC = 6,
        INT16_TC = 7,
        UINT16_TC = 8,
        INT32_TC = 9,
        UINT32_TC = 10,
        INT64_TC = 11,
        UINT64_TC = 12,
        SINGLE_TC = 13,
        DOUBLE_TC = 14,
        DECIMAL_TC = 15,
        DATETIME_TC = 16,
        STRING_TC = 18,

        SYDAVAN_INDEX_VALUE_TC  = 100,
        GUID_TC = 101,
        BYTEARRAY_TC = 102,

        CONVERTIBLE_TO_IV_TC = 151,
        SPARSEBITMAP_TC = 152,
        TYPESIGNATURE_TC = 153
    }
}
