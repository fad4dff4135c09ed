/*
 * Makes TCP clients, with or without ConnectionParameters, and web requests for a query path; the
 * isNarrow and ipv6Enabled overload is obsolete in favour of ConnectionParameters.
 */
using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
    public interface ITcpClientFactory
    {
        ITcpClient CreateTcpClient();
        ITcpClient CreateTcpClient(ConnectionParameters conParams);
        [Obsolete("CreateTcpClient(bool isNarrow, bool ipv6Enabled) is left for compatibility. Use CreateTcpClient(ConnectionParameters conParams) instead")]
        ITcpClient CreateTcpClient(bool isNarrow, bool ipv6Enabled);

        IWebRequest CreateWebRequest(string queryPath);
    }
}
