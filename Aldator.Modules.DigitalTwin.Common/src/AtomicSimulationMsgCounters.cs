/*
 * Keeps an inbound and an outbound message count that many threads can read and change at once.
 * Both counts live in one 64-bit field, so a single Interlocked read, exchange or compare-exchange
 * always sees or replaces the pair together and never half of it. Every add, increment and
 * decrement goes through one compare-and-swap loop. Setting and resetting replace the whole field
 * outright.
 */
namespace Aldator.Modules.DigitalTwin.Common
{
    public sealed class AtomicSimulationMsgCounters
    {
        private long _packedCounters; // High 32 bits = Inbound, Low 32 bits = Outbound

        public AtomicSimulationMsgCounters()
        {
        }

        public AtomicSimulationMsgCounters(int inboundMsgsPerSimStep, int outboundMsgsPerSimStep)
        {
            _packedCounters = Pack(inboundMsgsPerSimStep, outboundMsgsPerSimStep);
        }

        public (int, int) GetMessagesCounters()
        {
            return Unpack(Interlocked.Read(ref _packedCounters));
        }

        public int GetInbound()
        {
            return GetInbound(Interlocked.Read(ref _packedCounters));
        }

        public int GetOutbound()
        {
            return GetOutbound(Interlocked.Read(ref _packedCounters));
        }

        public void SetMessagesCounters(int inboundMsgsPerSimStep, int outboundMsgsPerSimStep)
        {
            Interlocked.Exchange(ref _packedCounters, Pack(inboundMsgsPerSimStep, outboundMsgsPerSimStep));
        }

        public void SetMessagesCounters(AtomicSimulationMsgCounters countersToSet)
        {
            ArgumentNullException.ThrowIfNull(countersToSet, nameof(countersToSet));

            // The source is read atomically once, so its inbound and outbound values come from the
            // same moment before they are copied in.
            long packed = Interlocked.Read(ref countersToSet._packedCounters);
            Interlocked.Exchange(ref _packedCounters, packed);
        }

        public void AddMessagesCounters(int inboundMsgsPerSimStep, int outboundMsgsPerSimStep)
        {
            Update(inboundMsgsPerSimStep, outboundMsgsPerSimStep);
        }

        public void AddMessagesCounters(AtomicSimulationMsgCounters countersToAdd)
        {
            ArgumentNullException.ThrowIfNull(countersToAdd, nameof(countersToAdd));

            long packed = Interlocked.Read(ref countersToAdd._packedCounters);
            // The deltas come from a single snapshot of the other counter, so a concurrent change
            // to it cannot mix old and new halves.
            Update(GetInbound(packed), GetOutbound(packed));
        }

        public void IncrementInbound()
        {
            Update(1, 0);
        }

        public void IncrementOutbound()
        {
            Update(0, 1);
        }

        public void DecrementInbound()
        {
            Update(-1, 0);
        }

        public void DecrementOutbound()
        {
            Update(0, -1);
        }

        public void Reset()
        {
            Interlocked.Exchange(ref _packedCounters, 0L);
        }

        private void Update(int inboundDelta, int outboundDelta)
        {
            long oldValue;
            int newInbound;
            int newOutbound;
            long newValue;

            // If another thread changes the field between the read and the CompareExchange, the
            // exchange fails and the loop recomputes from the fresh value, so no update is lost.
            do
            {
                oldValue = Interlocked.Read(ref _packedCounters);
                var (inbound, outbound) = Unpack(oldValue);

                // The checked arithmetic throws OverflowException past int range, for example
                // 2147483647 + 1. It throws before any exchange, so the stored pair stays
                // unchanged.
                newInbound = checked(inbound + inboundDelta);
                newOutbound = checked(outbound + outboundDelta);

                newValue = Pack(newInbound, newOutbound);
            }
            while (Interlocked.CompareExchange(ref _packedCounters, newValue, oldValue) != oldValue);
        }

        private static long Pack(int inbound, int outbound)
        {
            unchecked
            {
                // The uint cast stops a negative outbound value from sign-extending into the high
                // half. For example, inbound 3 and outbound -1 pack to 0x00000003FFFFFFFF.
                return ((long)inbound << 32) | (uint)outbound;
            }
        }

        private static (int Inbound, int Outbound) Unpack(long packed)
        {
            unchecked
            {
                // The arithmetic shift keeps the inbound sign, and the int cast keeps only the low
                // 32 bits. So 0x00000003FFFFFFFF unpacks back to (3, -1).
                return ((int)(packed >> 32), (int)packed);
            }
        }

        private static int GetInbound(long packed)
        {
            unchecked
            {
                return (int)(packed >> 32);
            }
        }

        private static int GetOutbound(long packed)
        {
            unchecked
            {
                return (int)packed;
            }
        }
    }
}
