/*
 * Turns a bot service response into a user-facing message and reports whether it was an error.
 * Each result status maps to one optional caller-supplied message, and a null argument falls back
 * to a default localized string. Any unlisted status uses the unknown-error message. Callers pass
 * only the overrides they need, as the edit path does for not-found and not-modified.
 */
using Gardalor.MessengerBotIntegration.Responses;
using Configurator.Common;
using Strings = Localization.Strings;

namespace Configurator.TabPermissions.BotService.ResponseHandlers
{
    internal class ErrorResponseHandler : IErrorResponseHandler
    {
        private readonly IUserInteractiveService _userInteractiveService;

        public ErrorResponseHandler(IUserInteractiveService userInteractiveService)
        {
            _userInteractiveService = userInteractiveService;
        }

        /// <summary>
        /// Returns false only for Ok, without showing anything. For every other status it shows the
        /// chosen message and returns true, so callers stop on true.
        /// </summary>
        public bool HandleErrors(
            BotServiceResponse botServiceResponse,
            string connectionErrorMessage = null,
            string serverErrorMessage = null,
            string unknownErrorMessage = null,
            string dataConflictMessage = null,
            string dataForbiddenMessage = null,
            string resourceNotFoundMessage = null,
            string dataNotModifiedMessage = null,
            string badRequestMessage = null,
            string conditionFailedMessage = null,
            string authorizationFailedMessage = null)
        {
            string message;
            switch (botServiceResponse.GetResultStatus())
            {
                case ResultStatus.Ok:
                    return false;
                case ResultStatus.ConnectionError:
                    message = connectionErrorMessage ?? Strings.Configurator.BotService.ResponseError.ConnectionError;
                    break;
                case ResultStatus.DataConflict:
                    message = dataConflictMessage ?? Strings.Configurator.BotService.ResponseError.DataConflictMessage;
                    break;
                case ResultStatus.DataForbidden:
                    message = dataForbiddenMessage ?? Strings.Configurator.BotService.ResponseError.DataForbiddenMessage;
                    break;
                case ResultStatus.ServerError:
                    message = serverErrorMessage ?? Strings.Configurator.BotService.ResponseError.ServerError;
                    break;
                case ResultStatus.ResourceNotFound:
                    message = resourceNotFoundMessage ?? Strings.Configurator.BotService.ResponseError.ResourceNotFoundMessege;
                    break;
                case ResultStatus.DataNotModified:
                    message = dataNotModifiedMessage ?? Strings.Configurator.BotService.ResponseError.DataNotModifiedMessege;
                    break;
                case ResultStatus.BadRequestParameters:
                    message = badRequestMessage ?? Strings.Configurator.BotService.ResponseError.BadRequestMessage;
                    break;
                case ResultStatus.ConditionFailed:
                    message = conditionFailedMessage ?? Strings.Configurator.BotService.ResponseError.ConditionFailedMessage;
                    break;
                case ResultStatus.AuthorizationFailed:
                    message = authorizationFailedMessage ?? Strings.Configurator.BotService.ResponseError.AuthorizationFailed;
                    break;
                // Covers statuses not listed above, so an unexpected status still produces a
                // message and a true result.
                default:
                {
                    message = unknownErrorMessage ?? Strings.Configurator.BotService.ResponseError.UnknownError;
                    break;
                }
            }

            // Uses an info dialog rather than throwing; the caller decides how to continue after
            // the true result.
            _userInteractiveService.ShowInfo(message);
            return true;
        }
    }
}
