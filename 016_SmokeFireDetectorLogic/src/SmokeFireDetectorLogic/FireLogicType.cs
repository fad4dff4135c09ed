namespace SmokeFireDetectorLogic
{
    /// <summary>
    /// How the fire detector decides: Normal wants fire-coloured areas that also flicker or move; FastAlarm raises
    /// the alarm on the colour and shape of the area alone.
    /// </summary>
    public enum FireLogicType
    {
        Normal,
        FastAlarm
    }
}
