/*
 * Handles authenticated "exportarchive" requests. It reads the time range and options from the
 * query, rejects bad or empty ranges, and admits the export through a two-stage limit shared by
 * all instances. It then sends the exported .mp4 back as an attachment. Admission first adds the
 * request to a waiting list capped at MaxQueuedExports, then blocks on a semaphore that allows
 * MaxParallelExports concurrent exports, and leaves the list once a slot is taken. ArchiveExporter
 * does the export itself; its temporary file is either streamed to the response or replaced by an
 * error message naming the export result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.ClientServer.RawProcessors.ArchiveExport;
using Gardalor.RealTimeFrameProviding;

[RawRequestProcessorRegInfo(
   RequestName = "exportarchive"
  ,RequestProcessorType =
     typeof(ExportArchiveCommandProcessor)
  ,NeedAuth = true)]
internal class ExportArchiveCommandProcessor
  : AuthorizedRequestProcessor
{
  private const int MaxParallelExports = 5;
  private const int MaxQueuedExports = 5;
  private const int MaxPeriodInSeconds = 3600;
  private const int MaxFramesCount = 50000;

  private readonly IChannelsConfigReader _channelsConfigReader;
  private readonly FrameDecodingService
    _fragmentDecodingService;
  private readonly ArchiveFramesReceiverFactory
    _archiveFragmentsReceiverFabric;
  private readonly IMultiServerConfigReader
    _multiServerConfigReader;
  private readonly
    ChunkedResponseWriterFactory
    _chunkedResponseWriterFactory;

  /// <summary>
  /// Static, so the five slots are shared by every request handled in the process; each WaitOne is
  /// matched by the Release in ProcessRequest's finally block.
  /// </summary>
  private static readonly Semaphore
    _translationSemaphore =
      new Semaphore(
        MaxParallelExports,
        MaxParallelExports);

  /// <summary>
  /// Holds only requests waiting for a semaphore slot, so with five exports running and five
  /// waiting, the next request gets 503.
  /// </summary>
  private static readonly
    List<ExportArchiveCommandProcessor>
    _translations =
      new List<ExportArchiveCommandProcessor>(
        MaxParallelExports);

  private static readonly object _translationsSync = new object();

  public ExportArchiveCommandProcessor(
    RequestValidator requestValidator,
    IAuthorizator authorizator,
    IChannelsConfigReader channelsConfigReader,
    FrameDecodingService frameDecodingService,
    ArchiveFramesReceiverFactory
      archiveFramesReceiverFabric,
    IMultiServerConfigReader multiServerConfigReader,
    PlatformServicesProvider platformServicesProvider
  )
    : base(
        requestValidator,
        authorizator,
        channelsConfigReader
       )
  {
    _channelsConfigReader = channelsConfigReader;
    _fragmentDecodingService = frameDecodingService;
    _archiveFragmentsReceiverFabric =
      archiveFramesReceiverFabric;
    _multiServerConfigReader = multiServerConfigReader;
    _chunkedResponseWriterFactory =
      platformServicesProvider
        .GetStreamWriterFactory();
  }

  public override void
    ProcessRequest() {
    Log.LogInfo("ExportArchive");
    ValidateRequest();
    CheckAccess();

    if (!TryReadTimeAttributeDateTimeFromQuery(
        "fromtime",
        out DateTime fromTime
      ))
      return;
    if (!TryReadTimeAttributeDateTimeFromQuery(
        "totime",
        out DateTime toTime
      ))
      return;

    bool useTimestamps =
      ReadOptionalAttributeFromQuery(
        "usetimestamps",
        false);
    int fps = ReadOptionalAttributeFromQuery("fps", 30);
    // Sound is enabled only for the exact value "on"; any other value, or none, leaves it off.
    bool addSound =
      ReadOptionalAttributeFromQuery(
        "sound",
        "off") == "on";
    bool withoutDeviceTime =
      ReadOptionalAttributeFromQuery(
        "fromdevice",
        false);

    if (!CheckTimeIntervalAndOriginalFragmentsExisted(
        fromTime,
        toTime
      ))
      return;

    lock (_translationsSync)
    {
      // The count check and the Add happen under one lock, so two requests cannot both pass the
      // check for the last free place.
      if (_translations.Count >= MaxQueuedExports)
      {
        SendErrorMessageResponse(
          HttpStatusCode.ServiceUnavailable,
          "The export queue is full. Try later.");
        return;
      }

      _translations.Add(this);
    }

    // Blocks with no timeout until one of the parallel export slots is free.
    _translationSemaphore.WaitOne();

    lock (_translationsSync)
    {
      // Removed as soon as a slot is held, which frees a queue place for the next request.
      _translations.Remove(this);
    }

    try
    {
      DownloadArchiveFile(
        SecChannel,
        fromTime,
        toTime,
        useTimestamps,
        fps,
        addSound,
        withoutDeviceTime);
    }
    finally
    {
      _translationSemaphore.Release();
    }
  }

  private bool
    CheckTimeIntervalAndOriginalFragmentsExisted(
      DateTime fromTime,
      DateTime toTime
    ) {
    // The checks run in order: ordering, then length, then archive presence, so the costlier
    // fragment query runs only for a valid range.
    if (fromTime >= toTime)
    {
      SendErrorMessageResponse(
        HttpStatusCode.BadRequest,
        "Parameter \"totime\" must be greater than parameter \"fromtime\"");

      return false;
    }

    // Exactly 3600 seconds is allowed; 3600.5 seconds is rejected.
    if ((toTime - fromTime).TotalSeconds >
        MaxPeriodInSeconds)
    {
      SendErrorMessageResponse(
        HttpStatusCode.BadRequest,
        $"The time interval should not exceed {MaxPeriodInSeconds} seconds");

      return false;
    }

    AuthInfo authInfo = CurrentUser.GetAuthInfo();
    // Only the count matters here; up to MaxFramesCount fragments are fetched, and zero means the
    // range has no archive.
    int originalFragmentCount =
      _archiveFragmentsReceiverFabric
        .CreateFragmentsReceiver(
          authInfo
        )
        .GetOriginalFragments(
          ChannelId,
          fromTime,
          toTime,
          MaxFramesCount,
          authInfo
        )
        .Count;
    if (originalFragmentCount == 0)
    {
      SendErrorMessageResponse(
        HttpStatusCode.NotFound,
        "Archive not found");

      return false;
    }

    return true;
  }

  private void DownloadArchiveFile(
    IChannelDescription idx,
    DateTime from,
    DateTime to,
    bool isTimestamps,
    double fps,
    bool addSound,
    bool useDeviceTime
  ) {
    ArchiveFramesSource info =
      new ArchiveFramesSource(
        _archiveFragmentsReceiverFabric,
        _channelsConfigReader,
        _multiServerConfigReader,
        User);
    ChannelExportInfo exportChannel =
      new ChannelExportInfo(
        idx.Id,
        idx.Name,
        useDeviceTime,
        RotationModes.None,
        idx.DevTypeId,
        addSound);
    using (
      ArchiveExporter
      processor =
        new ArchiveExporter(
          _fragmentDecodingService,
          info))
    {
      // The inner using closes the stream before the outer one disposes the exporter, which lets
      // the exporter delete its temporary file.
      using (
        FileStream
        exportArchiveFileStream =
          processor
            .ExportFile(
              exportChannel,
              addSound,
              from,
              to,
              fps,
              isTimestamps))
      {
        if (exportArchiveFileStream != null)
        {
          // Both ends use the dd-MM-yyyy_HH:mm:ss pattern, joined by a dash, with an .mp4
          // extension.
          string fileName =
            $"{from.ToString("dd-MM-yyyy_HH:mm:ss")}-{to.ToString("dd-MM-yyyy_HH:mm:ss")}.mp4";
          SendFile(
            exportArchiveFileStream,
            fileName);
        }
        else
        {
          // Failures still answer with status 200; the body carries the ExportResult name, such as
          // ConversionError.
          SendErrorMessageResponse(
            HttpStatusCode.OK,
            processor.Result.ToString());
        }
      }
    }
  }

  private void SendFile(
    Stream fileStream,
    string fileName
  ) {
    using (
      ChunkedWriter
        binaryWriter =
          _chunkedResponseWriterFactory
            .CreateChunkedWriter(
              GetResponse().OutputStream,
              5,
              0)
    )
    {
      // Content length is taken from the whole file and chunked transfer is turned off, so these
      // headers must be set before the first write below.
      GetResponse().ContentLength64 =
        fileStream.Length;
      GetResponse().SendChunked = false;
      GetResponse().ContentType =
        "application/octet-stream";
      GetResponse().AddHeader(
        "Content-disposition",
        "attachment; filename=" +
        fileName);
      // Copies in 2 MiB blocks (2097152 = 2 × 1024 × 1024 bytes) until Read returns 0 at end of
      // file.
      byte[] buffer = new byte[2097152];
      int bytesRead;
      while ((bytesRead = fileStream.Read(
          buffer,
          0,
          buffer.Length
        ))
        > 0)
        binaryWriter.Write(buffer, 0, bytesRead, true);
    }
  }
}
