/*
 * Bundles three indexed views (64-bit, 32-bit and byte), passed in at construction and exposed
 * unchanged through u64_comp, u32_comp and u8_comp. As UnionAccessors builds them, all three start
 * at the same offset with 2, 4 and 16 elements, so each spans 16 bytes.
 */
namespace Sydavan.Client
{
    public class ObjId
    {
        public ObjId(UInt64Accessor ulongAccessor, UInt32Accessor uintAccessor, ByteAccessor byteAccessor)
        {
            _ulongAccessor = ulongAccessor;
            _uintAccessor = uintAccessor;
            _byteAccessor = byteAccessor;
        }
        
        public UInt64Accessor u64_comp
        {
            get
            {
                return _ulongAccessor;
            }
        }

        public UInt32Accessor u32_comp
        {
            get
            {
                return _uintAccessor;
            }
        }

        public ByteAccessor u8_comp
        {
            get
            {
                return _byteAccessor;
            }
        }

        private UInt64Accessor _ulongAccessor;
        private UInt32Accessor _uintAccessor;
        private ByteAccessor _byteAccessor;
    }
}
