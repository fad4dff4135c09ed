using Gardalor.Analysis;

/// <summary>
/// What the configurator hands a tracker's settings client when it opens the settings: the settings host (frames of
/// the channel, server access) and the frame-decoding service beside it.
/// </summary>
public class SettingsHostContext
{
    public SettingsHostContext(ISettingsHost settingsHost, object decodingService)
    {
        SettingsHost = settingsHost;
        DecodingService = decodingService;
    }

    public ISettingsHost SettingsHost { get; }

    public object DecodingService { get; }
}
