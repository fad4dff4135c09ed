/*
 * Client proxy that forwards a subnetwork state-change notification to a remote service through a
 * System.ServiceModel channel. The alias makes the contract type in the class declaration resolve
 * to ISubnetworkSubscribeService.
 */
using ILSubnetworkSubscribeService = ISubnetworkSubscribeService;
namespace Device.Services {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class LSubnetworkSubscribeServiceClient : System.ServiceModel.ClientBase<ILSubnetworkSubscribeService>, ILSubnetworkSubscribeService {

        /// <summary>
        /// With no arguments, ClientBase looks up the endpoint for this contract in the application
        /// configuration.
        /// </summary>
        public LSubnetworkSubscribeServiceClient() {
        }

        public LSubnetworkSubscribeServiceClient(string endpointConfigurationName) :
                base(endpointConfigurationName) {
        }

        public LSubnetworkSubscribeServiceClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public LSubnetworkSubscribeServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        /// <summary>
        /// Binding and address are given in code, so no configuration entry is read.
        /// </summary>
        public LSubnetworkSubscribeServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public void ProcessSubnetworkStateChanged(System.Guid subnetworkId) {
            // Only the subnetwork id is sent, and nothing comes back.
            base.Channel.ProcessSubnetworkStateChanged(subnetworkId);
        }
    }
}
