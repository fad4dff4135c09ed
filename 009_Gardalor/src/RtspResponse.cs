/*
 * Base for responses, each of which turns itself into the text sent on the wire.
 */
using Gardalor.ClientServer.Rtsp.Requests;

internal abstract class RtspResponse
{
    public abstract string Serialize();
}
