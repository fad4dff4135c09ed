/*
 * Action picks what follows a response; HandlingResult reports success or an unauthorized client.
 */
namespace Gardalor.ClientServer.Rtsp.Responses
{
    internal enum Action
    {
        StartFramesSending,
        TerminateSession,
        None,
    }

    internal enum HandlingResult
    {
        Ok, ClientUnauthorized
    }
}
