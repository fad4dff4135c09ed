/*
 * Per-request session that forwards last-login lookups, stream opening and batch writes to the
 * credential session factory, passing itself as the session. Every forwarded call first checks
 * that the provider is not disposed and throws RtspDisposedException if it is. Dispose raises
 * Disposed, and exceptions from that step are logged, not rethrown.
 */
using System;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;
using System.Collections.ObjectModel;

class MediaSourcesProvider : IDisposable, ILastLoginProvider, IRequestSession
{
    private readonly ICredentialSessionFactory _mediaSourcesStorage;
    private bool _isDisposed;

    public event Action<IRequestSession> Disposed;

    public MediaSourcesProvider(ICredentialSessionFactory mediaSourcesStorage)
    {
        if (mediaSourcesStorage == null)
            throw new ArgumentNullException(nameof(mediaSourcesStorage));

        _mediaSourcesStorage = mediaSourcesStorage;
    }

    public void Dispose()
    {
        try
        {
            if (_isDisposed)
                return;

            // The handler is taken and cleared before it is invoked, so subscribers are released
            // and a later Dispose cannot raise the event again.
            var linkedDisposed = Disposed;
            Disposed = null;
			linkedDisposed?.Invoke(this);

            // Set only after the handlers run; if one throws, the flag stays false, but the event
            // has already been cleared.
            _isDisposed = true;
        }
        catch (Exception ex)
        {
            RtspLog.WriteExceptionInfo(ex, "SourcesProvider->Dispose");
        }
    }

    public DateTime? GetLastLogin(string shortUrl, AuthInfo authInfo)
    {
        CheckAuth();
        return _mediaSourcesStorage.GetLastLogin(shortUrl, authInfo);
    }

    MediaSource IRequestSession.OpenStream(string shortUrl, IBytesMemoryManager bytesMemoryManager, AuthInfo authInfo)
    {
		CheckAuth();
		return _mediaSourcesStorage.OpenSessionStream(this, shortUrl, bytesMemoryManager, authInfo);
	}

	IByteStreamReader IRequestSession.WriteBatch(MediaSource mediaSource, ReadOnlyCollection<RtpTrackInfo> tracks, IBytesMemoryManager bytesMemoryManager)
	{
		CheckAuth();
		return _mediaSourcesStorage.WriteBatch(this, mediaSource, tracks, bytesMemoryManager);
	}

    private void CheckAuth()
    {
        if (_isDisposed)
            throw new RtspDisposedException("SourcesProvider");
    }
}
