using System;
using Gardalor.ClientServer.Messenger;

namespace Gardalor.ClientServer.RemoteClientControl.Processors
{
    /// <summary>
    /// A command that the server sends to a client program (a monitor) and that runs there, against the client's
    /// own context. HasResponse says whether the server waits for the command's result.
    /// </summary>
    [Serializable]
    public abstract class ClientSideProcessor
    {
        /// <summary>The client program (monitor) that runs the command.</summary>
        public Guid MonitorId { get; set; }

        public virtual bool HasResponse
        {
            get { return false; }
        }

        public object Execute(ClientProcessorExecContext clientProcessorExecContext)
        {
            return ExecuteInternal(clientProcessorExecContext);
        }

        protected abstract object ExecuteInternal(ClientProcessorExecContext clientProcessorExecContext);
    }

    /// <summary>What a client program offers to the commands that the server sends it.</summary>
    public interface ClientProcessorExecContext
    {
        /// <summary>Shows a new message in the client's messenger.</summary>
        void AddNewMessageToMessenger(Message message);

        /// <summary>Marks a message as confirmed by one of its receivers.</summary>
        void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);
    }
}

namespace Gardalor.ClientServer.Messenger
{
    /// <summary>A messenger message between the users of the client programs.</summary>
    [Serializable]
    public class Message
    {
        public Message()
        {
            Recipients = new System.Collections.Generic.List<Recipient>();
        }

        public System.Collections.Generic.List<Recipient> Recipients { get; set; }
    }

    /// <summary>A receiver of a messenger message.</summary>
    [Serializable]
    public class Recipient
    {
        public Guid Id { get; set; }
    }
}
