using System;
using System.Collections.Generic;
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl.Processors;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    public class MessengerTests
    {
        [Fact]
        public void MessengerCommandsRunInTheClientThatReceivesThem()
        {
            var message = new Message();
            message.Recipients.Add(new Recipient { Id = Guid.NewGuid() });
            var messageId = Guid.NewGuid();
            var receiverId = Guid.NewGuid();
            var client = new ClientMessenger();

            // The server sends the commands serialized, as the remote-client executor does.
            var send = (ClientSideProcessor)SerializationHelper.Deserialize(SerializationHelper.Serialize(new SendMessageCommandProcessor { MonitorId = receiverId, Message = message }));
            var confirm = (ClientSideProcessor)SerializationHelper.Deserialize(SerializationHelper.Serialize(new ConfirmMessageCommandProcessor { MessageId = messageId, ReceiverId = receiverId }));
            Assert.Null(send.Execute(client));
            Assert.Null(confirm.Execute(client));

            Assert.True(send.HasResponse);
            Assert.Equal(message.Recipients[0].Id, Assert.Single(client.Messages).Recipients[0].Id);
            Assert.Equal(Tuple.Create(messageId, receiverId), Assert.Single(client.Confirmed));
        }

        private sealed class ClientMessenger : ClientProcessorExecContext
        {
            public readonly List<Message> Messages = new List<Message>();
            public readonly List<Tuple<Guid, Guid>> Confirmed = new List<Tuple<Guid, Guid>>();

            public void AddNewMessageToMessenger(Message message)
            {
                Messages.Add(message);
            }

            public void ConfirmMessageInMessenger(Guid messageId, Guid receiverId)
            {
                Confirmed.Add(Tuple.Create(messageId, receiverId));
            }
        }
    }
}
