/*
    The CachedObjExpiredEventHandler type represents the method that will handle
    the ExpiredObject event. For each CachedObjExpiredEventHandler you create and
    register with the StateServerCache's Subscribe method, you will create, in your
    Listener class, an instance of:
        CachedObjExpiredEventHandler(obj_expired_event_handler)

    where obj_expired_event_handler is the name of the method that handles this event.
*/

namespace Sydavan
{
    namespace Client
    {
        /// <summary>
        ///   Represents the method that will handle the <see href="Sydavan.Client.ExpiredObject.html">ExpiredObject</see>
        ///   event.  Follow this link for further discussion of the event notification process.
        /// </summary>
        public delegate void CachedObjExpiredEventHandler (object sender, CachedObjExpiredEventArgs eventArgs);
    }
}
