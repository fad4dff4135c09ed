/*
 * Registers the unauthenticated "favicon.ico" request; all handling comes from
 * RequestProcessorBase.
 */
using Gardalor.ClientServer;

[RawRequestProcessorRegInfo(RequestName = "favicon.ico", NeedAuth = false, RequestProcessorType = typeof(FaviconRequestProcessor))]

class FaviconRequestProcessor : RequestProcessorBase
{
}
