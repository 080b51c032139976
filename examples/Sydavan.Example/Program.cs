// Uses the Sydavan caching library as an application would: registers its namespace, adds an object,
// reads it, locks and updates it, and lets a second object expire. Needs the StateServer stand-in;
// SYDAVAN_SERVER gives its address (host:port).
using System;
using System.Threading;
using Sydavan.Client;

class Program
{
    static int Main()
    {
        uint app = CachedDataAccessor.RegisterAppName("ExampleShop", true);
        CachedDataAccessor.CachedObjExpired += (sender, e) =>
            Console.WriteLine("expired: " + e.Key.GetKeyString() + " (" + e.CachedObjectEventCode + ")");

        using (var cart = new CachedDataAccessor("cart:42", app))
        {
            cart.Add(new[] { "apple" }, 10, true);
            Console.WriteLine("added: " + string.Join(",", (string[])cart.Retrieve(false)));

            var items = (string[])cart.Retrieve(true); // locks the object
            cart.Update(new[] { items[0], "pear" });   // and releases it
            Console.WriteLine("updated: " + string.Join(",", (string[])cart.Retrieve(false)));
        }

        using (var offer = new CachedDataAccessor("offer:today", app))
        {
            offer.Add("10% off", TimeSpan.FromSeconds(2), true, true, CachedObjectPriority.Normal, null, true, false, false);
            Console.WriteLine("offer: " + offer.Retrieve(false));
            for (int i = 0; i < 100 && offer.ObjectExists(); i++) Thread.Sleep(100);
            Console.WriteLine("offer after its timeout: " + (offer.Retrieve(false) ?? "(gone)"));
        }
        return 0;
    }
}
