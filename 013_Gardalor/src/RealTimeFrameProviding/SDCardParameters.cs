namespace Gardalor.RealTimeFrameProviding;

/// <summary>
/// Settings for recording to a camera's SD card.
/// </summary>
public class SDCardParameters
{
    /// <summary>
    /// Формат файла для сохранения на SD карте.
    /// </summary>
    public Config.VideoStreamFormats Format;

}
