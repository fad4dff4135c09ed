/*
 * Gives plugin settings access to the server: frame handler registration, extra server data,
 * channel settings, credentials and common configuration.
 */
namespace Gardalor.Analysis
{
    public interface ISettingsHost
    {
        void SetFramesHandler(OnFrameReceivedHandler handler);
        object GetAdditionalInfoFromServer();
        IChannelSettings GetChannelSettingsInfo();

        string ServerUrl { get; }
        string UserName { get; }
        string PassHash { get; }

        object CommonConfig { get; }
    }
}
