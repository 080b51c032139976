/*
 * Wraps a SessionExpiredEventArgs so that its session dictionary is unpacked only when a property
 * is first read. Each getter checks its own sentinel, which is null, or -1 for the timeout, and
 * calls Deserialize. Deserialize copies the values at once from the dictionary, cast to
 * SessionStateStoreData, keeping any timeout already set.
 */
using System.Web.SessionState;
using System.Web;
using Sydavan.Client;

namespace Sydavan.Web
{
    /// <summary>
    /// This is used to allow deserialization to be lazy. Normally it is 
    /// a good idea for the provider to set all three properties when 
    /// deserializing the session since providers are not free to call back
    /// into AldaTor asynchronously.
    /// </summary>
    class LazySessionStateStoreData : SessionStateStoreData
    {
        SessionExpiredEventArgs eventArgs;
        private ISessionStateItemCollection _items;
        private HttpStaticObjectsCollection _staticObjects;
        private int _timeout = -1;

        /// <summary>
        /// The null, null, 20 given to the base class are not read by these overrides.
        /// </summary>
        public LazySessionStateStoreData(SessionExpiredEventArgs eventArgs) : base(null, null, 20)
        {
            this.eventArgs = eventArgs;
        }

        public override ISessionStateItemCollection Items
        {
            get
            {
                if (_items == null)
                {
                    Deserialize();
                }
                return _items;
            }
        }

        public override HttpStaticObjectsCollection StaticObjects
        {
            get
            {
                if (_staticObjects == null)
                {
                    Deserialize();
                }
                return _staticObjects;
            }
        }

        public override int Timeout
        {
            get
            {
                if (_timeout == -1)
                {
                    Deserialize();
                }
                return _timeout;
            }
            set
            {
                _timeout = value;
            }
        }

        private void Deserialize()
        {
            var sessionData = (SessionStateStoreData)eventArgs.SessionDictionary;
            // Timeout is taken from the stored data only if no value was set earlier through the
            // setter. If the stored Items or StaticObjects is null, every later read of that property
            // unpacks the data again.
            if (_timeout == -1)
            {
                Timeout = sessionData.Timeout;
            }
            _items = sessionData.Items;
            _staticObjects = sessionData.StaticObjects;
        }
    }
}
