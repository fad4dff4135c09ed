/*
 * Known RTSP commands, with Unknown as the zero default for unrecognized ones.
 */
namespace Gardalor.ClientServer.Rtsp.Requests
{
    /// <summary>
    /// Enumerates known RTSP commands.
    /// </summary>
    internal enum CommandTypes
    {
        Unknown,
        Options,
        Describe,
        Setup,
        Play,
        Teardown,
        GetParameter,
        /// <summary>
        /// The HTTP entries start at 1000, so the RTSP values stay 0 to 6.
        /// </summary>
        HttpGet = 1000,
        HttpPost = 1001,
    }
}
