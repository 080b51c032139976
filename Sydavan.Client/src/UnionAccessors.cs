namespace Sydavan.Client
{
    /// <summary>
    /// A class helper for <see cref="Sydavan.Client.PayloadHolder"/>
    /// </summary>
    /// <remarks>
    /// This class gives us a place to store the accessors we've built.
    /// This class is not exposed to the client.
    /// </remarks>
    internal class UnionAccessors
    {
        public ObjId _objId;
        public ObjId _extObjId;

        public ObjId GetObjId(PayloadHolder val)
        {
            if (_objId == null)
            {
                _objId= new ObjId(
                    new UInt64Accessor(24u, 2, val.GetUlongValue, val.SetUlongValue),
					new UInt32Accessor(24u, 4, val.GetUInt32Value, val.SetUInt32Value),
                    new ByteAccessor (24u, 16, val.GetByteValue, val.SetByteValue));
            }

            return _objId;
        }

        public ObjId GetExtObjId(PayloadHolder val)
        {
            if (_extObjId == null)
            {
                _extObjId = new ObjId(
                    new UInt64Accessor(8u, 2, val.GetUlongValue, val.SetUlongValue),
					new UInt32Accessor(8u, 4, val.GetUInt32Value, val.SetUInt32Value),
                    new ByteAccessor (8u, 16, val.GetByteValue, val.SetByteValue));
            }

            return _extObjId;
        }

        public UnionAccessors()
        {
            _objId = null;
            _extObjId = null;
        }
    }
}
