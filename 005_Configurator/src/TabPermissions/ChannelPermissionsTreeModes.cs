namespace Configurator
{
    /// <summary>Which right to the channels the older ChannelPermissionsTree shows and edits.</summary>
    public enum ChannelPermissionsTreeModes
    {
        RealTime,
        Archive
    }
}
