/*
 * Serves the raw "specialarchiveevents" request. It reads a time window, a required event id and
 * an optional channel id, searches the archive for special events of that type, and writes them as
 * one JSON array over a chunked UTF-8 response. Parameter parsing fills instance fields that
 * BuildSearchParams later reads, so TryGetRequestParams must run before Find. When no channel id
 * is given, every channel the archive events reader reports is searched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

[RawRequestProcessorRegInfo(NeedAuth = true, RequestName = "specialarchiveevents", RequestProcessorType = typeof(SpecialArchiveEventsRequestProcessor))]

class SpecialArchiveEventsRequestProcessor : AuthorizedRequestProcessor
{
	private const int MaxEventsCount = 1000;
	private const string EmptyJsonArray = "[]";
	private readonly ArchiveEventSerializer _eventConverter;
	private DateTime _startTime;
	private DateTime _endTime;
	private readonly ArchiveEventsReaderFactory _archiveEventsReaderFactory;
	private Guid _eventId = Guid.Empty;
	private Guid _channelId = Guid.Empty;

	public SpecialArchiveEventsRequestProcessor(RequestValidator requestValidator, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader, ArchiveEventsReaderFactory archiveEventsReaderFactory)
		: base(requestValidator, authorizator, channelsConfigReader)
	{
		_eventConverter = new ArchiveEventSerializer(channelsConfigReader);
		_archiveEventsReaderFactory = archiveEventsReaderFactory;
	}

	protected override void ConfigureResponse()
	{
		GetResponse().SendChunked = true;
		GetResponse().KeepAlive = false;
		GetResponse().ContentType = "application/json";
		GetResponse().ContentEncoding = System.Text.Encoding.UTF8;
		GetResponse().AddHeader("Access-Control-Allow-Origin", "*");

		SetStandardTimeWindowsHeaders();
	}

	public override void ProcessRequest()
	{
		ProcessingResult.TrySetSuccessSafe("SpecialArchiveEvents");
		// The request body is never read, so the input stream is closed before the parameters are
		// parsed.
		GetRequest().InputStream.Close();

		// On failure the method simply returns; of the checks shown here, only a missing or
		// invalid eventid sets a result message.
		if (!TryGetRequestParams())
		{
			return;
		}

		var archiveEventsReader = _archiveEventsReaderFactory.GetArchiveEventsReader();

		// A channelid that is absent, unparseable or all-zero leaves _channelId empty, so all
		// channels are searched.
		Guid[] channelsArray = _channelId != Guid.Empty
			? new[] { _channelId }
			: archiveEventsReader.GetChannels(null).Select(t => t.Id).ToArray();

		string outString = string.Empty;

		outString = Find(channelsArray, archiveEventsReader, outString);

		// Find returns a comma-joined list of rows, so the list is wrapped in brackets here, and
		// no matching events gives "[]".
		if (string.IsNullOrEmpty(outString))
		{
			outString = EmptyJsonArray;
		}
		else
		{
			outString = "[" + outString + "]";
		}

		using (StreamWriter writer =
			new StreamWriter(GetResponse().OutputStream, System.Text.Encoding.UTF8) { AutoFlush = true })
		{
			writer.Write(outString);
		}
	}

	private bool TryGetRequestParams()
	{
		if (!ValidateBaseParams())
		{
			return false;
		}

		if (!TryGetDateTimeFromRequest("starttime", out _startTime))
		{
			return false;
		}

		if (!TryGetDateTimeFromRequest("endtime", out _endTime))
		{
			return false;
		}

		if (!TryGetGuidFromRequest("eventid", out _eventId))
		{
			TrySetResult("eventid is required");
			return false;
		}

		// channelid is optional, so a failure to parse it is ignored.
		TryGetGuidFromRequest("channelid", out _channelId);

		return true;
	}

	private bool TryGetGuidFromRequest(string parameterName, out Guid guid)
	{
		// Set first so the out value is empty when the parameter is missing.
		guid = Guid.Empty;
		if (!GetRequestParameters().ContainsKey(parameterName))
		{
			return false;
		}
		return Guid.TryParse(GetRequestParameters()[parameterName], out guid);
	}

	private SpecialEventsSearchParams BuildSearchParams(IEnumerable<Guid> channels, Guid eventId)
	{
		SelectedItemsStrict<Guid> channelsSelection = SelectedItemsStrict<Guid>.CreateStrictSelective(channels);
		Guid eventType = eventId;

		// Limits the search to the given channels and a single event type, includes every
		// category, and uses the window parsed from starttime and endtime.
		var searchParams = new SpecialEventsSearchParams(
			channelsSelection,
			eventType,
			SelectedItems<EventCategories>.CreateAll(),
			_startTime,
			_endTime,
			true,
			0,
			MaxEventsCount,
			null,
			null);

		return searchParams;
	}

	private string Find(IEnumerable<Guid> allChannels, IArchiveEventsReader archiveEventsReader, string outString)
	{
		var searchParams = BuildSearchParams(allChannels, _eventId);
		FindSpecialEventsResult result = archiveEventsReader.FindSpecialEvents(searchParams);

		outString = ConvertEventsToReadableString(result, outString);
		return outString;
	}

	private string ConvertEventsToReadableString(FindSpecialEventsResult result, string outString)
	{
		foreach (IArchiveEvent ev in result.Events)
		{
			// Events whose raw type is not a special event type are dropped, even though the
			// search returned them.
			if (!EventTypeChecker.IsSpecialEventType(ev.RawEvent.GetType()))
			{
				continue;
			}

			// The catalog description is looked up by the GUID of the raw event's runtime type.
			EventDescription eventDescription = AnalyticsRegistry.GetEventCatalog().EventDescriptions[ev.RawEvent.GetType().GUID];
			EventEnvelope convertResult = new EventEnvelope(ev.RawEvent, ev.ChannelId, ev.EventCategory, null, eventDescription);
			string row = _eventConverter.SerializeEvent(convertResult);
			// Rows are appended in result order, separated by commas.
			outString += (outString.Length > 0 ? "," : string.Empty) + row;
		}
		return outString;
	}
}
