/*
 * Holds a bot user together with a result status, both freely settable.
 */
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.Responses;

namespace Configurator.TabPermissions.BotService
{
    internal class RegistrationBotUserResult
    {
        public BotUser BotUser { get; set; }

        public ResultStatus ResultStatus { get; set; }
    }
}
