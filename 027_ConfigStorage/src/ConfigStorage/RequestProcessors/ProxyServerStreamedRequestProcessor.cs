/*
 * Relays a forwarded streamed request: the sub-request is rewritten into a direct call and opened
 * through a RequestDispatcher, whose samples are pulled one at a time into a queue that the base
 * class reads from. _Initialize must run first to open the connection and fetch the first sample,
 * and each _PrepareDataForSending pulls one more. A null sample or a failure sets _finished, which
 * _WorkDone reports. _Release ends the stream and disposes the connection.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;

namespace ConfigStorage.RequestProcessors
{
    internal class ProxyServerStreamedRequestProcessor : StreamedRequestProcessor<ProxyServerStreamedRequest, object>
    {
        private DataQueue<object> _queue = new DataQueue<object>(512);
        private RequestDispatcher _connection;
        private bool _finished;

        public override string ToString()
        {
            return "ProxyServerStreamedRequestProcessor";
        }

        public ProxyServerStreamedRequestProcessor()
        {
            // Hands the queue to the base class, which reads samples from it.
            queueReader = _queue;
        }

        protected override void _Initialize(ProxyServerStreamedRequest request)
        {
            try
            {
                var subreq = SubRequestSerializer.Deserialize<ServerRequest>(request.SubRequest);
                subreq.IsProxy = false;
                subreq.SetServerUrl(subreq.ProxyRedirectUrl);
                subreq.SetId(new Guid(subreq.Id.ToByteArray().Reverse().ToArray()));

                _connection = new RequestDispatcher(subreq);

                var sample = _connection.getnext();
                if (sample == null)
                {
                    _finished = true;
                }
                else
                {
                    _queue.Enqueue(sample);
                }
            }
            catch (Exception ex)
            {
                // Unlike the command processor, errors here are swallowed, and marking the work
                // finished lets the stream end instead of failing.
                ErrorReporter.LogMessage("dfidfoidflkdflfdl: " + ex.Message);
                _finished = true;
            }
        }

        protected override void _PrepareDataForSending(ProxyServerStreamedRequest request)
        {
            var sample = _connection.getnext();
            if (sample == null)
            {
                _finished = true;
            }
            else
            {
                _queue.Enqueue(sample);
            }
        }

        protected override bool _WorkDone
        {
            get { return _finished; }
        }

        protected override void _Release()
        {
            _finished = true;
            _queue = null;
            // A second release finds _connection null and disposes nothing again.
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }
    }
}
