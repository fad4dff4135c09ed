using System;
using System.Collections.Generic;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Sends a request to its server and hands its answers one at a time (Receive; null after the last) until it is
    /// disposed; the static forms send a one-off request. A refusal of the server is thrown.
    /// </summary>
    public class SrvRequestManager : IDisposable
    {
        private readonly ServerRequestClient _client;
        private IEnumerator<object> _answers;

        public SrvRequestManager(ServerRequest request)
        {
            _client = new ServerRequestClient(request);
            if (request.TimeoutMs > 0)
                _client.TimeoutMs = request.TimeoutMs;
        }

        /// <summary>The next answer of the server, or null when it has sent them all.</summary>
        public object Receive()
        {
            if (_answers == null)
                _answers = _client.ReadAnswers().GetEnumerator();
            return _answers.MoveNext() ? _answers.Current : null;
        }

        /// <summary>The first answer of a one-off request.</summary>
        public static object RequestObj(ServerRequest request)
        {
            return RequestExecutor.ExecuteSync(request);
        }

        /// <summary>The first answer of a one-off request.</summary>
        public static object ReceiveObject(ServerRequest request)
        {
            return RequestExecutor.ExecuteSync(request);
        }

        /// <summary>The error of a command, or null when the server carried it out.</summary>
        public static Exception ExecCommand(ServerRequest request)
        {
            return RequestExecutor.ExecuteNoResult(request);
        }

        public void Dispose()
        {
            if (_answers != null)
                _answers.Dispose();
            _answers = null;
            _client.Dispose();
        }
    }
}
