/*
 * User list callbacks: authorization returns the service response asynchronously, while
 * unauthorization is synchronous.
 */
using System.Threading.Tasks;
using Gardalor.MessengerBotIntegration.Responses;

namespace Configurator.TabPermissions.BotService.Watchers
{
    internal interface IBotUserListWatcher
    {
        Task<BotServiceResponse> AccountAuthorizedCallback();
        void AccountUnauthorizedCallback();
    }
}
