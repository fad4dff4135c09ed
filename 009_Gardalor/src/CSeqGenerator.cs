/*
 * Hands out sequence numbers from a random start below int.MaxValue, each call adding the given
 * increment to the counter.
 */
using System;

public class CSeqGenerator
{
    private uint _rtpCounter;

    public CSeqGenerator()
    {
        Random random = new Random(Guid.NewGuid().GetHashCode());
        _rtpCounter = (uint)random.Next(0, int.MaxValue);
    }

    public uint NextCSeq(int incrementParameter)
    {
        _rtpCounter += (uint)incrementParameter;
        return _rtpCounter;
    }
}
