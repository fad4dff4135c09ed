namespace Gardalor
{
    /// <summary>
    /// Undefined is zero, so a default-initialized value reads as Undefined.
    /// </summary>
    public enum FrameTypes
    {
        /// <summary> Неопределенный формат </summary>
        Undefined,

        Picture,

        Sound
    }
}
