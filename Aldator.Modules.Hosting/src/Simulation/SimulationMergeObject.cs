/*
 * Carries one host's step-synchronization record between hosts as a fixed binary frame. Serialize
 * and Deserialize must list the fields in the same order and widths: two 8-byte times followed by
 * eight 4-byte fields, 48 bytes in all. The counters and MinNextTime stay settable after
 * construction, while the other fields are fixed once built.
 */
namespace Aldator.Modules.Hosting.Simulation;

public class SimulationMergeObject
{
    public SimulationMergeObject(ulong curSimTime, ulong minNextTime, uint numIgwDone, SimulationMergeObjectFlags flags,
        uint totIgs, uint numHosts, uint code, uint reserved, uint numInbound, uint numOutbound)
    {
        this.CurSimTime = curSimTime;
        this.MinNextTime = minNextTime;
        this.NumIgwDone= numIgwDone;
        this.Flags = flags;
        this.TotIgs = totIgs;
        this.NumHosts = numHosts;
        this.Code = code;
        this.Reserved = reserved;
        this.NumInbound = numInbound;
        this.NumOutbound = numOutbound;
    }

    public ulong CurSimTime { get; private set; }
    public ulong MinNextTime { get; set; }
    public uint NumIgwDone { get; set; }
    /// <summary>
    /// Sent as a uint on the wire, and the casts on both sides keep any bit pattern across a round
    /// trip.
    /// </summary>
    public SimulationMergeObjectFlags Flags { get; set; }
    public uint TotIgs { get; private set; }
    public uint NumHosts { get; private set; }
    public uint Code { get; private set; }
    public uint Reserved { get; private set; }
    public uint NumInbound { get; set; }
    public uint NumOutbound { get; set; }

    public static void Serialize(SimulationMergeObject obj, Stream stream)
    {
        // leaveOpen keeps the caller's stream usable after the writer is disposed. BinaryWriter
        // writes little-endian, and the ASCII encoding has no effect since no strings are written.
        using var writer = new BinaryWriter(stream, System.Text.Encoding.ASCII, leaveOpen: true);
        writer.Write(obj.CurSimTime);
        writer.Write(obj.MinNextTime);
        writer.Write(obj.NumIgwDone);
        writer.Write((uint)obj.Flags);
        writer.Write(obj.TotIgs);
        writer.Write(obj.NumHosts);
        writer.Write(obj.Code);
        writer.Write(obj.Reserved);
        writer.Write(obj.NumInbound);
        writer.Write(obj.NumOutbound);
    }

    public static SimulationMergeObject Deserialize(Stream stream)
    {
        // Fewer than 48 remaining bytes makes a read throw EndOfStreamException, so no partial
        // object is returned.
        using var reader = new BinaryReader(stream, System.Text.Encoding.ASCII, leaveOpen: true);
        var curSimTime = reader.ReadUInt64();
        var minNextTime = reader.ReadUInt64();
        var numIgwDone = reader.ReadUInt32();
        var flags = (SimulationMergeObjectFlags)reader.ReadUInt32();
        var totIgs = reader.ReadUInt32();
        var numHosts = reader.ReadUInt32();
        var code = reader.ReadUInt32();
        var reserved = reader.ReadUInt32();
        var numInbound = reader.ReadUInt32();
        var numOutbound = reader.ReadUInt32();
        return new SimulationMergeObject(curSimTime, minNextTime, numIgwDone, flags,
                                    totIgs, numHosts, code, reserved, numInbound, numOutbound);
    }

    public override string ToString()
    {
        // Only the time fields, NumIgwDone and the flags are printed; the remaining fields stay
        // out of the text.
        return $"CurSimTime:{this.CurSimTime}, MinNextTime:{this.MinNextTime}, NumIgwDone:{this.NumIgwDone}," +
                                    $" Flags:{this.Flags}";
    }
}
