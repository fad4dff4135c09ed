/*
 * Disposable source of media frames with a read status and a settable timeout.
 */
using Basic.Parsing.ContentLevel;
using System;
public interface IFrameReader : IDisposable
{
	ReadFrameStatus ReadFrame(out MediaFrame frame);
	void SetTimeout(TimeSpan timeout);
}
