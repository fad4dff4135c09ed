/// <summary>
/// Accepts single raw frames and hands back frame arrays through a try-style query.
/// </summary>
internal interface IArchiveFrameSink
{
	void ProcessFrameForArchiveSave(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame);

	bool QueryFrameForArchiveSave(out Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames, bool sourceReachEndOfArchive);
}
