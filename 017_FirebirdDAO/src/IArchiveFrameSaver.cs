/*
 * Accepts raw frames for archive saving and returns queried frames through an out array.
 */
using Gardalor.RealTimeFrameProviding;

interface IArchiveFrameSaver
{
    void ProcessFrameForArchiveSave (
        RawFrameWrapper frame);

    bool QueryFrameForArchiveSave (
        out RawFrameWrapper[] frames, bool sourceReachEndOfArchive);
}
