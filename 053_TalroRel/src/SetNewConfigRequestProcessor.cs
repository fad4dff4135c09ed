/*
 * Handles a request to apply the common config without auth, license, config or version checks.
 * The request's contents are not read; it only tells the running GatewayServerBuilder to reload
 * its config. It throws if Construct has not stored a builder yet.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;

namespace TalroRel
{
    [RequestProcessorRegInfo(NeedLicense = false, NeedSameVersion = false, NeedAuth = false, NeedConfig = false)]
    class SetNewConfigRequestProcessor : RequestProcessor<GatewayApplyCommonConfigRequest>
    {
        public override string ToString()
        {
            return "SetNewConfigRequestProcessor";
        }

        protected override void ProcessRequestInternal(GatewayApplyCommonConfigRequest request)
        {
            GatewayServerBuilder gatewayServerBuilder;
            if (!GatewayServerBuilder.TryGatewayServerBuilder(out gatewayServerBuilder))
            {
                throw new GardalorException("null reference gateway server builder, new config request");
            }
            gatewayServerBuilder.SetNewCommonConfig();
        }
    }
}
