/*
 * Extension that forwards directly to Stream.Read and returns its count, which is 0 at end of
 * stream.
 */
namespace Gardalor.RealTimeFrameProviding;

public static class McReader
{
    public static int McRead(this System.IO.Stream s, byte[] buffer, int offset, int count)
    {
        int readResult;
        readResult = s.Read(buffer, offset, count);
        return readResult;
    }
}
