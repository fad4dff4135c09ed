using System;
using System.CodeDom.Compiler;

[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace = "http://www.vendor.example", ConfigurationName = "ILMonitoringService")]
public interface IMonitoringService
{
    [System.ServiceModel.OperationContractAttribute(Action = "http://www.vendor.example/ILMonitoringService/Ping", ReplyAction = "http://www.vendor.example/ILMonitoringService/PingResponse")]
    void Ping();
}
