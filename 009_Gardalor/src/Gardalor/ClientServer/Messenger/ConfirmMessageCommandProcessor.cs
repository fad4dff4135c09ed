/*
 * A serializable client-side command carrying a message id and a receiver id. When executed, it
 * asks the execution context to confirm that message in the messenger; it declares a response but
 * returns null.
 */
using System;
using Gardalor.ClientServer.RemoteClientControl.Processors;

namespace Gardalor.ClientServer.Messenger
{
  [Serializable]
  public class ConfirmMessageCommandProcessor
    : ClientSideProcessor
  {
    public Guid MessageId { get; set; }
    public Guid ReceiverId { get; set; }
    public override bool HasResponse => true;

    protected override object ExecuteInternal(
      ClientProcessorExecContext clientProcessorExecContext
    ) {
      clientProcessorExecContext
        .ConfirmMessageInMessenger(MessageId, ReceiverId);

      return null;
    }
  }
}
