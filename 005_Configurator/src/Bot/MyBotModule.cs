using Gardalor;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration;

namespace Configurator.Bot
{
    /// <summary>
    /// The messenger bot of the configurator: the bot service's client and the storage of the bot's users, which the
    /// constructor takes from the host for the permissions tab.
    /// </summary>
    internal class MyBotModule : Module
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IModuleEnvironment environment)
        {
            serviceRegistrator.RegisterService<IBotServiceProvider, MessengerBotIntegrationClient>();
            serviceRegistrator.RegisterService<IBotUsersStorage, BotUsersStorage>();
        }
    }
}
