/*
 * Holds one Payload value; SetValue replaces it with the value another holder holds.
 */
namespace Sydavan.Client
{
    public partial class PayloadHolder
    {
        private PayloadHolder.Payload _payload;

        internal void SetValue(PayloadHolder source)
        {
            _payload = source._payload;
        }

        public PayloadHolder()
        {
        }
    }
}
