/*
 * Raw frames are handed in one at a time for archiving and queried back as an array.
 */
using Gardalor.RealTimeFrameProviding;

internal interface IArchiveFrameSaver
{
    void ProcessFrameForArchiveSave(RawFrameWrapper frame);
    bool QueryFrameForArchiveSave(out RawFrameWrapper[] frames, bool sourceReachEndOfArchive);
}
