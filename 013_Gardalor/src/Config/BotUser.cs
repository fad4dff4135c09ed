using System;
using System.Collections.Generic;
using Gardalor.MessengerBotIntegration.DataTransferObject;

namespace Gardalor.Config
{
    /// <summary>A user of the messenger bot: the e-mail the bot invites, the group whose rights he gets, his messengers.</summary>
    [Serializable]
    public class BotUser
    {
        public string Name { get; set; }

        public string Email { get; set; }

        /// <summary>The id of the user group (UserGroup.Id) whose rights the bot gives the user.</summary>
        public Guid GroupToken { get; set; }

        public Guid Token { get; set; }

        public List<MessengerItem> Messengers { get; set; }
    }

    /// <summary>One messenger of a bot user and how far its invitation went.</summary>
    [Serializable]
    public class MessengerItem
    {
        public MessengersChannelType MessengerType { get; set; }

        public MessengerState State { get; set; }
    }

    /// <summary>The state of a bot user's messenger, as the bot service reports it.</summary>
    public enum MessengerState
    {
        NotAvailable,
        NotInvited,
        InviteSent,
        Working,
        BadGroupToken,
        Inactive,
        Used
    }
}
