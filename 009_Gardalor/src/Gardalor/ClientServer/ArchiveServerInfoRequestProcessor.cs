/*
 * Answers an archive server info request with at most one object. _Initialize looks up the server
 * info from archive statistics and tries to add the server name from the multi-server config. It
 * then places the result in a one-item queue that the streaming base class sends. Failures in the
 * lookup or in naming are logged rather than thrown.
 */
using System;
using Gardalor.Archiving;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
	[RequestProcessorRegInfo(NeedConfig = true, NeedLicense = true, NeedAuth = true, NeedSameVersion = false)]
	class ArchiveServerInfoRequestProcessor : StreamedRequestProcessor<ArchiveServerInfoRequest, ArchiveServerInfo>
	{
		private readonly IMultiServerConfigReader _multiServerConfigReader;
		private DataQueue<ArchiveServerInfo> _queue;

		public override string ToString()
		{
			return "ArchiveServerInfoRequestProcessor";
		}

		public ArchiveServerInfoRequestProcessor(IMultiServerConfigReader multiServerConfigReader)
		{
			_multiServerConfigReader = multiServerConfigReader;
			_queue = new DataQueue<ArchiveServerInfo>(1, false, false);
			queueReader = _queue;
		}
		protected override void _Initialize(ArchiveServerInfoRequest request)
		{
			try
			{
				if (ServerContext.GetArchiveStatistics().TryGetServerInfo(true, request.ArchiveChannelType, out ArchiveServerInfo infoNew) && infoNew != null)
				{
					FillServerName(infoNew);
				}
				// This is checked separately from the lookup result, so an object returned
				// alongside a false result is still sent, without a server name.
				if (infoNew != null)
				{
					_queue.Enqueue(infoNew);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, "");
			}
		}
		private void FillServerName(ArchiveServerInfo infoNew)
		{
			try
			{
				infoNew.ServerName = _multiServerConfigReader.GetServerName(ServerContext.GetServerId());
			}
			catch (Exception exc)
			{
				Logger.LogException(exc, "");
			}
		}

		protected override void _PrepareDataForSending(ArchiveServerInfoRequest request)
		{

		}

		protected override bool _WorkDone
		{
			// When nothing was enqueued, for example after a logged exception, the work counts as
			// done at once.
			get { return _queue.Count <= 0; }
		}

		protected override void _Release()
		{
			_queue = null;
		}
	}
}
