using System;
using System.Xml.Serialization;

namespace Gardalor.ClientServer.RawProcessors.ExternalCommands
{
  /// <summary>
  /// Represents response for any external http comands. Used for serialization.
  /// </summary>
  [Serializable]
  public class Response
  {
    /// <summary>
    /// Processing result code.
    /// </summary>
    public int Code { get; set; }
    /// <summary>
    /// Processing result message.
    /// </summary>
    public string Message { get; set; }
  }
}
