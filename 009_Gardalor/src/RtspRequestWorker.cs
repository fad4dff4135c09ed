/*
 * Runs one RTSP client connection on its own below-normal-priority thread. Start launches
 * RunRequest, which checks the antiflood ban, builds an RtspSession and runs it until it returns
 * or throws. RequestFinished is raised when the run ends, or from Start when starting fails.
 * Dispose marks the worker disposed and disposes the session. Errors caught after that are no
 * longer logged.
 */
using System;
using System.IO;
using System.Threading;
using Gardalor.ClientServer.Rtsp.Exceptions;
using Gardalor.Util;

internal class RtspRequestWorker : IDisposable
{
	private readonly RtspRequestParams _requestParams;
	private RtspSession _session;
	private volatile bool _disposed;

	public event Action<RtspRequestWorker> RequestFinished;

	public RtspRequestWorker(RtspRequestParams requestParams)
	{
		if (requestParams == null)
		{
			throw new ArgumentNullException("rtspRequestParams");
		}
		_requestParams = requestParams;
	}

	public void Start()
	{
		// If the worker is already disposed or the thread cannot start, RunRequest never runs, so
		// the finished event is raised here before rethrowing and listeners still see the end.
		try
		{
			CheckNotDisposed();
			ThreadUtils.StartThread(RunRequest, "RtspRequest: " + _requestParams.NetClient.RemoteAddress, ThreadPriority.BelowNormal);
		}
		catch (Exception)
		{
			OnRequestFinished();
			throw;
		}
	}

	private void CheckNotDisposed()
	{
		if (_disposed)
		{
			throw new ObjectDisposedException("RtspRequest");
		}
	}

	private void RunRequest()
	{
		try
		{
			try
			{
				try
				{
					RtspLog.WriteInfo("+++Request started");
					if (_requestParams.Antiflood.IsBanned(_requestParams.NetClient.RemoteAddress))
					{
						RtspLog.WriteDebug("Antiflood ban.");
						return;
					}
					_session = new RtspSession(_requestParams);
					_session.Run();
				}
				catch (RtspTimeoutException ex)
				{
					// Each handler logs only while the worker is not disposed, so errors raised
					// after Dispose are dropped silently.
					if (!_disposed)
					{
						RtspLog.WriteExceptionDebug(ex, "Rtsp Request (2)");
					}
				}
				catch (RtspDisposedException ex)
				{
					if (!_disposed)
					{
						RtspLog.WriteExceptionDebug(ex, "Rtsp Request (4)");
					}
				}
				catch (IOException ex)
				{
					if (!_disposed)
					{
						RtspLog.WriteExceptionDebug(ex, "Rtsp Request (5)");
					}
				}
				catch (Exception ex)
				{
					if (!_disposed)
					{
						RtspLog.WriteExceptionInfo(ex, "Rtsp Request (6)");
					}
				}
			}
			finally
			{
				OnRequestFinished();
			}
		}
		catch (Exception ex)
		{
			RtspLog.WriteExceptionInfo(ex, "Rtsp Request (7)");
		}
	}

	private void OnRequestFinished()
	{
		RtspLog.WriteInfo("---Request finished");
		Action<RtspRequestWorker> handler = RequestFinished;
		if (handler != null)
		{
			handler(this);
		}
	}

	public void Dispose()
	{
		if (_disposed)
		{
			return;
		}
		_disposed = true;
		// C# allows using on a null reference, so this works even if Dispose comes before
		// RunRequest has created the session.
		using (_session)
		{
		}
	}
}
