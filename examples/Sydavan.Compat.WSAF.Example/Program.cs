// Uses the Sydavan.Compat.WSAF compatibility library as a cache client would: a factory and a cache, add/get/put
// with versions and tags, a region and a lock. Needs the StateServer stand-in; SYDAVAN_SERVER gives
// its address (host:port).
using System;
using System.Linq;
using Sydavan.Compat.WSAF;

class Program
{
    static int Main()
    {
        using (var factory = new DataCacheFactory())
        {
            DataCache cache = factory.GetCache("ExampleCatalog");
            cache.Clear();

            DataCacheItemVersion v1 = cache.Add("price:tea", 3.5m);
            // Adding a key that already exists is expected to throw DataCacheException, and its
            // ErrorCode is printed instead of ending the program.
            try { cache.Add("price:tea", 4m); }
            catch (DataCacheException e) { Console.WriteLine("add again refused: error " + e.ErrorCode); }

            // The Put passes v1, the version the first Add returned, so it is a versioned replace
            // of 3.5 by 3.9, and its result becomes v2.
            DataCacheItemVersion v2 = cache.Put("price:tea", 3.9m, v1);
            Console.WriteLine("put with current version: " + (v2 != null) + ", price " + cache.Get("price:tea"));
            // After the Put above, v1 is no longer the item's current version. This Put shows
            // whether the library still accepts it: a non-null return means the write went
            // through.
            Console.WriteLine("put with old version accepted: " + (cache.Put("price:tea", 1m, v1) != null));

            cache.Put("shelf-1", "teapots", "store");
            cache.Put("shelf-2", "cups", "store");
            // The key=value pairs are sorted before joining, so the printed line does not depend
            // on the order the region returns its objects in.
            Console.WriteLine("in region store: " + string.Join(",", cache.GetObjectsInRegion("store").Select(kv => kv.Key + "=" + kv.Value).OrderBy(k => k)));

            cache.Add("tea", "green tea", new[] { new DataCacheTag("drink"), new DataCacheTag("hot") }, "products");
            cache.Add("juice", "orange juice", new[] { new DataCacheTag("drink") }, "products");
            try
            {
                // Only tea carries both drink and hot in region products, so tea is the key this
                // query should list; juice has drink alone.
                var hot = cache.GetObjectsByAllTags(new[] { new DataCacheTag("drink"), new DataCacheTag("hot") }, "products");
                Console.WriteLine("tagged drink and hot: " + string.Join(",", hot.Select(kv => kv.Key)));
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                Console.WriteLine("tag query: this runtime's NetDataContractSerializer cannot read the tagged objects back (see README)");
            }

            DataCacheLockHandle handle, other;
            // The handle filled here is what PutAndUnlock below needs to write to the locked item
            // and release it.
            decimal price = (decimal)cache.GetAndLock("price:tea", out handle);
            // The second call's result goes through ??, so a null return from the locked key
            // prints as the locked message.
            Console.WriteLine("locked; another GetAndLock gets: " + (cache.GetAndLock("price:tea", out other) ?? "(nothing, it is locked)"));
            cache.PutAndUnlock("price:tea", price + 0.1m, handle);
            Console.WriteLine("after PutAndUnlock: " + cache.Get("price:tea"));
        }
        return 0;
    }
}
