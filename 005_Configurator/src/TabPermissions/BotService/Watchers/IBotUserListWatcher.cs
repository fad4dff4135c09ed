using System.Threading.Tasks;

namespace Configurator.TabPermissions.BotService.Watchers
{
    internal interface IBotUserListWatcher
    {
        /// <summary>
        /// Returns the response so the caller can handle errors.
        /// </summary>
        Task<BotServiceResponse> AccountAuthorizedCallback();
        void AccountUnauthorizedCallback();
    }
}
