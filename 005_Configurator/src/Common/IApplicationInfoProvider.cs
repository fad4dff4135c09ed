namespace Configurator.Common
{
    /// <summary>How the configurator runs beside the client programs: whether the client is to be started after an apply.</summary>
    internal interface IApplicationInfoProvider
    {
        bool IsRunFromStandaloneAndClientOrStandaloneLaunched();

        void StartClient();
    }
}
