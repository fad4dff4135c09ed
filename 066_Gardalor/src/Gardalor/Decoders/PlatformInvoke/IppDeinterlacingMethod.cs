namespace Gardalor.Decoders.PlatformInvoke
{
    /// <summary>How the IPP decoders join the fields of an interlaced picture.</summary>
    public enum IppDeinterlacingMethod
    {
        /// <summary>The two fields woven line by line (no filtering).</summary>
        Weave = 0
    }
}
