using System;

namespace Gardalor.ClientServer
{
    /// <summary>The address of a server as the requests take it.</summary>
    public static class EndpointFactory
    {
        public static string MakeEndpoint(string ip, int port)
        {
            return "http://" + ip + ":" + port + "/";
        }
    }

    /// <summary>Sends a request and waits for its first answer (ServerRequestClient; the request's TimeoutMs, else 15 s).</summary>
    public static class RequestExecutor
    {
        /// <summary>The first answer; a refusal of the server is thrown.</summary>
        public static object ExecuteSync(ServerRequest request)
        {
            using (var client = new ServerRequestClient(request))
            {
                if (request.TimeoutMs > 0)
                    client.TimeoutMs = request.TimeoutMs;
                return client.Exec();
            }
        }

        /// <summary>The error of the request, or null when it went through.</summary>
        public static Exception ExecuteNoResult(ServerRequest request)
        {
            try
            {
                ExecuteSync(request);
                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }
    }
}
