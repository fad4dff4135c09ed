namespace Gardalor.Decoders.DecodingServer.ClientSide.Dxva
{
    /// <summary>
    /// Says how frames are balanced between CPU and GPU
    /// </summary>
    internal enum BalanceType
    {
        None,
        CpuToGpu,
        GpuToCpu,
    }
}
