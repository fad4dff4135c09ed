// The decoding server's own records and handles that its contracts (IDecodedFrameQueue, IFrameQueueWriter,
// IDecodingSystemFactory, IDecodingChannel(Registry), IFrameBufferPool, IFrameDecoder, IFrameSource, ISharedMemoryReader,
// IVideoConvertron's providers, IWorkspaceAccessor's resolvers, FrameDecoderEntry, the DXVA and DirectView decoders) pass.
// Written from those contracts: nothing in the program implements or calls them, so no member of these is read and
// they hold none.

/// <summary>Id of a subscriber's queue of decoded frames.</summary>
public struct FrameQueueId
{
}

/// <summary>Status of a frame in a decoded-frame queue.</summary>
public struct FrameStatusResult
{
}

internal struct DecodedFrameInfo
{
}

internal class SubscriptionParameters
{
}

internal class ChannelSubscription
{
}

internal struct ChannelKey
{
}

internal class FrameBuffer
{
}

internal struct FrameBufferHandle
{
}

public class StreamTypeInfo
{
}

internal class FrameConverter
{
}

internal class ConverterSource
{
}

internal struct ServiceHandle
{
}

public class FrameSizeRequest
{
}

internal struct DecoderHandle
{
}

namespace Gardalor
{
    /// <summary>An extension that a decoder offers beside decoding (DXVA, DirectView).</summary>
    public interface IDecoderExtension
    {
    }
}

namespace Gardalor.DirectView.Base
{
    public interface IDirectViewWindow
    {
    }

    public interface IDirectViewDevice
    {
    }

    public interface IDirectViewDeviceBuffer
    {
    }
}
