/*
 * Handles error responses from a bot service and returns a bool. Each message parameter is
 * optional, defaults to null and stands for one error category, so callers pass only the messages
 * they want to set.
 */
using Gardalor.MessengerBotIntegration.Responses;

namespace Configurator.TabPermissions.BotService.ResponseHandlers
{
    internal interface IErrorResponseHandler
    {
        bool HandleErrors(BotServiceResponse botServiceResponse,
            string connectionErrorMessage = null, 
            string serverErrorMessage = null, 
            string unknownErrorMessage = null, 
            string dataConflictMessage = null, 
            string dataForbiddenMessage = null, 
            string resourceNotFoundMessage = null, 
            string dataNotModifiedMessage = null, 
            string badRequestMessage = null, 
            string conditionFailedMessage = null, 
            string authorizationFailedMessage = null);
    }
}
