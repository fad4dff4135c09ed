namespace Gardalor.Decoders.PlatformInvoke
{
    /// <summary>
    /// The numbers match the native frame type codes and must not be renumbered.
    /// </summary>
    public enum Mpeg4FrameTypes
    {
        /// <summary>
        /// Key frame
        /// </summary>
        I = 0,
        /// <summary>
        /// Uni-directional
        /// </summary>
        P = 1,
        /// <summary>
        /// Bi-directional
        /// </summary>
        B = 2,
        /// <summary>
        /// GMC, S-VOP
        /// </summary>
        Other = 3,
    }
}
