/*
 * Handles one RTSP connection's requests in sequence. HandleRequest reads the authorization header
 * and command type from the raw text, then dispatches to one handler per command. Each handler
 * parses its request, checks the CSeq and returns a ResponseDecision holding the response and what
 * the caller should do next. State persists across calls: the last CSeq, a session id made on the
 * first SETUP, the source chosen by SETUP and the tracks configured on it. PLAY depends on that
 * state, so tracks are expected to be SETUP before PLAY, and TEARDOWN asks the caller to end the
 * session.
 */
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;
using Gardalor.ClientServer.Rtsp.Requests;
using Gardalor.ClientServer.Rtsp.Responses;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Action = Gardalor.ClientServer.Rtsp.Responses.Action;

internal class RtspRequestHandler
{
  private readonly PlaybackRangeBuilder _query;
  private readonly IBytesMemoryManager _memoryManager;
  private readonly IRequestSession _device;

  /// <summary>
  /// Last accepted CSeq; null until the first request, which may carry any value.
  /// </summary>
  private int? _seqIn;
  /// <summary>
  /// Null until the first SETUP; every later SETUP reuses it and PLAY must present it.
  /// </summary>
  private int? _sessionId;
  /// <summary>
  /// Source the configured tracks belong to; set by the first SETUP, and PLAY may replace it with
  /// the source its URL opens.
  /// </summary>
  private MediaSource _selConfiguredTracks;
  /// <summary>
  /// Holds at most one entry per track name, because a repeated SETUP of a track replaces its
  /// entry.
  /// </summary>
  private readonly List<RtpTrackInfo> _configuredTracks = new List<RtpTrackInfo>();

  #region RtspRequestHandler(...)
  public RtspRequestHandler(IBytesMemoryManager memoryManager, IRequestSession device)
  {
    Debug.Assert(memoryManager != null);
    Debug.Assert(device != null);

    _memoryManager = memoryManager;
    _device = device;

    _query = new PlaybackRangeBuilder(_device);
  }
  #endregion

  /// <summary>
  /// Only authorization and bad-request failures become responses here, a 401 and a 400 built with
  /// the last accepted CSeq; an unknown command or any other RtspException goes up to the caller.
  /// </summary>
  public ResponseDecision HandleRequest(string text)
  {
    var authInfo = AuthorizationHeaderParser.Parse(text);
    var cmd = RtspRequest.GetCommandType(text);

    try
    {
      switch (cmd)
      {
        case CommandTypes.GetParameter:
          return OnGetParameter(text, authInfo);
        case CommandTypes.Options:
          return OnOptions(text);
        case CommandTypes.Describe:
          return OnDescribe(text, authInfo);
        case CommandTypes.Setup:
          return OnSetup(text, authInfo);
        case CommandTypes.Play:
          return OnPlay(text, authInfo);
        case CommandTypes.Teardown:
          return OnTeardown(text);
        default:
          throw new RtspException("Can't parse unexpected command : " + text);
      }
    }
    catch (RtspAuthorizationException)
    {
      return new ResponseDecision(new UnauthorizedResponse(_seqIn.Value), HandlingResult.ClientUnauthorized, Action.None, null);
    }
    catch (RtspBadRequestException e)
    {
      RtspLog.WriteExceptionInfo(e, string.Empty);

      return new ResponseDecision(new BadRequestResponse(_seqIn.Value), HandlingResult.Ok, Action.None, null);
    }
  }


  #region OnOptions(...)
  private ResponseDecision OnOptions(string text)
  {
    var parsedOptions = OptionsRequest.Parse(text);
    if (parsedOptions == null) throw new RtspException("Can't parse Options command");
    if (!CheckAndSetCSeq(parsedOptions, ref _seqIn)) throw new RtspException("Can't parse Options command: Incorrect CSeq");

    return new ResponseDecision(parsedOptions.CreateResponse(), HandlingResult.Ok, Action.None, null);
  }
  #endregion

  private ResponseDecision OnGetParameter(string text, AuthInfo authInfo)
  {
    GetParameterRequest getParameter;
    if (!GetParameterRequest.TryParse(text, out getParameter))
      throw new RtspException("Could't parse GET_PARAMETER command.");

    if (!CheckAndSetCSeq(getParameter, ref _seqIn)) throw new RtspException("Incorrect CSeq.");

    // The parameter lines from the request body are answered by the PlaybackRangeBuilder for the
    // request URL and the client's credentials.
    NameValueCollection responseparams = _query.GetParameters(getParameter.BodyLines, getParameter.Url, authInfo);
    return new ResponseDecision(getParameter.CreateResponse(responseparams), HandlingResult.Ok, Action.None, null);
  }

  #region OnDescribe(...)
  private ResponseDecision OnDescribe(string text, AuthInfo authInfo)
  {
    var parsedDescribe = DescribeRequest.Parse(text);
    if (parsedDescribe == null) throw new RtspException("Can't parse Describe command.");
    if (!CheckAndSetCSeq(parsedDescribe, ref _seqIn)) throw new RtspException("Can't parse Describe command: Incorrect CSeq.");

    // The stream is opened to check that the URL names a source and to describe that source in the
    // response.
    var source = _device.OpenStream(parsedDescribe.Url, _memoryManager, authInfo);
    if (source == null) throw new RtspException("Can't parse Describe command: Source not found.");

    return new ResponseDecision(parsedDescribe.CreateResponse(parsedDescribe.Url, source), HandlingResult.Ok, Action.None, null);
  }
  #endregion

  #region OnSetup(...)
  private ResponseDecision OnSetup(string text, AuthInfo authInfo)
  {
    var parsedSetup = SetupRequest.Parse(text);
    if (parsedSetup == null) throw new RtspException("Can't parse Setup command.");
    if (!CheckAndSetCSeq(parsedSetup, ref _seqIn)) throw new RtspException("Can't parse Setup command: Incorrect CSeq.");

    var source = _device.OpenStream(parsedSetup.BaseUrl, _memoryManager, authInfo);
    if (source == null) throw new RtspException("Can't parse Setup command: Source not found.");
    var track = source.Tracks.FirstOrDefault(t => t.TrackName == parsedSetup.TrackName);
    if (track == null) throw new RtspException("Can't parse Setup command: Track not found.");

    // All tracks of a session must come from one source, so a SETUP on a different source after
    // the first is rejected.
    if (_selConfiguredTracks != null && _selConfiguredTracks != source) throw new RtspException("Can't parse Setup command: Incorrect source.");
    _selConfiguredTracks = source;

    if (!_sessionId.HasValue)
    {
      // The generator is seeded from a fresh Guid so that sessions created close together in time
      // do not get the same id.
      var random = new Random(Guid.NewGuid().GetHashCode());
      _sessionId = random.Next();
    }

    // The interleaved channel pair from the request is stored with the track and echoed back in
    // the response.
    var newConfiguredTrack = new RtpTrackInfo(track, parsedSetup.InterleavedStart, parsedSetup.InterleavedEnd);
    var existsConfiguredTrack = _configuredTracks.Find(ct => ct.Track.TrackName == parsedSetup.TrackName);
    if (existsConfiguredTrack != null) _configuredTracks.Remove(existsConfiguredTrack);
    _configuredTracks.Add(newConfiguredTrack);

    return new ResponseDecision(parsedSetup.CreateResponse(_sessionId.Value, parsedSetup.InterleavedStart, parsedSetup.InterleavedEnd), HandlingResult.Ok, Action.None, null);
  }
  #endregion

  #region ONTeardown(...)
  private ResponseDecision OnTeardown(string text)
  {
    var parsedTeardown = TeardownRequest.Parse(text);
    if (parsedTeardown == null) throw new RtspException("Can't parse Teardown command");
    if (!CheckAndSetCSeq(parsedTeardown, ref _seqIn)) throw new RtspException("Can't parse Teardown command: Incorrect CSeq.");

    // The handler's state is left as it is; ending the session is left to the caller through
    // TerminateSession.
    return new ResponseDecision(parsedTeardown.CreateResponse(), HandlingResult.Ok, Action.TerminateSession, null);
  }
  #endregion

  #region OnPlay(...)
  private ResponseDecision OnPlay(string text, AuthInfo authInfo)
  {
    var play = PlayRequest.Parse(text);
    if (play == null) throw new RtspException("Can't parse Play command");
    if (!CheckAndSetCSeq(play, ref _seqIn)) throw new RtspException("Can't parse Play command: Incorrect CSeq.");

    // A client sends PLAY to the Content-Base of DESCRIBE, the URL with "/" after it: its channel is found on the URL
    // without it, as SETUP finds it on the URL without its track.
    var url = play.Url.TrimEnd('/');
    var source = _device.OpenStream(url, _memoryManager, authInfo);
    if (source == null) throw new RtspException("Can't parse Play command: Source not found.");

    // PLAY is refused before any SETUP, or when its Session header differs from the id SETUP
    // returned.
    if (!_sessionId.HasValue || _sessionId.Value != play.Session) throw new RtspException("Can't parse Play command: Incorrect Session.");

    if (_selConfiguredTracks == null || _selConfiguredTracks != source)
      _selConfiguredTracks = source;

    var tracks = _configuredTracks.Select(configured => configured.Track).ToList();
    // WriteBatch receives the source and all configured tracks with their interleaved channels.
    // Its result supplies each track's RTP timestamp and sequence number for RTP-Info, and is
    // passed to the caller to start sending frames.
    var rtpStreams = _device.WriteBatch(_selConfiguredTracks, new ReadOnlyCollection<RtpTrackInfo>(_configuredTracks), _memoryManager);

    var trackInfo = new List<PlayResponse.RtpInfo>();
    foreach (var track in tracks)
    {
      var timestamp = rtpStreams.ReadUInt32(track);
      var sequenceNumber = rtpStreams.ReadUInt16(track);
      var ti = new PlayResponse.RtpInfo(track, timestamp, sequenceNumber);
      trackInfo.Add(ti);
    }
    // The Range for the response comes from the device, for the trimmed URL and the client's
    // credentials.
    var range = _device.GetLastLogin(url, authInfo);
    var responseText = play.CreateResponse(trackInfo, range);

    RtspLog.WriteDebug("RTSP");
    
    return new ResponseDecision(responseText, HandlingResult.Ok, Action.StartFramesSending, rtpStreams);
  }

  #endregion

  #region CheckAndSetCSeq(...)
  /// <summary>
  /// Accepts any CSeq on the first request, then only the previous value plus one. With 3 stored, 4
  /// is accepted and stored, while 5 or 3 returns false and leaves 3; the caller then throws.
  /// </summary>
  private bool CheckAndSetCSeq(SequencedRequest request, ref int? prevCSeq)
  {
    if (prevCSeq.HasValue && request.CSeq != prevCSeq.Value + 1) return false;
    prevCSeq = request.CSeq;
    return true;
  }
  #endregion
}
