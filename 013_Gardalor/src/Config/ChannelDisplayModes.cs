namespace Gardalor.Config
{
    /// <summary>
    /// How channels are shown: which channels a grid offers (AllAvaliable, One), and how a viewer fits a channel's
    /// picture into its place (stretched to fill, fitted whole, or at a small / the largest size).
    /// </summary>
    public enum ChannelDisplayModes
    {
        AllAvaliable = 0,
        One = 1,
        AutoStretch = 2,
        BestFit = 3,
        ScaledToDiagonal = 4,
        ShowMini = 5,
        ShowMax = 6
    }
}
