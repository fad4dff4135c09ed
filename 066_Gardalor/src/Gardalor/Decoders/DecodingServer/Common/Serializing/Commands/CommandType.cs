/*
 * Three command kinds numbered implicitly 0 to 2, so Attach is the default value.
 */
namespace Gardalor.Decoders.DecodingServer.Common.Serializing.Commands
{
    internal enum CommandType
    {
        Attach,
        Remove,
        KeepAlive,
    }
}
