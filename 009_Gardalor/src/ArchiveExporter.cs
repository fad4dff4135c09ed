/*
 * Turns one channel's archive interval into a temporary .mp4 and hands it back as a readable
 * stream, blocking the caller while the export session works. The constructor fixes a unique file
 * path in the system temp folder and wires the session to callbacks. ExportFile sends a request
 * naming that path, then waits on a manual-reset event that only the progress or error callback
 * sets. Those callbacks also write Result, which the caller reads when ExportFile returns null.
 * Dispose releases the session and then deletes the temp file, so any stream returned must be
 * closed first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Gardalor.ClientServer;
using Gardalor.ClientServer.RawProcessors.ArchiveExport;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.RealTimeFrameProviding;

internal class ArchiveExporter
  : IDisposable
{
  private const string TempFileExtension = ".mp4";

  private readonly IArchiveExportChannel
    _mediaConverter;
  private readonly string _tempOutFileName;
  private readonly EventWaitHandle
    _conversionFinishedEvent =
      new ManualResetEvent(false);
  private ExportResult _result;

  public ArchiveExporter(
    FrameDecodingService
      fragmentDecodingService,
    ExportUserContext channelInfo
  ) {
    _tempOutFileName =
      CreateTempFileName();
    _mediaConverter =
      new ArchiveExportSession(
        fragmentDecodingService,
        OnProgressChanged,
        OnConvertError,
        OnRepresentVideoFrame,
        OnRepertRequestStarted,
        OnReperRequestFinished,
        channelInfo);
  }

  public ExportResult Result {
    get => _result;
    private set => _result = value;
  }

  public FileStream
    ExportFile(
      ChannelExportInfo channel,
      bool withoutDeviceTime,
      DateTime from,
      DateTime to,
      double fps,
      bool isTimestamps
    ) {
    ExportArchiveRequest request =
      new ExportArchiveRequest(
        new List<ChannelExportInfo> { channel },
        withoutDeviceTime,
        from,
        to,
        ExportType.STANDARD,
        new List<string> { _tempOutFileName },
        fps,
        true,
        isTimestamps);
    // Cleared before the request so that a value left by an earlier call cannot be read as this
    // call's outcome.
    Result = ExportResult.Undefined;

    _mediaConverter
      .ExportRequestAsync(request);
    // There is no timeout: if neither OnProgressChanged nor OnConvertError fires, this call does
    // not return.
    _conversionFinishedEvent
      .WaitOne();

    if (Result ==
        ExportResult.SuccessfullyCompleted)
      return File.OpenRead(_tempOutFileName);

    return null;
  }

  public void Dispose() {
    _mediaConverter.Dispose();
    // Deletion fails while the stream from ExportFile is still open, and that failure is only
    // logged.
    TrySafeDeleteFile(_tempOutFileName);
  }

  private static void
    OnReperRequestFinished(
      Guid obj
    ) {
  }

  private static void
    OnRepertRequestStarted(
      Guid obj
    ) {
  }

  private static void
    OnRepresentVideoFrame(
      RawFrameWrapper rawFrameWrapper,
      Guid channelId,
      int fps,
      bool arg4
    ) {
  }

  private static string
    CreateTempFileName() {
    string fileName =
      Guid.NewGuid() +
      TempFileExtension;
    return Path.Combine(
      Path.GetTempPath(),
      fileName);
  }

  private static void
    TrySafeDeleteFile(
      string fileName
    ) {
    try
    {
      if (File.Exists(fileName))
        File.Delete(fileName);
    }
    catch (Exception ex)
    {
      Logger.LogException(
        ex,
        "Archive exporter: error while deleting temporary file");
    }
  }

  private void
    OnConvertError(
      ExportArchiveErrorType error
    ) {
    // An error type not listed here leaves Result as Undefined, yet the wait is still released, so
    // ExportFile returns null.
    switch (error)
    {
      case ExportArchiveErrorType.ARCHIVED_VIDEO_CONVERSION_ERROR:
        Result =
          ExportResult.ConversionError;
        break;
      case ExportArchiveErrorType.FILE_CREATION_ERROR:
        Result =
          ExportResult.FileCreationError;
        break;
      case ExportArchiveErrorType.NOT_ENOUGH_SPACE_FOR_FILE:
        Result =
          ExportResult.NotEnoughSpace;
        break;
    }

    _conversionFinishedEvent.Set();
  }

  private void
    OnProgressChanged(
      int progress
    ) {
    // Any progress report, whatever its value, counts as success and releases the wait in
    // ExportFile.
    Result =
      ExportResult.SuccessfullyCompleted;
    _conversionFinishedEvent.Set();
  }
}
