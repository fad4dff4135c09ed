/// <summary>
/// Maps a deepness value to its retention setting.
/// </summary>
internal interface IRetentionPolicy
{
    RetentionSetting GetRetentionSetting(double deepness);
}
