/*
 * Exposes the base cross-domain policy handler as unauthenticated "crossdomain.xml", adding no
 * behavior.
 */
namespace TalroRel.RequestProcessors
{
    using Gardalor.ClientServer;

    [RawRequestProcessorRegInfo(NeedAuth = false, RequestName = "crossdomain.xml", RequestProcessorType = typeof(CrossDomainRequestProcessor))]
    internal class CrossDomainRequestProcessor : CrossDomainPolicyProcessor
    {
    }
}
