/*
 * A serializable client-side command carrying one Message. When executed, it asks the execution
 * context to add that message to the messenger; it declares a response but returns null.
 */
using System;
using Gardalor.ClientServer.RemoteClientControl.Processors;

namespace Gardalor.ClientServer.Messenger
{
  [Serializable]
  public class SendMessageCommandProcessor
    : ClientSideProcessor
  {
    public Message Message { get; set; }
    public override bool HasResponse => true;

    protected override object ExecuteInternal(
      ClientProcessorExecContext clientProcessorExecContext
    ) {
      clientProcessorExecContext
        .AddNewMessageToMessenger(Message);

      return null;
    }
  }
}
