/*
 * A static wrapper that creates one logger named "OnvifServerErrors" on first use and forwards
 * exceptions, info messages and info-level exceptions to it unchanged.
 */
using System;
using Gardalor;

internal static class
OnvifLog {
  private
  static readonly IMcLogger
    _logger = Logger
      .CreateLogger(
        "OnvifServerErrors");

  public static void
  LogException(
    Exception exception,
    string
    message
  ) {
    _logger
      .LogException(
        exception,
        message);
  }

  public static void
  LogInfoMessage(
    string
    message
  ) {
    _logger
      .LogInfo(message);
  }

  public static
  void
    LogInfoException(
      Exception exception,
      string
      message
    ) {
    _logger
      .LogInfoException(
        exception,
        message);
  }
}
