// Stand-in for the member of the CppSharp runtime (CppSharp.Runtime.MarshalUtil) that
// Sydavan.ClientMgt calls and its partial copy of that class lacks; the package isn't served.
namespace CppSharp.Runtime
{
    public static partial class MarshalUtil
    {
        /// <summary>Copies <paramref name="size"/> elements of a native array into a managed one.</summary>
        public static unsafe T[] GetArray<T>(void* array, int size) where T : unmanaged
        {
            if (array == null)
                return null;
            var result = new T[size];
            for (var i = 0; i < size; i++)
                result[i] = ((T*)array)[i];
            return result;
        }
    }
}
