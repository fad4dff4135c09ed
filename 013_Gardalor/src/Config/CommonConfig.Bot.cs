using Gardalor.MessengerBotIntegrationDTO;

namespace Gardalor.Config
{
    /// <summary>The system's link to the messenger bot service.</summary>
    public partial class CommonConfig
    {
        public BotServiceSettings BotServiceSettings { get; set; } = new BotServiceSettings();

        /// <summary>Whether the bot service integration is switched on (an account was authorized and not logged out).</summary>
        public bool IsBotServiceIntegrationActive()
        {
            return BotServiceSettings != null && !BotServiceSettings.IsBotServiceIntegrationDisabled;
        }
    }
}
