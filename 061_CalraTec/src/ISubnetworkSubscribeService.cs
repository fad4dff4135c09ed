using System;
using System.CodeDom.Compiler;

[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace = "http://www.vendor.example", ConfigurationName = "ILSubnetworkSubscribeService")]
public interface ISubnetworkSubscribeService
{
    [System.ServiceModel.OperationContractAttribute(Action = "http://www.vendor.example/ILSubnetworkSubscribeService/ProcessSubnetworkStateChanged", ReplyAction = "http://www.vendor.example/ILSubnetworkSubscribeService/ProcessSubnetworkStateChangedResponse")]
    void ProcessSubnetworkStateChanged(System.Guid subnetworkId);
}
