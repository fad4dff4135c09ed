/*
 * Runs one forwarded request without streaming: the wrapped sub-request is unpacked, turned into a
 * direct call to its redirect address, and handed to a RequestDispatcher; failures are logged and
 * rethrown.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;

namespace ConfigStorage.RequestProcessors
{
    internal class ProxyServerCommandProcessor : RequestProcessor<ProxyServerStreamedRequest>
    {
        public override string ToString()
        {
            return "ProxyServerCommandProcessor";
        }

        protected override void ProcessRequestInternal(ProxyServerStreamedRequest request)
        {
            try
            {
                var subreq = SubRequestSerializer.Deserialize<ServerRequest>(request.SubRequest);
                subreq.IsProxy = false;
                subreq.SetServerUrl(subreq.ProxyRedirectUrl);
                // Reversing the Id's 16 bytes yields a different Guid, and reversing them again
                // would restore the original.
                subreq.SetId(new Guid(subreq.Id.ToByteArray().Reverse().ToArray()));

                if (subreq is SubscribeEventsRequest subscribeEventsRequest)
                    subscribeEventsRequest.ReverseInfoChannelIdAndLastSentRequestId();
                // The using body is empty, so the dispatch happens entirely in the dispatcher's
                // constructor and Dispose.
                using (new RequestDispatcher(subreq))
                {
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.LogMessage("dsfgfdfdffdfidfoidflkdflfdl: " + ex.Message);
                throw;
            }
        }
    }
}
