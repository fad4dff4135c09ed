// File options
#pragma warning disable 1591 // Fields not documented warning

using System;
using System.Net;
using System.Web;
using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// Processes a request to update the server with an update file taken from another server.
/// </summary>
[RawRequestProcessorRegInfo(RequestName = "update_server", RequestProcessorType = typeof(UpdateServerRequestProcessor), NeedAuth = true)]
class UpdateServerRequestProcessor : RequestProcessorBase
{
  /// <summary>
  /// Set from the request's filename parameter on each ProcessRequest call.
  /// </summary>
  private string _fileName = null;
  private readonly ServerUpdater _serverUpdater;
  public UpdateServerRequestProcessor()
  {
    _serverUpdater = new ServerUpdater();
  }

  /// <summary>
  /// Executes update server query and exits the application when the update succeeds.
  /// </summary>
  public override void ProcessRequest()
  {
    const string loggerName = "Upgrade";
    Logger.
      ConfigureLogger(loggerName, "[%date]%n%message%n%n");
    IMcLogger logger =
      Logger.
        CreateLogger(loggerName);

    _fileName =
      GetContext().Request.QueryString["filename"];
    // Rejects empty names, names holding a backslash, '?', '/', ',' or '%', and names starting
    // with '.'. Substring runs only after the empty check passes, so at least one character
    // exists. Rejected requests get 400 and stop here.
    if (string.IsNullOrEmpty(_fileName) ||
      _fileName.Contains(@"\") || 
      _fileName.Contains(@"?") || 
      _fileName.Contains(@"/") || 
      _fileName.Contains(@",") || 
      _fileName.Contains(@"%") || 
      _fileName.Substring(0, 1) == @".")
    {
      logger.LogError("Недопустимые символы в имени загружаемого файла");
      GetContext().Response.StatusCode = (int)HttpStatusCode.BadRequest;
      return;
    }

    // int.Parse runs before the try block, so a missing or non-numeric serverPort throws out of
    // this method and never reaches the 500 handler.
    var connectionInfo =
      new ServerConnectionInfo
      {
        ServerIp =
          GetContext().Request.QueryString["serverIp"],
        ServerPort =
          int.Parse(GetContext().Request.QueryString["serverPort"])
      };
    // The caller's user name is copied onto the target server's credentials.
    connectionInfo.GetCredentials().UserName = GetCredentials().UserName;

    try
    {
      _serverUpdater.
        UpdateServer(connectionInfo, _fileName);

      // Status 200 is set before ApplicationLifetime.Exit2 is called. An exception from the update
      // goes to the catch, which logs it and returns 500.
      GetContext().Response.StatusCode = (int)HttpStatusCode.OK;
      ApplicationLifetime.
        Exit2(0);
    }
    catch (Exception ex)
    {
      logger.LogException(ex, "Не удалось обновить приложение.\r\n");
      GetContext().Response.StatusCode = (int)HttpStatusCode.InternalServerError;
    }
  }
}
