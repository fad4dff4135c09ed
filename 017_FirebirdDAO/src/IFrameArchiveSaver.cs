using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Frames are queued for saving and taken out by QueryFrameForArchiveSave.
/// </summary>
internal interface IFrameArchiveSaver
{
    void ProcessFrameForArchiveSave( RawFrameWrapper frame );

    //
    // Summary:
    //     проверяет наличие кадра для сохранения в архив
    bool QueryFrameForArchiveSave( out RawFrameWrapper[] frames, bool sourceReachEndOfArchive );
}
