/*
 * Accepts raw frames for archive saving and, when queried, returns frames through an out array.
 */
using Gardalor.RealTimeFrameProviding;

internal interface IArchiveFrameSaver
    {
        void ProcessFrameForArchiveSave(RawFrameWrapper frame);

        bool QueryFrameForArchiveSave
        (
            out RawFrameWrapper[] frames
            , bool sourceReachEndOfArchive
        );
    }
