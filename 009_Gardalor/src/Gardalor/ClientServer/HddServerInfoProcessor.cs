/*
 * Reports HDD and archive health over the raw "hddstatus" request. HddStatusRequestProcessor
 * gathers a ServerInfo snapshot from its four injected services. ConvertToServerInfo reduces that
 * snapshot to the serializable HddServerInfo and ArchiveErrors shapes. ProcessRequest serializes
 * the result in the format ResponseSerializer picks from the request parameters and headers, and
 * writes it as UTF-8 with an exact content length.
 */
using System;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;

namespace Gardalor.ClientServer
{
	[Serializable]
	public sealed class ArchiveErrors
	{
		public bool? ErrorDb { get; set; }
		public bool? ErrorFrameSaving { get; set; }
		public bool? ErrorAllDrives { get; set; }
		public bool? ErrorFramesShrinked { get; set; }
		public bool? BadSmartStatus { get; set; }
	}

	[Serializable]
	public sealed class HddServerInfo
	{
		public string ServerState { get; set; }
		public long ArchiveSizeMb { get; set; }
		public double ArchiveWriteSpeedMBps { get; set; }
		public double ArchiveDepthDays { get; set; }
		public bool IsArchiveOverload { get; set; }
		public ArchiveErrors ArchiveErrors { get; set; }
	}
}

[RawRequestProcessorRegInfo(RequestName = "hddstatus", NeedAuth = true, RequestProcessorType = typeof(HddStatusRequestProcessor))]

class HddStatusRequestProcessor : RequestProcessorBase
{
	private readonly ISingleServerConfigReader _serverConfigReader;
	private readonly IStatusProbe _serverStatusService;
	private readonly IServerReserving _serverReserving;
	private readonly PlatformServicesProvider _platformServicesProvider;

	/// <summary>
	/// Every dependency is required; a null argument throws ArgumentNullException before any field
	/// is set.
	/// </summary>
	public HddStatusRequestProcessor(ISingleServerConfigReader serverConfigReader, IStatusProbe serverStatusService, IServerReserving serverReserving, PlatformServicesProvider platformServicesProvider)
	{
		if (serverConfigReader == null)
		{
			throw new ArgumentNullException("serverConfigReader");
		}
		if (serverStatusService == null)
		{
			throw new ArgumentNullException("serverStatusService");
		}
		if (serverReserving == null)
		{
			throw new ArgumentNullException("serverReserving");
		}
		if (platformServicesProvider == null)
		{
			throw new ArgumentNullException("platformServicesProvider");
		}
		_serverConfigReader = serverConfigReader;
		_serverStatusService = serverStatusService;
		_serverReserving = serverReserving;
		_platformServicesProvider = platformServicesProvider;
	}

	public override void ProcessRequest()
	{
		ProcessingResult.TrySetSuccessSafe("HddStatus");
		HddServerInfo info = ConvertToServerInfo(ServerInfoProvider2.Get(_serverConfigReader, _serverStatusService, _serverReserving, _platformServicesProvider));

		ResponseSerializer serializer = ResponseSerializer.Create(GetRequestParameters(), GetRequest().Headers, false);
		string content = serializer.Serialize(info);
		// ContentLength64 is set from the byte count, not the string length, because UTF-8 may use
		// several bytes per character.
		byte[] buf = System.Text.Encoding.UTF8.GetBytes(content);
		GetResponse().ContentType = serializer.ContentType;
		GetResponse().ContentLength64 = buf.Length;
		GetResponse().OutputStream.Write(buf, 0, buf.Length);
	}

	private static HddServerInfo ConvertToServerInfo(ServerInfo info)
	{
		// Inverts the SMART check, so true means a bad status; shrinking is flagged whenever the
		// global ShrinkedFramesCount is above zero.
		bool? badSmartStatus = !SmartStatusChecker.CheckSmartStatus(info);

		bool framesShrinked = FramesShrinkingState.ShrinkedFramesCount > 0;

		ArchiveErrors archiveErrors = new ArchiveErrors
			{
				ErrorDb = info.IsErrorInDbSaving,
				ErrorFrameSaving = info.IsErrorInFramesSaving,
				ErrorAllDrives = info.IsErrorInAllDrivesCorrupted,
				ErrorFramesShrinked = framesShrinked,
				BadSmartStatus = badSmartStatus
			};
		var isArchiveOverload = info.SubSystemStates.ArchiveOverload;

		var daysSinceLatestRecord = (DateTime.UtcNow - info.ServerLatestRecordTime).TotalDays;

		// A latest record time of DateTime.MinValue means there is no record and gives 0 days;
		// otherwise the value is the time elapsed since that record, so a record 36 hours old
		// gives 1.5.
		var archiveDepthDays = info.ServerLatestRecordTime == DateTime.MinValue ? 0d : daysSinceLatestRecord;

		// Converts bytes per second to MiB per second, so 5,242,880 B/s gives 5.0.
		var writeSpeedMBps = info.ArchiveWriteBytesPerSecond / 1024d / 1024d;

		HddServerInfo hddInfo = new HddServerInfo
			{
				ServerState = info.ServerState.ToString(),
				ArchiveSizeMb = info.TotalArchiveSizeInMb,
				ArchiveWriteSpeedMBps = writeSpeedMBps,
				ArchiveDepthDays = archiveDepthDays,
				ArchiveErrors = archiveErrors,
				IsArchiveOverload = isArchiveOverload
			};
		return hddInfo;
	}
}
