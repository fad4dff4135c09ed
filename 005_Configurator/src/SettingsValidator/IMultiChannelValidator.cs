/*
 * Counts channels with a feature on, possibly null, against all channels.
 */
namespace Configurator.SettingsValidator
{
    internal interface IMultiChannelValidator
    {
        int? GetCountOfChannelsWithFeatureEnabled();
        int GetAllChannelsCount();
    }
}
