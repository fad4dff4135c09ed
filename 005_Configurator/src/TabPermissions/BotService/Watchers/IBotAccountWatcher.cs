/*
 * Callbacks for bot account events; the registration callback also receives an opened wait dialog.
 */
using System.Threading.Tasks;
using Gardalor.MessengerBotIntegrationDTO;
using Configurator.Common;

namespace Configurator.TabPermissions.BotService.Watchers
{
    internal interface IBotAccountWatcher
    {
        Task AccountRegistredCallback(AccountCredential credentials, IWaitDialog openedDialog);
        Task AccountAuthorizedCallback(BotServiceSettings botSettings);
    }
}
